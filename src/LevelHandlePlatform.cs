/*
 * Turns a platform into something the player can drag. Pressing the touch zone starts a hold.
 * While the hold lasts, Update steers the rigidbody toward the pointer at a fixed speed, and
 * releasing the left mouse button ends it. A child trigger records on which side a
 * "handle_trigger" collider overlaps the platform, and Update zeroes any velocity component that
 * heads toward that side. configurate must run first, because it wires the touch and trigger
 * events.
 */
using UnityEngine;
using UnityEngineExtensions;

public class LevelHandlePlatform : LevelObject{

	tk2dUIItem touchZone;
	bool isHoldNow;
	/// <summary>
	/// Distance from the platform origin to the pointer at the moment of the grab. It is subtracted
	/// from the pointer target so the platform does not jump to centre itself under the cursor.
	/// </summary>
	Vector3 grabOffset;
	ColliderExtension trigger;
	/// <summary>
	/// Each component is -1, 0 or 1: the direction of the blocking collider relative to the
	/// platform on that axis. 0 means that axis is not blocked.
	/// </summary>
	Vector2 currentTrigger = new Vector2(0,0);

	public bool isMovableX = true;
	public bool isMovableY = true;
	public bool isKinematicAlways = true;

	public override void configurate(){
		base.configurate();		
		touchZone = transform.FindChild("touch_zone").GetComponent<tk2dUIItem>();
		touchZone.OnDown += hold;

		trigger = transform.FindChild("colliders").FindChild("trigger").GetComponent<ColliderExtension>();
		trigger.onColliderEnter_evnt += onTriggerEnter;
		trigger.onColliderExit_evnt += onTriggerExit;

	}

	public override void addEventsToNotificationCenter(){
		base.addEventsToNotificationCenter();	
	}

	protected override void removeEventsFromNotificationCenter(){
		base.removeEventsFromNotificationCenter();
	}

	void hold(){
		isHoldNow = true;		
		rigidbody2D.isKinematic = true;
		grabOffset = new Vector3(tk2dCamera.Instance.camera.ScreenToWorldPoint(Input.mousePosition).x - transform.position.x, tk2dCamera.Instance.camera.ScreenToWorldPoint(Input.mousePosition).y - transform.position.y, 0);
	}

	void unhold(){
		isHoldNow = false;
		// With isKinematicAlways set, the body stays kinematic after release and is only stopped.
		if(!isKinematicAlways){
			rigidbody2D.isKinematic = false;
		}
		rigidbody2D.velocity = Vector2.zero;
	}

	void Update(){	
		if(isHoldNow){
			
			// Velocity is cleared every held frame, so the platform stops once the target is
			// reached or the axis is blocked.
			rigidbody2D.velocity = Vector2.zero;

			Vector2 velocity = Vector3.zero;			

			float targetX = isMovableX ? tk2dCamera.Instance.camera.ScreenToWorldPoint(Input.mousePosition).x : transform.position.x;
			float targetY = isMovableY ? tk2dCamera.Instance.camera.ScreenToWorldPoint(Input.mousePosition).y : transform.position.y;

			Vector3 targetPosition = new Vector3(targetX, targetY, transform.position.z);
			
			// A locked axis uses the platform's own coordinate as target, so its offset must be
			// zero for the target to equal the current position.
			if(!isMovableX){
				grabOffset.x = 0;
			}
			if(!isMovableY){	
				grabOffset.y = 0;
			}
			targetPosition -= grabOffset;			
			// A 0.1-unit dead zone keeps the platform from jittering around the pointer.
			if(Vector3.Distance(targetPosition, transform.position) > 0.1f){
				float distY = Mathf.Abs(transform.position.y - targetPosition.y);
				float distX = Mathf.Abs(transform.position.x - targetPosition.x);			
				// The two components split a total of 1 by the ratio of the distances. For
				// example, distX 3 and distY 1 give x = 1 - 1/3 = 0.67 and y = 0.33, which become
				// 3.3 and 1.7 after the scale by 5.
				velocity.x = distX > distY ? (1 - (distY / distX)) : distX / distY;						
				velocity.y = 1 - velocity.x;						
				velocity.x = transform.position.x > targetPosition.x ? -velocity.x : velocity.x;
				velocity.y = transform.position.y > targetPosition.y ? -velocity.y : velocity.y;			
			
				velocity *= 5;
				// Drops the component moving toward the recorded trigger side. Movement away from
				// it is still allowed.
				if(velocity.x > 0 == currentTrigger.x > 0 && currentTrigger.x != 0){
					velocity.x = 0;
				}
				if(velocity.y > 0 == currentTrigger.y > 0 && currentTrigger.y != 0){
					velocity.y = 0;
				}

				rigidbody2D.velocity = velocity;
			}
			if(Input.GetMouseButtonUp(0)){				
				unhold();
			}

		}

	}

	void onTriggerEnter(Collider2D collider_in){
    	if(collider_in.transform.parent.parent.name != "handle_trigger"){
    		return;
    	}
    	// Equal coordinates yield 0, which Update treats as no block on that axis.
    	if(collider_in.transform.position.x > transform.position.x){
    		currentTrigger.x = 1;
    	}else if(collider_in.transform.position.x == transform.position.x){
    		currentTrigger.x = 0;
    	}else{
    		currentTrigger.x = -1;
    	}

    	if(collider_in.transform.position.y > transform.position.y){
    		currentTrigger.y = 1;
    	}else if(collider_in.transform.position.y == transform.position.y){
    		currentTrigger.y = 0;
    	}else{
    		currentTrigger.y = -1;
    	}
	}

	void onTriggerExit(Collider2D collider_in){
    	if(collider_in.transform.parent.parent.name != "handle_trigger"){
    		return;
    	}
    	// Any exiting "handle_trigger" collider clears both axes.
    	currentTrigger = Vector2.zero;
	}

}
