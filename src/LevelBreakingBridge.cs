/*
 * A bridge that breaks under Bob. When Bob's sensor enters, it starts a jolting loop and schedules
 * breakNow after waitingTime. If he leaves first, the schedule is cancelled and the bridge breaks
 * at once. For example, with waitingTime 5, leaving at 2 seconds breaks it then, and staying
 * breaks it at 5.
 */
using UnityEngine;

public class LevelBreakingBridge : LevelObject {
	
	public const int EVENT_TO_BREAKE = 0;
	public const int EVENT_BROKEN = 0;
	
	public override void configurate()
	{
		base.configurate();
		colliderExtension = GetComponent<ColliderExtension>();
		colliderExtension.onColliderEnter_evnt += onColliderEnter;
		colliderExtension.onColliderExit_evnt += onColliderExit;
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
	}
	private ColliderExtension colliderExtension;
	private SkeletonAnimation graphix;
	
	#region FOR ME
	public float waitingTime = 5.0f;
	
	private void onColliderEnter(Collider2D collider_in) {
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob") {
			Invoke("breakNow", waitingTime);
			graphix.loop = true;
			graphix.AnimationName = "jolting_bob_go";
		} 
	}
	
	private void onColliderExit(Collider2D collider_in) {
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob") {
			CancelInvoke("breakNow");
			breakNow();
		} 
	}
	
	/// <summary>
	/// Unsubscribing both handlers means a later exit cannot run breakNow a second time. The first
	/// child collider is disabled so nothing stands on the bridge while "breaks" plays; the object
	/// is destroyed when it completes.
	/// </summary>
	private void breakNow() {
		graphix.loop = false;
		graphix.AnimationName = "breaks";
		graphix.state.Complete += removeBridge;
		transform.FindChild("colliders").GetChild(0).gameObject.SetActive(false);
		colliderExtension.onColliderEnter_evnt -= onColliderEnter;
		colliderExtension.onColliderExit_evnt -= onColliderExit;
	}
	
	private void removeBridge(Spine.AnimationState state, int trackIndex, int loopCount) {
		Destroy(gameObject);
	}
	
	#endregion
}
