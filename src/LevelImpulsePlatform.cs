/*
 * A spring platform. It remembers the first non-trigger, non-kinematic collider that lands on it.
 * On the EVENT_ACTION notification it applies an impulse of (impulseX, impulseY) to that object's
 * rigidbody and plays the spring animation from its first frame.
 */
using UnityEngine;
using UnityEngineExtensions;
using Spine;

public class LevelImpulsePlatform : LevelObject {

	/// <summary>
	/// Index into levelItem.ownEvents and ownEventsEnable.
	/// </summary>
	public const int EVENT_ACTION = 0;
	
	public const int EVENT_ACTION_IS_COMPLETE = 0;
	
	[HideInInspector][SerializeField]
	public float impulseX = 1;
	
	[HideInInspector][SerializeField]
	public float impulseY = 1;
	

	SkeletonAnimation graphix;
	bool isAnyObjectHere;
	ColliderExtension colliderExtension;
	Collider2D objectOnPlatform;


	public override void configurate(){
		base.configurate();		
		colliderExtension = transform.FindChild("colliders").GetChild(0).GetComponent<ColliderExtension>();
		colliderExtension.onColliderEnter_evnt += onAnyObjectEnter;
		colliderExtension.onColliderExit_evnt += onAnyObjectExit;

		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		graphix.timeScale = 0;
		graphix.Reset();		
	}

	public override void addEventsToNotificationCenter(){
		base.addEventsToNotificationCenter();
		if(levelItem.ownEventsEnable[EVENT_ACTION]){			
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_ACTION], action);
		}
	}

	protected override void removeEventsFromNotificationCenter(){
		base.removeEventsFromNotificationCenter();
		if(levelItem.ownEventsEnable[EVENT_ACTION]){			
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_ACTION], action);
		}
	}	

	void onAnyObjectEnter(Collider2D collider_in){
		// Only the first body is tracked. Later arrivals are ignored while the platform is
		// occupied.
		if(isAnyObjectHere){
			return;
		}
		if(collider_in.isTrigger){
			return;
		}
		// The parent and grandparent bodies are checked because colliders sit in child objects of
		// the body that owns them.
		if(collider_in.transform.parent.rigidbody2D != null && collider_in.transform.parent.rigidbody2D.isKinematic){
			return;
		}
		if(collider_in.transform.parent.parent.rigidbody2D != null && collider_in.transform.parent.parent.rigidbody2D.isKinematic){
			return;
		}
		isAnyObjectHere = true;
		// A "main" collider stands for its grandparent, whose own collider2D is stored instead.
		if(collider_in.name == "main"){
			objectOnPlatform = collider_in.transform.parent.parent.collider2D;
		}else{
			objectOnPlatform = collider_in;
		}
	}

	void onAnyObjectExit(Collider2D collider_in){		
		// Any exit, even by an untracked collider, clears the platform.
		isAnyObjectHere = false;
		objectOnPlatform = null;
	}

	void action(Object sender_in){
		PlaySound("Spring_Activate");
		if(isAnyObjectHere){

			if(objectOnPlatform.name == "bob"){
				// For bob, each active physics state has its velocity zeroed and its kinematic
				// flag toggled before the impulse, so earlier motion does not add to the launch.
				for(int i = 0; i < objectOnPlatform.transform.FindChild("physics_states").childCount; i++){
					Transform ch = objectOnPlatform.transform.FindChild("physics_states").GetChild(i);
					if(ch.gameObject.activeInHierarchy){
						ch.rigidbody2D.velocity = Vector2.zero;
						ch.rigidbody2D.isKinematic = true;
						ch.rigidbody2D.isKinematic = false;
					}
				}				
			}

			// The impulse goes to the object's own body if it has one, otherwise to its
			// grandparent's.
			if(objectOnPlatform.rigidbody2D != null){				
				objectOnPlatform.rigidbody2D.addForce(impulseX,impulseY, ForceMode.Impulse);	
			}else if(objectOnPlatform.transform.parent.parent.rigidbody2D != null){
				objectOnPlatform.transform.parent.parent.rigidbody2D.addForce(impulseX,impulseY, ForceMode.Impulse);				
			}			
		}	
		// The spring animation plays even when nothing is on the platform.
		graphix.timeScale = 1;
		graphix.Reset();
	}


}
