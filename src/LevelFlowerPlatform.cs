/*
 * Makes a tap on the child touch zone call the inherited toMove; the handler is dropped before the
 * base removes its events.
 */
using UnityEngine;

public class LevelFlowerPlatform : LevelMovablePlatform 
{
	private tk2dUIItem touchZone;

	public override void configurate()
	{
		base.configurate();

		touchZone = base.transform.FindChild("touch_zone").GetComponent<tk2dUIItem>();
		touchZone.OnDown += toMove;
	}

	protected override void removeEventsFromNotificationCenter()
	{
		touchZone.OnDown -= toMove;
		
		base.removeEventsFromNotificationCenter();
	}
}
