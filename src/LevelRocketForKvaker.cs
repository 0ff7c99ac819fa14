/*
 * Runs a rocket through its full cycle once its configured event arrives. It shows a warning
 * shadow, drops, relaunches upward from the ground, and is destroyed when it hits the sky or the
 * boss. Activation schedules showShadow and fallDown with Invoke: the shadow fades in and pulses
 * until fallDown makes the body dynamic and fades it out. Ground contact freezes the body and
 * plays the flame animation, and the End of that animation launches the rocket upward at
 * speedMovingUp. Both endings post the configured crash event and destroy the parent; toBoss
 * records which ending happened.
 */
using UnityEngine;
using System.Collections;
using Spine;
using System.Collections.Generic;

public class LevelRocketForKvaker : LevelObject
{
	/// <summary>
	/// Both slots are 0: EVENT_TO_ACTIVATE indexes ownEvents for the incoming trigger, and
	/// EVENT_ON_CRASHED indexes sendEvents for the outgoing crash notice.
	/// </summary>
	public const int EVENT_TO_ACTIVATE = 0;
	
	public const int EVENT_ON_CRASHED = 0;
	
	
	ColliderExtension trigger;
	
	GameObject particleEffect;
	
	SkeletonAnimation graphix;
	
	private tk2dSprite shadow;
	
	/// <summary>
	/// Delays in seconds from activation; with the defaults the shadow appears at 1 s and the drop
	/// starts at 2 s.
	/// </summary>
	public float timeBeforeShadow = 1f;
	
	public float timeBeforeFalling = 2f;
	
	private bool isCrashed;
	
	private bool isLanding;
	
	public bool toBoss;
	
	GameObject boss;
	
	private float speed = 15f;
	
	[Range(2, 15)]
	public float speedMovingUp = 7f;
	
	public override void configurate()
	{
		base.configurate();
		
		boss = GameObject.Find("boss_kvaker");
		
		trigger = transform.FindChild("colliders").FindChild("trigger").GetComponent<ColliderExtension>();
		trigger.onColliderEnter_evnt += onTriggerEnter;
		
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		
		// The shadow is a sibling under the rocket's parent, which is the object destroyed when
		// the rocket ends.
		transform.parent.FindChild("shadow").gameObject.SetActive(false);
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
		
		Invoke("showShadow", timeBeforeShadow);
		Invoke("fallDown", timeBeforeFalling);
	}
	
	private void showShadow ()
	{
		PlaySound("Shadow_Show");
		
		shadow = transform.parent.FindChild("shadow").gameObject.GetComponent<tk2dSprite>();
		shadow.color = new Color(0, 0, 0, 0);
		shadow.gameObject.SetActive(true);
		StartCoroutine("showShadowIterator");
	}
	
	private void fallDown ()
	{
		PlaySound("Rocket_Fall_Down");
		// Turning off kinematic hands the body to gravity for the drop.
		rigidbody2D.isKinematic = false;
		
		hideShadow();
	}
	
	private void hideShadow ()
	{
		shadow = transform.parent.FindChild("shadow").gameObject.GetComponent<tk2dSprite>();
		shadow.color = new Color(0, 0, 0, 1);
		shadow.gameObject.SetActive(true);
		StartCoroutine("hideShadowIterator");
	}
	
	private IEnumerator showShadowIterator ()
	{
		while (true) {
			// Alpha rises by 0.05 per frame from 0, reaching 1 after about 20 frames, and then the
			// pulse coroutine takes over.
			shadow.color += new Color(0, 0, 0, .05f);
			if (shadow.color.a >= 1) {
				break;
			}
			// Yielding a float waits exactly one frame, so the fade speed follows the frame rate.
			yield return Time.deltaTime;
		}
		StartCoroutine("attentionIterator");
	}
	
