/*
 * Tiled door driven by one toggle notification, with an optional hold button. Its overrides skip
 * the base registration, so only ownEvents[0] is subscribed. When isNeedDoorOnOffBtn is set,
 * configurate finds "DoorOnOffBtn"; the door then closes while that button is pressed and halts
 * where it is when the button is released.
 */
using System;
using UnityEngine;

public class LevelTiledDoorSwitch : LevelTiledDoor
{
	public const int EVENT_SWITCH_DOOR = 0;

	public bool isNeedDoorOnOffBtn;

	private LevelPhysicsButton buttonStopContinue;

	public override void configurate()
	{
		base.configurate();
		if (this.isNeedDoorOnOffBtn)
		{
			this.buttonStopContinue = GameObject.Find("DoorOnOffBtn").GetComponent<LevelPhysicsButton>();
			this.buttonStopContinue.onPressed_evnt += new Action<LevelPhysicsButton>(this.customContinueClosing);
			this.buttonStopContinue.onUnpressed_evnt += new Action<LevelPhysicsButton>(this.customStopClosing);
		}
	}

	public override void addEventsToNotificationCenter()
	{
		NotificationCenter.getI.addCallback(this.levelItem.ownEvents[EVENT_SWITCH_DOOR], new NotificationCenter.callback(this.switchDoor));
	}

	protected override void removeEventsFromNotificationCenter()
	{
		NotificationCenter.getI.removeCallback(this.levelItem.ownEvents[EVENT_SWITCH_DOOR], new NotificationCenter.callback(this.switchDoor));
	}

	public void switchDoor(UnityEngine.Object sender_in)
	{
		UnityEngine.Debug.Log("switchDoor");
		if (this.isOpened)
		{
			base.closeDoor(this);
		}
		else
		{
			base.openDoor(this);
		}
	}

	private void customStopClosing(LevelPhysicsButton button_in)
	{
		UnityEngine.Debug.Log("customStopClosing");
		base.stopDoorMoving();
		// Marking the halted door as opened lets the next closeDoor pass its guard and resume
		// closing from the current size.
		this.isOpened = true;
	}

	private void customContinueClosing(LevelPhysicsButton button_in)
	{
		UnityEngine.Debug.Log("customContinueClosing");
		base.closeDoor(this);
	}
}
