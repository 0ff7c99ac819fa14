/*
 * Acts as a one-shot pickup that switches bob between his flying and snail forms. When bob's
 * sensor enters the first child of colliders while the pickup is on, it plays the matching sound,
 * calls toBobofly or fromBobofly depending on bob.isFly, then turns itself off with a non-looping
 * off animation so later entries are ignored.
 */
using UnityEngine;

public class LevelMagicFly : LevelObject
{
	private ColliderExtension colliderExtension;
	private SkeletonAnimation graphix = null;

	private BobController bob = null;
	private bool isOn = true;

	
	public override void configurate ()
	{
		base.configurate ();
		
		colliderExtension = transform.FindChild ("colliders").GetChild (0).GetComponent<ColliderExtension> ();
		colliderExtension.onColliderEnter_evnt += onColliderEnter;

		graphix = transform.FindChild ("graphics").GetComponent<SkeletonAnimation> ();

		setState ("work");
	}
	
	protected void onColliderEnter (Collider2D collider_in)
	{
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob" && isOn) {
			bob = collider_in.transform.parent.GetComponent<BobController> ();
			onBobEnter ();
		}
	}

	void onBobEnter ()
	{
		if (!bob.isFly) {
			PlaySound("Bob_TransformToFly");
			bob.toBobofly (null);
		} else {
			PlaySound("Bob_TransformToSnail");
			bob.fromBobofly (null);
		}
		turnOff ();
	}

	void turnOff ()
	{
		isOn = false;
		setState ("off", false);
	}

	public void setState (string name_in, bool isLoop_in = true, bool isHard = false)
	{
		// Calling again with the current name does nothing unless isHard is set; flipX is saved
		// and restored around Reset.
		if (graphix.AnimationName == name_in && !isHard) {
			return;
		}
		
		graphix.gameObject.SetActive (false);
		
		var flipX = graphix.skeleton.flipX;
		
		graphix.loop = isLoop_in;
		
		graphix.AnimationName = name_in;
		graphix.Reset ();
		
		graphix.skeleton.flipX = flipX;
		
		graphix.gameObject.SetActive (true);
	}
}
