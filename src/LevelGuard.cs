/*
 * Makes the security guard react to its trigger. Bob's sensor gets him shoved back, while a ticket
 * collider lets him through. Letting bob in is final: the guard detaches its handler, attaches the
 * ticket to bob, and unlocks an achievement for the elvis skin.
 */
using UnityEngine;
using Spine;

public class LevelGuard : LevelObject
{
	SkeletonAnimation graphix;

	ColliderExtension trigger;

	GameObject bob;

	public override void configurate ()
	{
		base.configurate ();
		graphix = transform.FindChild ("graphics").GetComponent<SkeletonAnimation> ();
		trigger = transform.FindChild("colliders").FindChild("trigger").GetComponent<ColliderExtension>();
		trigger.onColliderEnter_evnt += onTriggerEnter;
	}

	void onTriggerEnter(Collider2D collider_in)
	{
		if (collider_in.name == "sensor") 
		{
			if (collider_in.transform.parent.name == "bob") 
			{
				bob = collider_in.transform.parent.gameObject;
				pushBob();
			}
		}
		else
		{
			// Any non-sensor collider reaches this check, so the ticket is recognised by its
			// grandparent above the colliders container.
			if(collider_in.transform.parent.parent.name == "ticket")
			{
				letEnter();
			}
		}
	}

	void pushBob()
	{
		// The shove lands 0.3 seconds in and the voice line at 0.7, both timed against the push
		// animation started with them.
		Invoke("setBobImpulse", .3f);
		setState("security_noskipsbob", false);
		DelayPlaySound ("SndSecirity2", .7f);
	}

	void setBobImpulse()
	{
		PlaySound("Face_punch_01");
		bob.rigidbody2D.addForce(new Vector2(-5, 3), ForceMode.Impulse);
	}

	void idle(object sender, System.EventArgs eventArgs)
	{
		setState("security_statics", true);
	}

	void letEnter()
	{
		trigger.onColliderEnter_evnt -= onTriggerEnter;
		setState("security_skipsbob", false);
		// Looked up here because bob is otherwise stored only by pushBob, and removeCollider needs
		// it even if bob never touched the guard.
		bob = GameObject.Find("bob");
		// The ticket is held still for one second. removeCollider then parents it to bob and
		// strips its first collider and its Rigidbody2D.
		GameObject.Find("ticket").rigidbody2D.isKinematic = true;
		Invoke("removeCollider", 1f);
		if (SavesManager.getI.getCurrentSkin() == "elvis")
		{
			AchievementsManager.instance.achievementUnlocked("Sequrity_Level");
		}
	}

	void onSkipedBob(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		setState("security_skipsbob_statics", true);
	}

	void removeCollider()
	{
		GameObject.Find("ticket").rigidbody2D.isKinematic = false;
		GameObject.Find("ticket").transform.parent = bob.transform;
		Destroy (GameObject.Find ("ticket").transform.FindChild("colliders").GetChild(0).gameObject);
		Destroy (GameObject.Find ("ticket").GetComponent<Rigidbody2D> ());
	}

	void setState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		if (graphix.AnimationName == name_in && !isHard)
			return;
		graphix.gameObject.SetActive (false);
		bool xFlip = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = xFlip;
		graphix.gameObject.SetActive (true);
	}
}
