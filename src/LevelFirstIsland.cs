/*
 * Scripts the first island's beats. A melting-ice sound plays three seconds after configuration.
 * When bob walks into the trigger while the exit-door button is down, the frog leaves and arrows
 * fly. On the first frame bob is in the exit, the frog cries.
 */
using UnityEngine;
using Spine;

public class LevelFirstIsland : LevelObject 
{
	private SkeletonAnimation graphix;
	private LevelTrigger trigger;
	private LevelFrog frog;
	private SkeletonAnimation arrows;
	bool showCry;
	BobController bob;
	

	public override void configurate()
	{
		base.configurate();
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		frog = GameObject.Find("frog").GetComponent<LevelFrog>();
		arrows = GameObject.Find("arrows").gameObject.transform.FindChild ("graphics").GetComponent<SkeletonAnimation>();
		bob = GameObject.Find ("bob").GetComponent<BobController> ();
		trigger = GameObject.Find ("Trigger").GetComponent<LevelTrigger> ();
		trigger.onColliderEnter_evnt += onEnterTrigger;

		// Invoke calls by method name, so renaming PlaySoundsInLevel silently stops the sound.
		Invoke ("PlaySoundsInLevel", 3f);
	}

	void PlaySoundsInLevel() {
		PlaySound ("Ice_Melts");
	}

	void onEnterTrigger (Collider2D obj) 
	{
		// Matches the collider named bob itself, not a sensor child.
		if (obj.name == "bob")
		{
			LevelPhysicsButton button = GameObject.Find ("Button Door Next To Exit").GetComponent<LevelPhysicsButton>();

			// Entering before the button is pressed does nothing, and the handler stays
			// subscribed, so each later entry rechecks; the arrows fire once.
			if (button.pressed () == true) 
			{
				trigger.onColliderEnter_evnt -= onEnterTrigger;
				frog.AfterSleepToGo ();
				Debug.Log (arrows);
				arrows.AnimationName = "fly";
				arrows.Reset();
				// Reset restarts arrows on fly from its first frame; the impact sound follows 0.8
				// seconds later.
				Invoke ("arrowsound", .8f);
			}
		}
	}
	
	void arrowsound () {
		PlaySound ("Spear_Impact");
	}

	void Update()
	{
		if (bob.isBobInExit == true && showCry == false) 
		{
			// Latched before Crying is called, so later frames skip this block and the frog cries
			// only once.
			showCry = true;
			frog.Crying();
		}
	}

	private void endAnimation(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= endAnimation;
		graphix.gameObject.SetActive(false);
	}

	public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		if (graphix.AnimationName == name_in && !isHard)
			return;
		graphix.gameObject.SetActive(false);
		bool xFlip = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = xFlip;
		graphix.gameObject.SetActive(true);
	}
}
