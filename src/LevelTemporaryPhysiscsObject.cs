/*
 * Makes a physics object turn dynamic after bob touches its trigger. Entering schedules fall after
 * stayTime seconds, and leaving first cancels that timer and then falls at once. Each handler
 * unsubscribes itself on its first matching call.
 */
using UnityEngine;

public class LevelTemporaryPhysiscsObject : LevelPhysicsObject
{
	private ColliderExtension bobTrigger;
	/// <summary>
	/// Delay in seconds between bob's arrival and the fall.
	/// </summary>
	public float stayTime = 5;
	
	public override void configurate ()
	{
		base.configurate ();
		
		bobTrigger = transform.FindChild("colliders").FindChild("trigger").GetComponent<ColliderExtension>();
		
		bobTrigger.onColliderEnter_evnt += onColliderEnter;
		bobTrigger.onColliderExit_evnt += onColliderExit;
	}
	
	private void onColliderEnter(Collider2D collider_in)
	{
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			bobTrigger.onColliderEnter_evnt -= onColliderEnter;
			Invoke("fall", stayTime);
		}
	}
	
	private void onColliderExit(Collider2D collider_in)
	{
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			bobTrigger.onColliderExit_evnt -= onColliderExit;
			// The pending call is cancelled before the direct fall, so it cannot run again later.
			CancelInvoke("fall");
			fall();
		}
	}
	
	private void fall()
	{
		toDinamic(this);
	}
}
