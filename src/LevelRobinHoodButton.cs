/*
 * Plays a Robin Hood animation sequence tied to two scene objects found by name. Pressing
 * ButtonBag destroys the bag and plays a catching animation, which settles into a looping pose.
 * The robin_hood3 clone entering robin_hood_trigger plays the shot animation. Skeleton events from
 * these animations play sounds, and button_is_turned_on posts open_under_bob_door. Each entry
 * handler unsubscribes itself, so each runs at most once.
 */
using UnityEngine;
using Spine;

public class LevelRobinHoodButton : LevelObject
{
	private SkeletonAnimation graphix;
	
	private LevelPhysicsButton button;
	
	private LevelTrigger trigger;
	
	public override void configurate()
	{
		base.configurate();
		
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		
		button = GameObject.Find("ButtonBag").GetComponent<LevelPhysicsButton>();
		button.onPressed_evnt += onPressedButtonBag;
		
		trigger = GameObject.Find("robin_hood_trigger").GetComponent<LevelTrigger>();
		trigger.onColliderEnter_evnt += onTrigger;
		
		changeState("RobinHood3_statics", true, false);
	}
	
	private void onPressedButtonBag (LevelPhysicsButton button_in)
	{
		// Unsubscribing first makes a second press do nothing.
		button.onPressed_evnt -= onPressedButtonBag;
		
		Destroy(GameObject.Find("bag"));
		
		changeState("RobinHood3_catching_bag", false, false);
		graphix.state.Event += graphicsEvent;
		// completeCatched removes itself when the catch animation ends, then starts the looping
		// statics2 pose.
		graphix.state.Complete += completeCatched;
	}
	
	private void completeCatched (Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= completeCatched;
		
		changeState("RobinHood3_statics2", true, false);
	}
	
	new void onTrigger (Collider2D collider_in)
	{
		// Only an object whose parent is named robin_hood3(Clone) starts the shot.
		if (collider_in.transform.parent.name == "robin_hood3(Clone)") {
			
			trigger.onColliderEnter_evnt -= onTrigger;
			
			changeState("RobinHood3_shot", false, false);
			graphix.state.Event += graphicsEvent;
		}
	}
	
	private void graphicsEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		Debug.Log(e.Data.Name);
		// This event is the link that opens the door under bob through NotificationCenter.
		if (e.Data.Name == "button_is_turned_on") {
			NotificationCenter.getI.postNotification("open_under_bob_door", this);
		}
		
		if(e.Data.Name == "snd_4"){
			PlaySound("money_drop");
			PlaySound("hamster_laughs");
		}
		if(e.Data.Name == "snd_3"){
			PlaySound("hamster_hurt-2");
		}
	}
	
	private void changeState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		if (graphix.AnimationName == name_in && !isHard) {
			return;
		}
		graphix.gameObject.SetActive(false);
		bool flip = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = flip;
		graphix.gameObject.SetActive(true);
	}
}
