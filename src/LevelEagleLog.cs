/*
 * Animates the worm on the log in response to level notifications. It starts on a static pose.
 * show_worm plays the entrance once and then loops the crawl. end_anim_evnt plays the
 * beam-breaking clip, whose two animation events each play a sound and post
 * physics_button_189_pressed, so that notification goes out twice. Completing or failing the level
 * removes this component.
 */
using UnityEngine;
using Spine;

public class LevelEagleLog : LevelObject
{
	SkeletonAnimation graphix;

	public override void configurate()
	{
		base.configurate();
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		setState("worm_static", false);
		// These two callbacks are registered at configuration, separately from the level-end ones,
		// and all four are removed together in removeEventsFromNotificationCenter.
		NotificationCenter.getI.addCallback("show_worm", showWormAnim);
		NotificationCenter.getI.addCallback("end_anim_evnt", showEndAnim);
	}

	public override void addEventsToNotificationCenter()
	{
		base.addEventsToNotificationCenter();
		NotificationCenter.getI.addCallback("level_completed", onLevelEnded);
		NotificationCenter.getI.addCallback("levelFailed", onLevelEnded);
	}

	protected override void removeEventsFromNotificationCenter()
	{
		base.removeEventsFromNotificationCenter();
		graphix.state.Event -= graphicsEvent;
		graphix.state.Complete -= loopAnimation;
		NotificationCenter.getI.removeCallback("show_worm", showWormAnim);
		NotificationCenter.getI.removeCallback("end_anim_evnt", showEndAnim);
		NotificationCenter.getI.removeCallback("level_completed", onLevelEnded);
		NotificationCenter.getI.removeCallback("levelFailed", onLevelEnded);
	}

	private void loopAnimation(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= loopAnimation;
		setState("worm_crawls", true);
	}

	void showWormAnim(Object arg)
	{
		PlaySound("cater_appears");
		setState("worm on stage", false);
		// The entrance clip does not loop, so its Complete marks the end; loopAnimation detaches
		// itself and then switches to the looping crawl.
		graphix.state.Complete += loopAnimation;
	}

	void showEndAnim(Object arg)
	{
		// Both delayed sounds are timed from this call rather than from the clip's animation
		// events.
		DelayPlaySound("cater_angry", 1);
		DelayPlaySound("cater_fights", 4);
		setState("breaks_the_beam", false);
		graphix.state.Event += graphicsEvent;
	}

	void graphicsEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if (e.Data.Name == "button_is_activated")
		{
			PlaySound("tree_breaks");
			NotificationCenter.getI.postNotification("physics_button_189_pressed", this);
		}
		else if (e.Data.Name == "off_button")
		{
			PlaySound("giant_bird_flap");
			NotificationCenter.getI.postNotification("physics_button_189_pressed", this);
			// Only this second event ends listening, so any later events of the clip are ignored.
			graphix.state.Event -= graphicsEvent;
		}
	}

	protected void onLevelEnded(object sender_in)
	{
		Destroy(this);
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
