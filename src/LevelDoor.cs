/*
 * Slides a child "door" object between two serialized local positions when its open or close
 * notification arrives. configurate builds openPosition and closePosition and finds the child, so
 * it must run before any event fires. openDoor and closeDoor set the shared targetPosition and
 * speed, then start moveDoor, which steps the child toward the target each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelDoor : LevelObject
{
	public const int EVENT_OPEN_DOOR = 0;

	public const int EVENT_CLOSE_DOOR = 1;

	[SerializeField]
	[HideInInspector]
	public float openPositionX;

	[HideInInspector]
	[SerializeField]
	public float openPositionY;

	[SerializeField]
	[HideInInspector]
	public float closePositionX;

	[HideInInspector]
	[SerializeField]
	public float closePositionY;

	/// <summary>
	/// Starts true, so the first move that has any effect is a close; both handlers return early
	/// when the door is already in the requested state.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public bool isOpened = true;

	[SerializeField]
	[HideInInspector]
	public float completeTime = 1f;

	[SerializeField]
	[HideInInspector]
	public string openVector = "left";

	protected Vector2 openPosition;

	protected Vector2 closePosition;

	private Vector3 targetPosition;

	private GameObject door;

	private float speed;

	public override void configurate()
	{
		base.configurate();
		this.openPosition = new Vector2(this.openPositionX, this.openPositionY);
		this.closePosition = new Vector2(this.closePositionX, this.closePositionY);
		this.door = base.transform.FindChild("door").gameObject;
	}

	public override void addEventsToNotificationCenter()
	{
		base.addEventsToNotificationCenter();
		// Only events enabled on levelItem are registered: ownEvents[0] names the open event and
		// ownEvents[1] the close event. The removal method uses the same tests, so it removes
		// exactly what was added.
		if (this.levelItem.ownEventsEnable[EVENT_OPEN_DOOR])
		{
			NotificationCenter.getI.addCallback(this.levelItem.ownEvents[EVENT_OPEN_DOOR], new NotificationCenter.callback(this.openDoor));
		}
		if (this.levelItem.ownEventsEnable[EVENT_CLOSE_DOOR])
		{
			NotificationCenter.getI.addCallback(this.levelItem.ownEvents[EVENT_CLOSE_DOOR], new NotificationCenter.callback(this.closeDoor));
		}
	}

	protected override void removeEventsFromNotificationCenter()
	{
		base.removeEventsFromNotificationCenter();
		if (this.levelItem.ownEventsEnable[EVENT_OPEN_DOOR])
		{
			NotificationCenter.getI.removeCallback(this.levelItem.ownEvents[EVENT_OPEN_DOOR], new NotificationCenter.callback(this.openDoor));
		}
		if (this.levelItem.ownEventsEnable[EVENT_CLOSE_DOOR])
		{
			NotificationCenter.getI.removeCallback(this.levelItem.ownEvents[EVENT_CLOSE_DOOR], new NotificationCenter.callback(this.closeDoor));
		}
	}

	protected void openDoor(UnityEngine.Object sender_in)
	{
		if (this.isOpened)
		{
			return;
		}
		this.isOpened = true;
		// z comes from this object's own local position, not from the door child's.
		this.targetPosition = new Vector3(this.openPosition.x, this.openPosition.y, base.transform.localPosition.z);
		// Distance over completeTime makes every move last completeTime: 3 units with completeTime
		// 1 gives 3 units per second.
		this.speed = Vector3.Distance(this.door.transform.localPosition, this.targetPosition) / this.completeTime;
		base.StartCoroutine(this.moveDoor());
	}

	protected void closeDoor(UnityEngine.Object sender_in)
	{
		if (!this.isOpened)
		{
			return;
		}
		this.isOpened = false;
		this.targetPosition = new Vector3(this.closePosition.x, this.closePosition.y, base.transform.localPosition.z);
		this.speed = Vector3.Distance(this.door.transform.localPosition, this.targetPosition) / this.completeTime;
		base.StartCoroutine(this.moveDoor());
	}

	private IEnumerator moveDoor()
	{
		for (;;)
		{
			// Exact equality is reached because MoveTowards returns the target itself once the
			// remaining distance fits in one step.
			if (Vector3.Distance(this.door.transform.localPosition, this.targetPosition) == 0f)
			{
				break;
			}
			this.door.transform.localPosition = Vector3.MoveTowards(this.door.transform.localPosition, this.targetPosition, this.speed * Time.deltaTime);
			yield return Time.deltaTime;
		}
		yield break;
	}
}
