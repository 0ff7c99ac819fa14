/*
 * Fires a projectile on a notification. The gun's first own event name is subscribed to fire, and
 * each fire instantiates the fireball prefab and hands this gun to the copy's LevelGunFireBall.
 */
using UnityEngine;

/// <summary>
/// Gun that fires a LevelGunFireBall toward its fireballPoint when its event is posted.
/// </summary>
public class LevelRotatedGun : LevelObject
{
	public const int EVENT_TO_FIRE = 0;

	public GameObject fireballPoint;
	public GameObject fireball;

	public override void addEventsToNotificationCenter ()
	{
		base.addEventsToNotificationCenter ();
		// Unlike removal, this indexes ownEvents without checks, so levelItem must be set and must
		// have a slot 0.
		NotificationCenter.getI.addCallback (levelItem.ownEvents [EVENT_TO_FIRE], fire);
	}

	protected override void removeEventsFromNotificationCenter ()
	{
		base.removeEventsFromNotificationCenter ();
		if (levelItem != null && levelItem.isEventsObject) {
			NotificationCenter.getI.removeCallback (levelItem.ownEvents [EVENT_TO_FIRE], fire);
		}
	}

	public void fire (Object sender_in = null)
	{
		(Instantiate (fireball) as GameObject).GetComponent<LevelGunFireBall> ().go (this);
	}
}
