/*
 * Drives three switchable tiled doors from four notification buttons, and each button forces one
 * fixed open or closed pattern on the doors. configurate finds the doors by name and must run
 * before any button event arrives. The add and remove methods subscribe and unsubscribe the same
 * four handlers. phase_state remembers the last pattern, so pressing the same button again does
 * nothing.
 */
using System;
using UnityEngine;

public class Level4Doors : LevelObject
{
	public const int EVENT_ACTION = 0;

	public const int EVENT_ACTION_IS_COMPLETE = 0;

	private LevelTiledDoorSwitch door1;

	private LevelTiledDoorSwitch door2;

	private LevelTiledDoorSwitch door3;

	/// <summary>
	/// Starts at phase0, the enum default, which no button sets, so the first press of any button
	/// always applies its pattern.
	/// </summary>
	private Level4Doors.Phase phase_state;

	public override void configurate()
	{
		base.configurate();
		this.door1 = GameObject.Find("Door1").GetComponent<LevelTiledDoorSwitch>();
		this.door2 = GameObject.Find("Door2").GetComponent<LevelTiledDoorSwitch>();
		this.door3 = GameObject.Find("Door3").GetComponent<LevelTiledDoorSwitch>();
	}

	public override void addEventsToNotificationCenter()
	{
		base.addEventsToNotificationCenter();
		NotificationCenter.getI.addCallback("Button1", new NotificationCenter.callback(this.actionButton1));
		NotificationCenter.getI.addCallback("Button2", new NotificationCenter.callback(this.actionButton2));
		NotificationCenter.getI.addCallback("Button3", new NotificationCenter.callback(this.actionButton3));
		NotificationCenter.getI.addCallback("Button4", new NotificationCenter.callback(this.actionButton4));
	}

	protected override void removeEventsFromNotificationCenter()
	{
		base.removeEventsFromNotificationCenter();
		NotificationCenter.getI.removeCallback("Button1", new NotificationCenter.callback(this.actionButton1));
		NotificationCenter.getI.removeCallback("Button2", new NotificationCenter.callback(this.actionButton2));
		NotificationCenter.getI.removeCallback("Button3", new NotificationCenter.callback(this.actionButton3));
		NotificationCenter.getI.removeCallback("Button4", new NotificationCenter.callback(this.actionButton4));
	}

	/// <summary>
	/// Button1 gives door1 open, door2 closed and door3 open. A door is switched only when isOpened
	/// differs from the wanted state, which turns the toggle into a set. openDoor and closeDoor
	/// flip isOpened when a move starts, so a door still animating already counts as being in its
	/// new state.
	/// </summary>
	private void actionButton1(UnityEngine.Object sender_in)
	{
		if (this.phase_state == Level4Doors.Phase.phase1)
		{
			return;
		}
		this.phase_state = Level4Doors.Phase.phase1;
		if (!this.door1.isOpened)
		{
			this.door1.switchDoor(this);
		}
		if (this.door2.isOpened)
		{
			this.door2.switchDoor(this);
		}
		if (!this.door3.isOpened)
		{
			this.door3.switchDoor(this);
		}
	}

	/// <summary>
	/// Button2 gives closed, open, closed.
	/// </summary>
	private void actionButton2(UnityEngine.Object sender_in)
	{
		if (this.phase_state == Level4Doors.Phase.phase2)
		{
			return;
		}
		this.phase_state = Level4Doors.Phase.phase2;
		if (this.door1.isOpened)
		{
			this.door1.switchDoor(this);
		}
		if (!this.door2.isOpened)
		{
			this.door2.switchDoor(this);
		}
		if (this.door3.isOpened)
		{
			this.door3.switchDoor(this);
		}
	}

	/// <summary>
	/// Button3 gives closed, closed, open.
	/// </summary>
	private void actionButton3(UnityEngine.Object sender_in)
	{
		if (this.phase_state == Level4Doors.Phase.phase3)
		{
			return;
		}
		this.phase_state = Level4Doors.Phase.phase3;
		if (this.door1.isOpened)
		{
			this.door1.switchDoor(this);
		}
		if (this.door2.isOpened)
		{
			this.door2.switchDoor(this);
		}
		if (!this.door3.isOpened)
		{
			this.door3.switchDoor(this);
		}
	}

	/// <summary>
	/// Button4 gives open, closed, closed.
	/// </summary>
	private void actionButton4(UnityEngine.Object sender_in)
	{
		if (this.phase_state == Level4Doors.Phase.phase4)
		{
			return;
		}
		this.phase_state = Level4Doors.Phase.phase4;
		if (!this.door1.isOpened)
		{
			this.door1.switchDoor(this);
		}
		if (this.door2.isOpened)
		{
			this.door2.switchDoor(this);
		}
		if (this.door3.isOpened)
		{
			this.door3.switchDoor(this);
		}
	}

	private enum Phase
	{
		phase0,
		phase1,
		phase2,
		phase3,
		phase4
	}
}
