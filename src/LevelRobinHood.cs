/*
 * Moves a Robin Hood figure left once its configured event arrives, by setting its circle
 * rigidbody's velocity every frame. When the robin_hood3 clone enters robin_hood_trigger, the
 * trigger is destroyed and a shooting animation plays. The Complete callback of that animation
 * switches to a looping final pose. Activation removes its own callback, so it takes effect once.
 */
using UnityEngine;
using Spine;

public class LevelRobinHood : LevelObject
{
	/// <summary>
	/// Slot in levelItem.ownEvents and ownEventsEnable; the callback is added only if that slot is
	/// enabled.
	/// </summary>
	public const int EVENT_TO_ACTIVATE = 0;
	
	public const int EVENT_ON_CRASHED = 0;
	
	public float speed;
	
	public bool isMoving;
	
	private SkeletonAnimation graphix;
	
	[HideInInspector]
	public Rigidbody2D circle;
	
	private LevelTrigger trigger;
	
	/// <summary>
	/// Multipliers on speed in updateJointVelocity; both stay 1 in this class, so the x velocity is
	/// simply -speed.
	/// </summary>
	private int forceMode = 1;
	private int stopModificator = 1;
	
	public override void configurate()
	{
		base.configurate();
		
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		
		circle = transform.FindChild("circle").rigidbody2D;
		
		trigger = GameObject.Find("robin_hood_trigger").GetComponent<LevelTrigger>();
		trigger.onColliderEnter_evnt += onTrigger;
	}
	
	public override void addEventsToNotificationCenter()
	{
		base.addEventsToNotificationCenter();
		
		if (levelItem.ownEventsEnable[EVENT_TO_ACTIVATE]) {
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_ACTIVATE], onActivate);
		}
	}
	
	protected override void removeEventsFromNotificationCenter()
	{
		base.removeEventsFromNotificationCenter();
		
		if (levelItem.ownEventsEnable[EVENT_TO_ACTIVATE]) {
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVATE], onActivate);
		}
	}
	
	void onActivate (object sender)
	{
		if (levelItem.ownEventsEnable[EVENT_TO_ACTIVATE]) {
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVATE], onActivate);
		}
		
		PlaySound("animal2_freedom");
		
		isMoving = true;
	}
	
	void Update ()
	{
		if (isMoving) {
			updateJointVelocity();
		}
	}
	
	private void updateJointVelocity ()
	{
		if (circle != null) {
			// Only x is forced, and y keeps its current value so gravity still acts; for example,
			// speed 2 gives an x velocity of -2.
			circle.velocity = new Vector2(-speed * forceMode * stopModificator, circle.velocity.y);
		}
	}
	
	new void onTrigger (Collider2D collider_in)
	{
		// Matches only an object whose parent is named robin_hood3(Clone); destroying the trigger
		// afterwards keeps this from firing again.
		if (collider_in.transform.parent.name == "robin_hood3(Clone)") {
			
			trigger.onColliderEnter_evnt -= onTrigger;
			Destroy(trigger.gameObject);
			
			// isHard restarts the shot even if that animation name is already set.
			changeState("Robinhood3_shot", false, true);
			graphix.state.Event += graphicsEvent;
			graphix.state.Complete += aftershot;
			
			Destroy(GameObject.Find("bow_and_arrow"));
		}
	}
	
	private void graphicsEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		Debug.Log(e.Data.Name);
		if (e.Data.Name == "snd_6") {
			PlaySound("RH_shoots");
		}
	}
	
	private void aftershot(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= aftershot;
		
		changeState("Robinhood3_final_statics", true, false);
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
