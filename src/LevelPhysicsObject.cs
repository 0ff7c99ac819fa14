/*
 * Switches the LevelItem's rigidbody object between kinematic and dynamic on notification events,
 * posting a notification when it turns dynamic.
 */
using UnityEngine;


public class LevelPhysicsObject : LevelObject 
{	
	/// <summary>
	/// Indices into levelItem.ownEvents; EVENT_ON_DINAMIC below indexes sendEvents.
	/// </summary>
	public const int EVENT_TO_DINAMIC = 0;
	public const int EVENT_TO_KINEMATIC = 1;
	
	public const int EVENT_ON_DINAMIC = 0;
	
	
	public override void configurate()
	{
		base.configurate();
	}

	public override void addEventsToNotificationCenter()
	{
		base.addEventsToNotificationCenter();
		
		if (levelItem.ownEventsEnable[EVENT_TO_DINAMIC])
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_DINAMIC], toDinamic);
		if (levelItem.ownEventsEnable[EVENT_TO_KINEMATIC])
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_KINEMATIC], toKinematic);
	}

	protected override void removeEventsFromNotificationCenter()
	{
        // base.configurate looks up levelItem and, for event objects, registers these callbacks,
        // which the lines below then remove.
        if (levelItem == null)
        {
            base.configurate();
        }
		base.removeEventsFromNotificationCenter();

		if (levelItem.ownEventsEnable[EVENT_TO_DINAMIC])
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_DINAMIC], toDinamic);
		if (levelItem.ownEventsEnable[EVENT_TO_KINEMATIC])
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_KINEMATIC], toKinematic);
	}
	
	/// <summary>
	/// Both handlers act on the Rigidbody2D of levelItem.rigidbodyObject, not on this object.
	/// </summary>
	protected void toKinematic(object sender_in)
	{
		levelItem.rigidbodyObject.rigidbody2D.isKinematic = true;
	}	

	protected void toDinamic(object sender_in)
	{
		levelItem.rigidbodyObject.rigidbody2D.isKinematic = false;
		if (levelItem.sendEventsEnable[EVENT_ON_DINAMIC])
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_ON_DINAMIC], this);
	}
}