	private IEnumerator hideShadowIterator ()
	{
		// attentionIterator was started by its name string, which is what allows StopCoroutine by
		// name to end it here.
		StopCoroutine("attentionIterator");
		while (true) {
			shadow.color += new Color(0, 0, 0, -.05f);
			if (shadow.color.a <= 0) {
				break;
			}
			yield return Time.deltaTime;
		}
	}
	
	private IEnumerator attentionIterator ()
	{
		// Alpha first falls, then moves by 0.01 per frame between 0.7 and 1, about 30 frames each
		// way.
		bool isRising = false;
		while (true) {
			if (isRising) {
				shadow.color += new Color(0, 0, 0, .01f);
				if (shadow.color.a >= 1) {
					isRising = false;
				}
			} else {
				shadow.color += new Color(0, 0, 0, -.01f);
				if (shadow.color.a <= .7f) {
					isRising = true;
				}
			}
			yield return Time.deltaTime;
		}
	}
	
	new void onTriggerEnter (Collider2D collider_in)
	{
		// Boss and sky hits count only after the rocket has reached the ground and set isLanding.
		if (isLanding) {
			if (collider_in.transform.parent.parent.name == "boss_kvaker") {
				crash(false);
				
				boss.GetComponent<LevelKvakerBoss>().RocketHittingBoss();
			}
			
			if (collider_in.transform.name == "sky") {
				crash(true);
				return;
			}
		}
		
		if (collider_in.transform.parent.parent.name == "ground") {
			detectGround();
		}
	}
	
	private void detectGround ()
	{
		// Kinematic with zero velocity pins the rocket while flame plays; Launch then sets an
		// upward velocity, which a kinematic body keeps without gravity.
		rigidbody2D.isKinematic = true;
		transform.parent.FindChild("shadow").gameObject.SetActive(false);
		isLanding = true;
		PlaySound("Stop_Rocket_Fall_Down");
		rigidbody2D.velocity = Vector2.zero;
		setState("flame", false, false);
		// Launch removes itself, so it runs once when flame ends.
		graphix.state.End += Launch;
	}
	
	private void crash (bool isSky = false)
	{
		// A sky hit removes the rocket at once, with no bang animation; toBoss is false, and
		// isCrashed is set for onCrashed's guard.
		if (isSky) {
			isCrashed = true;
			
			toBoss = false;
			
			if (levelItem.sendEventsEnable[EVENT_ON_CRASHED]) {
				NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_ON_CRASHED], this);
			}
			Destroy(transform.parent.gameObject);
			return;
		}
		rigidbody2D.isKinematic = true;
		transform.parent.FindChild("shadow").gameObject.SetActive(false);
		// Removing the physics collider and the trigger handler stops further contacts while bang
		// plays.
		Destroy(transform.FindChild("colliders").FindChild("physics").gameObject);
		trigger.onColliderEnter_evnt -= onTriggerEnter;
		rigidbody2D.velocity = Vector2.zero;
		setState("bang", false, false);
		graphix.state.End += onCrashed;
	}
	
	private void Launch (Spine.AnimationState state, int trackIndex)
	{
		graphix.state.End -= Launch;
		setState("fly", true, false);
		PlaySound("Rocket_Launch");
		rigidbody2D.velocity = Vector2.up * speedMovingUp;
	}
	
	private void onCrashed (Spine.AnimationState state, int trackIndex)
	{
		// Keeps the crash event from being posted twice if the sky ending already ran.
		if (isCrashed) {
			return;
		}
		isCrashed = true;
		graphix.state.End -= onCrashed;
		
		// Set before posting, so listeners that read this sender's toBoss see a boss hit.
		toBoss = true;
		
		if (levelItem.sendEventsEnable[EVENT_ON_CRASHED]) {
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_ON_CRASHED], this);
		}
		Destroy(transform.parent.gameObject);
	}
	
	/// <summary>
	/// Same restart-animation helper as elsewhere but public; it skips the change when the name is
	/// already set unless isHard is true, and keeps flipX across Reset.
	/// </summary>
	public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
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
