/*
 * Drives the eagle boss scene through one Spine skeleton. When bob's sensor enters the drop
 * trigger, the eagle plays its stone throw once, and the hidden rock appears if that animation's
 * first event is the stone marker. Pressing the rock button once plays the shot-down clip, which
 * then settles into a looping after-shot pose. Each handler detaches itself on first use, and a
 * completed or failed level removes this component.
 */
using UnityEngine;
using Spine;

public class LevelEagleBoss : LevelObject
{
	private SkeletonAnimation graphix;
	LevelPhysicsButton buttonOne;
	LevelTrigger stoneTrigger;
	GameObject rockForBird;

	public override void configurate()
	{
		base.configurate();
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		buttonOne = GameObject.Find("Physics Button For Rock").GetComponent<LevelPhysicsButton>();
		buttonOne.onPressed_evnt += onButtonPressed;
		stoneTrigger = GameObject.Find("Trigger Drop Rock").GetComponent<LevelTrigger>();
		stoneTrigger.onColliderEnter_evnt += onTriggerEnter;
		rockForBird = GameObject.Find("Rock for Bird");
		// The rock starts hidden, and only the stone-throw animation event reveals it.
		rockForBird.SetActive(false);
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
		buttonOne.onPressed_evnt -= onButtonPressed;
		stoneTrigger.onColliderEnter_evnt -= onTriggerEnter;
		graphix.state.Event -= graphicsEvent;
		NotificationCenter.getI.removeCallback("level_completed", onLevelEnded);
		NotificationCenter.getI.removeCallback("levelFailed", onLevelEnded);

	}

	private void onButtonPressed(LevelPhysicsButton button)
	{
		button.onPressed_evnt -= onButtonPressed;
		shootEagle();
	}

	private void graphicsEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		// Detaches on the first event received, whatever its name, so only that first event is
		// checked for the stone marker.
		graphix.state.Event -= graphicsEvent;
		if (e.Data.Name == "replacement_stones")
		{
			rockForBird.SetActive(true);
		}
	}

	private void shootEagle()
	{
		PlaySound("giant_bird_punch");
		setState("shot_down", false);
		// Hooked after the clip has started; because shot_down does not loop, its Complete marks
		// the end and hands over to the looping pose.
		graphix.state.Complete += staticAfterShoot;
	}

	private void staticAfterShoot(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= staticAfterShoot;
		setState("after_shot_down", true);
	}

	private void onTriggerEnter(Collider2D collider_in)
	{
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			stoneTrigger.onColliderEnter_evnt -= onTriggerEnter;
			setState("throws_a_stone", false);
			graphix.state.Event += graphicsEvent;
		}
	}

	protected void onLevelEnded(object sender_in)
	{
		Destroy(this);
	}

	public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		// A request for the animation already playing is ignored unless isHard forces a restart.
		// The horizontal flip is read before Reset and written back afterwards, so the facing
		// direction survives the restart.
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
