/*
 * Relays contacts from the first collider child. Every contact raises onColliderEnter_evnt. A
 * contact from bob's sensor also posts the bob-enter notification when it is enabled and raises
 * onBobEnter_evnt. Notifications detach and reattach the relay.
 */
using UnityEngine;

public class LevelTrigger : LevelObject
{
	/// <summary>
	/// Indexes into levelItem.ownEvents for incoming events.
	/// </summary>
	public const int EVENT_TO_ACTIVE = 0;
	public const int EVENT_TO_NOT_ACTIVE = 1;
	
	/// <summary>
	/// Indexes into levelItem.sendEvents for outgoing notifications.
	/// </summary>
	public const int EVENT_ON_BOB_ENTER = 0;
	public const int EVENT_ON_BOB_EXIT = 1;
	
	public event System.Action<Collider2D> onColliderEnter_evnt;
	
	public event System.Action<Collider2D> onBobEnter_evnt;
	
	private ColliderExtension colliderExtension;
	
	public override void configurate ()
	{
		base.configurate();

		colliderExtension = transform.FindChild("colliders").GetChild(0).GetComponent<ColliderExtension>();
		
		colliderExtension.onColliderEnter_evnt += onColliderEnter;
	}
	
	public override void addEventsToNotificationCenter ()
	{
		base.addEventsToNotificationCenter();
		
		if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_ACTIVE], active);
		}
		if (levelItem.ownEventsEnable[EVENT_TO_NOT_ACTIVE])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_NOT_ACTIVE], nonActive);
		}
	}
	
	protected override void removeEventsFromNotificationCenter ()
	{
		base.removeEventsFromNotificationCenter();
		
		if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVE], active);
		}
		if (levelItem.ownEventsEnable[EVENT_TO_NOT_ACTIVE])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_NOT_ACTIVE], nonActive);
		}
	}
	
	/// <summary>
	/// The null checks skip raising events that have no subscribers.
	/// </summary>
	protected virtual void onColliderEnter(Collider2D collider_in)
	{
		if (onColliderEnter_evnt != null)
		{
			onColliderEnter_evnt(collider_in);
		}
		
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			if (levelItem.sendEventsEnable[EVENT_ON_BOB_ENTER])
			{
				NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_ON_BOB_ENTER], this);
			}
			
			if (onBobEnter_evnt != null)
			{
				onBobEnter_evnt(collider_in);
			}
		}
	}
	
	
	private void nonActive(object sender)
	{
		// Detaching stops both events and the notification until an active event arrives.
		colliderExtension.onColliderEnter_evnt -= onColliderEnter;
	}
	
	private void active(object sender)
	{
		// Removing before adding keeps at most one subscription, so repeated active events never
		// make one contact fire twice; removing a handler that is not subscribed has no effect.
		colliderExtension.onColliderEnter_evnt -= onColliderEnter;
		colliderExtension.onColliderEnter_evnt += onColliderEnter;
	}
}
