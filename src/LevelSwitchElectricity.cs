/*
 * Drives a pair of electric current objects named "first" and "second" under one parent. During
 * configurate, "first" links both objects to each other, turns itself on and marks its partner
 * off, while "second" starts with its trigger disabled. Notifications can swap the pair or turn a
 * single object on or off. Each change plays a transition animation and then a steady one, and the
 * animation names are built from the size read from the starting animation. While the trigger is
 * active, its first contact with bob shocks him.
 */
using UnityEngine;

public class LevelSwitchElectricity : LevelObject
{
	/// <summary>
	/// The EVENT_TO_* values index levelItem.ownEvents and ownEventsEnable for incoming events.
	/// </summary>
	public const int EVENT_TO_SWITCH = 0;
	public const int EVENT_TO_ON = 1;
	public const int EVENT_TO_OFF = 2;
	
	/// <summary>
	/// The EVENT_IS_* values index levelItem.sendEvents and sendEventsEnable for outgoing
	/// notifications.
	/// </summary>
	public const int EVENT_IS_SWITCHED = 0;
	public const int EVENT_IS_ON = 1;
	public const int EVENT_IS_OFF = 2;
	
	/// <summary>
	/// Assigned only by "first", which sets both directions; toSwitch needs it to be set.
	/// </summary>
	private LevelSwitchElectricity connectedItem;
	private SkeletonAnimation graphix;
	private ColliderExtension trigger;
	/// <summary>
	/// Taken from the starting animation name. The checks run low, medium, large, so a later match
	/// wins, and the field stays null if none matches.
	/// </summary>
	private string size;
	
	public bool isOn;
	
	public override void configurate ()
	{
		base.configurate();

		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		trigger = transform.FindChild("colliders").FindChild("trigger").GetComponent<ColliderExtension>();

		trigger.onColliderEnter_evnt += onTriggerEnter;
		// "second" never looks up its partner itself; it relies on "first" to set connectedItem.
		if (name == "first")
		{
			connectedItem = transform.parent.FindChild("second").GetComponent<LevelSwitchElectricity>();
			connectedItem.connectedItem = this;
			isOn = true;
			connectedItem.isOn = false;
		}
		else
		{
			// An object that starts off has no active trigger, so it cannot shock bob.
			trigger.gameObject.SetActive(false); 
		}
		
		if (graphix.AnimationName.Contains ("low"))
		{
			size = "low";
		}
		if (graphix.AnimationName.Contains ("medium"))
		{
			size = "medium";
		}
		if (graphix.AnimationName.Contains ("large"))
		{
			size = "large";
		}		
		
		if (isOn)
		{
			// For example, size "medium" gives the looping "current_ medium_on".
			setState("current_ " + size + "_on", true);
		}
		else 
		{
			setState("current_ " + size + "_off", false);
		}
	}
	
	public override void addEventsToNotificationCenter ()
	{
		base.addEventsToNotificationCenter();
		
		// Each callback is added only when its enable flag is set; removal checks the same flags,
		// so adds and removes stay paired.
		if (levelItem.ownEventsEnable[EVENT_TO_SWITCH])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_SWITCH], toSwitch);
		}
		if (levelItem.ownEventsEnable[EVENT_TO_ON])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_ON], toOn);
		}
		if (levelItem.ownEventsEnable[EVENT_TO_OFF])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_OFF], toOff);
		}
	}
	
	protected override void removeEventsFromNotificationCenter ()
	{
		base.removeEventsFromNotificationCenter();
		
		if (levelItem.ownEventsEnable[EVENT_TO_SWITCH])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_SWITCH], toSwitch);
		}
		if (levelItem.ownEventsEnable[EVENT_TO_ON])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ON], toOn);
		}
		if (levelItem.ownEventsEnable[EVENT_TO_OFF])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_OFF], toOff);
		}
	}
	
	private void onTriggerEnter(Collider2D collider_in)
	{
		// Bob must be the sensor's parent and must not have failed already.
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob" 
		   && !collider_in.transform.parent.GetComponent<BobController>().isFailed)
		{
			collider_in.transform.parent.GetComponent<BobController>().electricyty();
			// The handler unsubscribes after the first shock, so each object shocks at most once.
			trigger.onColliderEnter_evnt -= onTriggerEnter;
		}
	}
	
	/// <summary>
	/// Posts the switched notification first, then turns this object one way and its partner the
	/// other way.
	/// </summary>
	private void toSwitch(object sender)
	{
		if (levelItem.sendEventsEnable[EVENT_IS_SWITCHED])
		{
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_SWITCHED], this);
		}
		
		if (isOn)
		{
			toOff();
			connectedItem.toOn();
		}
		else
		{
			toOn();
			connectedItem.toOff();
		}
	}
	
	public void toOn(object sender = null)
	{
		// The guard makes a repeated on request a no-op, so neither the sound nor the notification
		// repeats.
		if (isOn) return;
		trigger.gameObject.SetActive(true);
		isOn = true;
		PlaySound("elektro_zamikanie");
		setState("current_ " + size + "_switched", false);
		// appeared removes itself when the transition ends, then starts the looping steady-on
		// animation.
		graphix.state.End += appeared; 
		if (levelItem.sendEventsEnable[EVENT_IS_ON])
		{
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_ON], this);
		}
	}
	
	private void appeared(Spine.AnimationState state, int trackIndex)
	{
		graphix.state.End -= appeared;
		setState("current_ " + size + "_on");
	}
	
	
	public void toOff(object sender = null)
	{
		if (!isOn) return;
		// The trigger is disabled at once, before the disconnect animation plays.
		trigger.gameObject.SetActive(false);
		isOn = false;
		PlaySound("elektro_zamikanie");
	
		setState("current_ " + size + "_disconnected", false);
		// disappeared removes itself and leaves the non-looping off animation in place.
		graphix.state.End += disappeared; 
		
		if (levelItem.sendEventsEnable[EVENT_IS_OFF])
		{
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_OFF], this);
		}
	}
	
	private void disappeared(Spine.AnimationState state, int trackIndex)
	{
		graphix.state.End -= disappeared;
		setState("current_ " + size + "_off", false);
	}
	
	/// <summary>
	/// Same restart sequence as the other level objects: it skips an unchanged name unless isHard
	/// is set, and it keeps flipX across Reset.
	/// </summary>
	public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		if (graphix.AnimationName == name_in && !isHard) return;
		graphix.gameObject.SetActive(false);
		bool skeletonFlipX = graphix.skeleton.flipX;

		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = skeletonFlipX;  
		graphix.gameObject.SetActive(true);
	}
}
