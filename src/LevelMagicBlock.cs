/*
 * Moves a block into place after a single click, spinning it as it travels. configurate takes the
 * position of a sibling target_position marker and then destroys that marker, and keeps the
 * block's collider off until it lands. The click posts the level item's end event, removes the
 * touch zone so it cannot fire again, and starts moveToPlace.
 */
using UnityEngine;
using System.Collections;

public class LevelMagicBlock : LevelObject
{
	private static int END = 0;

	private tk2dUIItem touchZone;

	private SkeletonAnimation graphix;
	public float speed = 5f;
	public int numOfRotationCircles = 1;
	private Vector3 targetPosition;

	private float rotationSpeed;
	private float fromRotation;
	private float fromDistance;

	private BoxCollider2D col;

	public override void configurate ()
	{
		base.configurate ();

		graphix = transform.FindChild ("graphics").GetComponent<SkeletonAnimation> ();
		touchZone = transform.FindChild ("touch_zone").GetComponent<tk2dUIItem> ();
		touchZone.OnDown += onClicked;
		targetPosition = transform.parent.FindChild ("target_position").position;
		DestroyImmediate (transform.parent.FindChild ("target_position").gameObject);

		col = transform.FindChild("colliders").GetChild(0).GetComponent<BoxCollider2D>();
		col.enabled = false;
	}

	void onClicked ()
	{
		PlaySound ("PartBridge_Select");
		NotificationCenter.getI.postNotification (levelItem.sendEvents [END], this);
		touchZone.OnDown -= onClicked;
		Destroy (touchZone.gameObject);
		StartCoroutine ("moveToPlace");
	}

	IEnumerator moveToPlace () {

		fromRotation = numOfRotationCircles * 360 + transform.rotation.eulerAngles.z;
		fromDistance = Vector3.Distance (transform.position, targetPosition);

		// Spreads the full turn over the travel time: with one circle, start angle 0, distance 10
		// and speed 5 the trip takes 2 seconds, so it turns 180 degrees per second.
		rotationSpeed = fromRotation / (fromDistance / speed);

		while (true) {
			transform.Rotate (0f, 0f, -rotationSpeed * Time.deltaTime);
			transform.position = Vector3.MoveTowards (transform.position, targetPosition, Time.deltaTime * speed);
			
			if (transform.position == targetPosition) {
				// Cancels the leftover angle so the block lands unrotated.
				transform.Rotate (0, 0, -transform.rotation.eulerAngles.z);
				break;
			}
			
			yield return Time.deltaTime;
		}

		PlaySound ("PartBridge_Set");
		col.enabled = true;
	}
}
