/*
 * Provides a clickable area that reports accepted clicks as the magicFlyClicked notification.
 * configurate resizes the component's 3D BoxCollider to the size and local offset of the child 2D
 * collider, disables that 2D collider, and starts with touch off. The magicFlyAreaOn and
 * magicFlyAreaOff notifications enable and disable the touch collider, and a click is posted only
 * when nothing solid other than ground lies under the pointer.
 */
using UnityEngine;

public class LevelMagicFlyArea : LevelObject
{

	[HideInInspector]
	public UI_TouchClickZone touchItemUtil = null;
	private BoxCollider touchCollider;
	private tk2dUIItem touchSensor;


	private ColliderExtension colliderExtension;
	
	public override void configurate ()
	{
		base.configurate ();
		
		touchItemUtil = GetComponent<UI_TouchClickZone> ();

		colliderExtension = transform.FindChild ("colliders").GetChild (0).GetComponent<ColliderExtension> ();
		touchCollider = GetComponent<BoxCollider> ();

		BoxCollider2D tmpColCollider2D = colliderExtension.GetComponent<BoxCollider2D> ();
		touchCollider.size = new Vector3 (tmpColCollider2D.size.x, tmpColCollider2D.size.y, touchCollider.size.z);
		touchCollider.center = new Vector3 (colliderExtension.transform.localPosition.x, colliderExtension.transform.localPosition.y, touchCollider.center.z);
		tmpColCollider2D.enabled = false;

		touchSensor = GetComponent<tk2dUIItem> ();
		touchSensor.OnDown += onMouseDown;

		switchOff ();

	}


	public override void addEventsToNotificationCenter ()
	{
		base.addEventsToNotificationCenter ();

		NotificationCenter.getI.addCallback ("magicFlyAreaOn", switchOn);
		NotificationCenter.getI.addCallback ("magicFlyAreaOff", switchOff);
	}

	protected override void removeEventsFromNotificationCenter ()
	{
		base.removeEventsFromNotificationCenter ();
		
		NotificationCenter.getI.removeCallback ("magicFlyAreaOn", switchOn);
		NotificationCenter.getI.removeCallback ("magicFlyAreaOff", switchOff);
	}

	void switchOn (System.Object sender_in)
	{
		touchCollider.enabled = true;
	}

	/// <summary>
	/// The null default lets configurate call this directly, outside the notification path.
	/// </summary>
	void switchOff (System.Object sender_in = null)
	{
		touchCollider.enabled = false;
		Debug.Log ("switchOff");
	}

	void onMouseDown ()
	{
		if (checkForColliders ()) {
			NotificationCenter.getI.postNotification ("magicFlyClicked", this);
			PlaySound("Bob_FlagBobobeeSet");
		}
	}

	private bool checkForColliders ()
	{
		bool result = true;
		// A zero-direction RaycastAll acts as a point query at the mouse position in world space.
		Vector2 camPosition = tk2dCamera.Instance.camera.ScreenToWorldPoint (Input.mousePosition);
		camPosition = new Vector2 (camPosition.x, camPosition.y);
		RaycastHit2D[] hits = Physics2D.RaycastAll (camPosition, Vector2.zero);

		if (hits.Length > 0) {
			for (int i = 0; i < hits.Length; i++) {
				RaycastHit2D hit = hits [i];
				// Any non-trigger collider whose grandparent's name lacks ground blocks the click;
				// triggers and ground colliders are allowed, and no hits at all leaves the result
				// true.
				if (hit.collider != null && !hit.collider.isTrigger && !hit.collider.gameObject.transform.parent.parent.name.Contains("ground")) {
					result = false;
				}
			}
		}

		return result;
	}
}
