/*
 * Subscribes to its child collider's enter event and calls BobController.onBubbleCrash when a
 * collider named "sensor" under an object named "bob" enters.
 */
using UnityEngine;

public class LevelAntiBubblesArea : LevelObject 
{
	private ColliderExtension colliderExtension;
	
	public override void configurate()
	{
		base.configurate();
		
		colliderExtension = transform.FindChild("colliders").GetChild(0).GetComponent<ColliderExtension>();
		colliderExtension.onColliderEnter_evnt += onColliderEnter;
	}
	
	private void onColliderEnter(Collider2D collider_in)
	{
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			collider_in.transform.parent.GetComponent<BobController>().onBubbleCrash();
		}
	}
	
}
