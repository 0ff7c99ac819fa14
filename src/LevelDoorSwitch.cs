/*
 * Variant of LevelDoor driven by one toggle notification. Its overrides skip the base
 * registration, so only ownEvents[0] is subscribed, and each event closes an open door or opens a
 * closed one.
 */
using System;
using UnityEngine;

public class LevelDoorSwitch : LevelDoor
{
	public const int EVENT_SWITCH_DOOR = 0;

	public override void addEventsToNotificationCenter()
	{
		NotificationCenter.getI.addCallback(this.levelItem.ownEvents[EVENT_SWITCH_DOOR], new NotificationCenter.callback(this.switchDoor));
	}

	protected override void removeEventsFromNotificationCenter()
	{
		NotificationCenter.getI.removeCallback(this.levelItem.ownEvents[EVENT_SWITCH_DOOR], new NotificationCenter.callback(this.switchDoor));
	}

	private void switchDoor(UnityEngine.Object sender_in)
	{
		if (this.isOpened)
		{
			base.closeDoor(this);
		}
		else
		{
			base.openDoor(this);
		}
	}
}
