/*
 * A moving platform variant that turns off object detection, triggers and notification
 * subscriptions. It starts moving as soon as it is configured, waits pointPause seconds at each
 * point before moving on, and flips its Spine skeleton whenever the next point lies behind its
 * facing direction.
 */
using UnityEngine;
using UnityEngineExtensions;
using Spine;

public class LevelLadybug : LevelMovablePlatform {

	[HideInInspector]
	public SkeletonAnimation graphix;	
	
	public bool isReversed = false;	

	public int pointPause = 1;	
		
	public override void configurate(){
		// Set before base.configurate so the base class reads it during configuration.
		isDetectObjects = false;
		base.configurate();		

		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();						

		if(isReversed){
			graphix.skeleton.flipX = true;
			if(currentPoint != 0){
				ray = "front";
			}
		}
		graphix.skeleton.flipX = isReversed;
		toMove(null);		
	}

	public override void addEventsToNotificationCenter(){}

	protected override void onTriggerEnter2D(Collider2D collider){}

	protected override void onTriggerExit2D(Collider2D collider){}	

	//смена графики при сворачивании :3
	protected override void checkForEveryPoint(){		
		// The unflipped skeleton faces toward smaller x. For example, an unflipped ladybug at x 2
		// heading to a point at x 5 flips.
		if(
			((Vector3)nextPoint["point"]).x > transform.position.x && !isReversed || 
			((Vector3)nextPoint["point"]).x < transform.position.x && isReversed
			){						

			toReverse();
		}		
	}

	protected override void checkAfterTheEndOfMove(){				
		// Invoke takes seconds, so pointPause 1 gives a one-second stop at each point.
		Invoke("startMove", pointPause);
	}
	void startMove(){
		toMove(null);
	}

	void toReverse(){
		isReversed = !isReversed;
		graphix.skeleton.flipX = isReversed;
	}

}
