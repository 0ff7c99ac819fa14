/*
 * A Dracula figure that stays hidden until bob's sensor enters appears_trigger. It then plays its
 * appearance animation, destroys that trigger and starts listening on the main trigger. Each later
 * sensor entry by bob plays a kick, pushes bob away after 0.3 s and may unlock an achievement for
 * the devil skin. A collider whose grandparent is named Garlic instead makes it disappear and stop
 * listening. The Garlic body is also made kinematic for 2 s.
 */
using UnityEngine; 

public class LevelDracula:LevelObject
{
	SkeletonAnimation graphix;
	ColliderExtension trigger;
	ColliderExtension appearsTrigger;

	GameObject bob;

	public override void configurate()
	{
		base.configurate();

		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();

		trigger = transform.FindChild("colliders").FindChild("trigger").GetComponent<ColliderExtension>();

		appearsTrigger = transform.FindChild("colliders").FindChild("appears_trigger").GetComponent<ColliderExtension>();
		appearsTrigger.onColliderEnter_evnt += appears;

		// Hidden until appears runs, and onTriggerEnter is not subscribed yet either, so bob
		// cannot be pushed before the figure appears.
		graphix.gameObject.SetActive(false);
	}

	void onTriggerEnter(Collider2D collider_in)
	{
		// A sensor whose parent is bob is pushed; any other collider with a Garlic grandparent
		// makes Dracula leave.
		if (collider_in.name == "sensor")
		{
			if (collider_in.transform.parent.name == "bob")
			{
				bob = collider_in.transform.parent.gameObject;
				pushBob();
			}
		}
		else if (collider_in.transform.parent.parent.name == "Garlic")
		{
			letEnter();
		}
	}

	void appears(Collider2D collider_in)
	{
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			// Unsubscribing and destroying the trigger make the appearance happen only once.
			appearsTrigger.onColliderEnter_evnt -= appears;
			trigger.onColliderEnter_evnt += onTriggerEnter;
			graphix.gameObject.SetActive(true);

			setState("appears", false);
			graphix.state.Complete += onAppeared;
			GameObject.Destroy(appearsTrigger.gameObject);
		}
	}

	void onAppeared(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= onAppeared;
		setState("static");
	}

	/************************************************************************/
	/* Main logic                                                           */
	/************************************************************************/
	void pushBob()
	{
		PlaySound("Dracula_Kick");
	
		// The impulse follows 0.3 s after the kick starts.
		Invoke ("setBobImpulse", 0.3f); // ANDROID FIX

		setState("do_not_let", false);
		
		//AchievementUnlocked
		if(SavesManager.getI.getCurrentSkin()=="devil")
		{
			AchievementsManager.instance.achievementUnlocked("Defeat_Dracula");
		}
		
		// idle restores the static loop when the kick ends and removes itself.
		graphix.state.End += idle;


	}

	void setBobImpulse()
	{
		// An impulse of (-5, 3) throws bob left and up.
		bob.rigidbody2D.addForce(new Vector2(-5,3), ForceMode.Impulse);
	}

	void idle(Spine.AnimationState state, int trackIndex)
	{
		graphix.state.End -= idle;
		setState("static");
	}

	void letEnter()
	{
		PlaySound("Dracula_Away");

		trigger.onColliderEnter_evnt -= onTriggerEnter;
		transform.localPosition += new Vector3(0, 0, -10);
		// Removes any pending idle so a kick's end cannot replace disappears with static.
		graphix.state.End -= idle;
		setState("disappears", false);
		bob = GameObject.Find("bob");

		//ANDROID FIX
		GameObject.Find("Garlic").rigidbody2D.isKinematic = true;
		// Garlic stays kinematic for 2 s until removeCollider returns it to physics; both steps
		// look it up by name.
		Invoke ("removeCollider", 2);
	}

	void removeCollider()
	{
		//ANDROID FIX
		GameObject.Find("Garlic").rigidbody2D.isKinematic = false;
	}

	/************************************************************************/
	/* Функции анимации                                                     */
	/************************************************************************/
	void setState(string name_in, bool isLoop_in=true, bool isHard=false)
	{
		if (graphix.AnimationName == name_in && isHard==false)
			return;

		graphix.gameObject.SetActive(false);
		bool flipX = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = flipX;
		graphix.gameObject.SetActive(true);
	}
}
