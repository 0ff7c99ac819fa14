/*
 * Catches Bob in a bubble. When Bob's sensor enters the first child collider, Bob becomes
 * kinematic and a coroutine slides him horizontally over the platform centre. enableBubble then
 * posts EVENT_BOB_HERE if enabled, plays a sound, calls onBubbleBegin and plays "bursting_bubble".
 * When that completes, the looping "statics" animation returns. The bob field is shared between
 * the collider handler and the coroutine.
 */
using UnityEngine;
using System.Collections;

public class LevelBubblePlatform : LevelObject {
	
	public const int EVENT_TO_ACTIVE = 0;
	public const int EVENT_BOB_HERE = 0;
	
	public override void configurate()
	{
		base.configurate();
		colliderExtension = transform.FindChild("colliders").GetChild(0).GetComponent<ColliderExtension>();
		colliderExtension.onColliderEnter_evnt += onColliderEnter;
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
	}
	private ColliderExtension colliderExtension;
	private SkeletonAnimation graphix;
	private BobController bob;

	#region FOR ME
	
	private void onColliderEnter(Collider2D collider_in) {
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob") {
			
			bob = collider_in.transform.parent.GetComponent<BobController>();
			//Kostyl made for offsetting bob and avoiding bugs
			if(bob.isInBubble) {
				return;
			}
			
			// A kinematic body ignores gravity and forces, so only the coroutine moves him.
			bob.GetComponent<Rigidbody2D>().isKinematic = true;
			StartCoroutine("moveBobToBubblePlatform");
		}
	}
	
	private void onColliderStay(Collider2D collider_in) {
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob") {
			if(Vector3.Distance(new Vector3(transform.position.x, 0.0f), new Vector3(collider_in.transform.parent.position.x, 0.0f)) <= 0.1f) {
				if(levelItem.sendEventsEnable[EVENT_BOB_HERE]) 
				{
					NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_BOB_HERE], this);
				}
				
				collider_in.transform.parent.GetComponent<BobController>().onBubbleBegin();
				graphix.loop = false;
				graphix.AnimationName = "bursting_bubble";
				graphix.state.Complete += staticAgain;
			}
		} 
	}
	
	private IEnumerator moveBobToBubblePlatform() {
		// Only x changes; y and z are kept so the exact equality below can be reached.
		Vector3 targetPoint = new Vector3(transform.position.x, bob.transform.position.y, bob.transform.position.z);
		while (true) {
			// Time.deltaTime as the step gives 1 unit per second; Bob 0.5 units off centre arrives
			// in half a second.
			bob.transform.position = Vector3.MoveTowards(bob.transform.position, targetPoint, Time.deltaTime);
			if(bob.transform.position == targetPoint) {
				break;
			}
			yield return Time.deltaTime;
		}
		enableBubble();
	}
	
	private void enableBubble() {
		if(levelItem.sendEventsEnable[EVENT_BOB_HERE]) 
		{
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_BOB_HERE], this);
		}
		PlaySound("Bubble_CatchingBob");
		bob.onBubbleBegin();
		graphix.loop = false;
		graphix.AnimationName = "bursting_bubble";
		graphix.state.Complete += staticAgain;
	}
	
	/// <summary>
	/// Unsubscribes so the looping "statics" animation does not re-enter this handler on each loop.
	/// </summary>
	private void staticAgain(Spine.AnimationState state, int trackIndex, int loopCount) {
		graphix.state.Complete -= staticAgain;
		graphix.loop = true;
		graphix.AnimationName = "statics";
		graphix.Reset();
	}
	
	private void onColliderExit(Collider2D collider_in) {
		
	}
	#endregion
}
