/*
 * Shows Robin Hood in a looping idle animation until the Open_Door_Robin notification arrives.
 * That notification switches him to a drop-and-shoot animation, plays a talking sound half a
 * second later and, on completion, moves to a looping final pose. One skeleton event handler maps
 * snd_1, snd_2, snd_3 and snd_6 to sounds. The Open_Door_Robin callback is added in configurate
 * and removed in removeEventsFromNotificationCenter.
 */
using UnityEngine;
using Spine;

public class LevelRobinHoodMeeting : LevelObject
{
	private SkeletonAnimation graphix;

	private bool loopstop;
	
	LevelTrigger trigger;
	
	public override void configurate()
	{
		base.configurate();
		
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		
		changeState("Robinhood2_statics", true, false);
		
		graphix.state.Event += graphicsEvent;
		
		NotificationCenter.getI.addCallback("Open_Door_Robin", fallDownRobin);
	}
	
	private void graphicsEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if (e.Data.Name == "snd_1") {
			PlaySound("arrow_straw");
		}
		if (e.Data.Name == "snd_2") {
			PlaySound("arrow_door");
		}
		if (e.Data.Name == "snd_3") {
			PlaySound("RH_weapon");
		}
		if (e.Data.Name == "snd_6") {
			PlaySound("RH_shoots");
		}
	}
	
	public override void addEventsToNotificationCenter()
	{
		
		base.addEventsToNotificationCenter();
		
	}
	
	protected override void removeEventsFromNotificationCenter()
	{
		
		base.removeEventsFromNotificationCenter();
		
		NotificationCenter.getI.removeCallback("Open_Door_Robin", fallDownRobin);
		
		// Detaches one subscription of the sound handler as the object leaves the notification
		// system.
		graphix.state.Event -= graphicsEvent;
		
	}
	
	private void fallDownRobin(Object arg)
	{
		// Set to loop, so Complete fires at the end of each cycle; completeDropShot removes itself
		// on the first one and switches to the final pose.
		changeState("Robinhood2_drop_shot", true, false);
		
		graphix.state.Event += graphicsEvent;
		// playHoHo is found by its name string, so renaming the method breaks the delayed sound.
		Invoke("playHoHo",0.5f);
		graphix.state.Complete += completeDropShot;
	}
	
	private void playHoHo(){
		PlaySound("RH_talks");
	}
	
	private void completeDropShot(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= completeDropShot;
		
		changeState("Robinhood2_final_statics", true, false);
		
		graphix.state.Event += graphicsEvent;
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
