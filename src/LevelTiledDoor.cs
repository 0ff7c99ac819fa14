/*
 * Opens and closes a door by resizing a tk2d tiled sprite between two serialized sizes, optionally
 * resizing a box collider in step. configurate finds the "door" child's graphics and first
 * collider and puts both into the state isOpened gives. The open and close handlers compute
 * per-second rates and start one of two coroutines. Each coroutine changes the sizes every frame,
 * then snaps them to exact values and applies the optional lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelTiledDoor : LevelObject
{
	public const int EVENT_OPEN_DOOR = 0;

	public const int EVENT_CLOSE_DOOR = 1;

	public bool isEditorMode;

	[HideInInspector]
	[SerializeField]
	public bool isFlipped;

	[HideInInspector]
	[SerializeField]
	public bool isOpened = true;

	[SerializeField]
	public bool toLockOnClose;

	[SerializeField]
	public bool toLockOnOpen;

	[SerializeField]
	public float completeTime = 0.2f;

	[HideInInspector]
	[SerializeField]
	public float dimensionsOpenX;

	[SerializeField]
	[HideInInspector]
	public float dimensionsCloseX;

	[SerializeField]
	[HideInInspector]
	public float dimensionsOpenY = 50f;

	[HideInInspector]
	[SerializeField]
	public float dimensionsCloseY;

	private GameObject door;

	private Vector2 speed;

	private Vector2 dimensionsOpen;

	private Vector2 dimensionsClose;

	private tk2dTiledSprite tiledSprite;

	/// <summary>
	/// Set when a move finishes, from toLockOnOpen or toLockOnClose. While it is true, openDoor and
	/// closeDoor return at once, and nothing in this class clears it.
	/// </summary>
	private bool isLocked;

	public bool isAnimateCollider = true;

	/// <summary>
	/// The collider's authored width, taken as its fully closed width.
	/// </summary>
	private float colliderCloseWidth;

	/// <summary>
	/// The collider's authored local position, used as its centre when fully closed.
	/// </summary>
	private Vector2 closePosition;

	private BoxCollider2D doorCollider;

	private Vector2 colliderSpeed;

	private tk2dSprite debugSprite;

	public override void configurate()
	{
		base.configurate();
		this.dimensionsOpen = new Vector2(this.dimensionsOpenX, this.dimensionsOpenY);
		this.dimensionsClose = new Vector2(this.dimensionsCloseX, this.dimensionsCloseY);
		this.door = base.transform.FindChild("door").gameObject;
		this.tiledSprite = base.transform.FindChild("door").FindChild("graphics").GetComponent<tk2dTiledSprite>();
		this.tiledSprite.dimensions = ((!this.isOpened) ? this.dimensionsClose : this.dimensionsOpen);
		this.doorCollider = base.transform.FindChild("door").FindChild("colliders").GetChild(0).GetComponent<BoxCollider2D>();
		if (this.isOpened)
		{
			this.doorCollider.gameObject.SetActive(false);
			this.tiledSprite.dimensions = this.dimensionsOpen;
		}
		else
		{
			this.doorCollider.gameObject.SetActive(true);
			this.tiledSprite.dimensions = this.dimensionsClose;
		}
		// With isAnimateCollider the collider stays active, and an open door is shown by zero
		// width instead of a disabled collider.
		if (this.isAnimateCollider)
		{
			this.colliderCloseWidth = this.doorCollider.size.x;
			this.debugSprite = this.doorCollider.GetComponent<tk2dSprite>();
			this.closePosition = this.doorCollider.transform.localPosition;
			this.doorCollider.gameObject.SetActive(true);
			if (this.isOpened)
			{
				this.doorCollider.size = new Vector2(0f, this.doorCollider.size.y);
			}
			else
			{
				this.doorCollider.size = new Vector2(this.colliderCloseWidth, this.doorCollider.size.y);
			}
			// Shifting the centre by half the missing width keeps the left edge fixed at
			// closePosition.x - colliderCloseWidth / 2. For example, with closed width 4 and
			// current width 1, the centre sits 1.5 left of closePosition.x, so the box spans from
			// -2 to -1 relative to it.
			this.doorCollider.transform.localPosition = new Vector3(this.closePosition.x - (this.colliderCloseWidth - this.doorCollider.size.x) / 2f, this.doorCollider.transform.localPosition.y, this.doorCollider.transform.localPosition.z);
			if (this.debugSprite != null)
			{
				// The optional sprite on the collider is scaled to the collider's size, which
				// shows its extent.
				this.debugSprite.scale = new Vector3(this.doorCollider.size.x, this.doorCollider.size.y, 1f);
			}
		}
	}

	public override void addEventsToNotificationCenter()
	{
		base.addEventsToNotificationCenter();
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
		if (this.isOpened || this.isLocked)
		{
			return;
		}
		// Stopping every coroutine cancels a close still running, so a reversal starts from the
		// current partial size; isOpened flips now, not when the move ends.
		base.StopAllCoroutines();
		this.isOpened = true;
		// Opening subtracts (close - open) / completeTime per second. For example, closed (4, 2),
		// open (0, 2) and completeTime 0.2 give speed (20, 0), so the width falls to 0 in about
		// 0.2 s.
		this.speed = new Vector2((this.dimensionsClose.x - this.dimensionsOpen.x) / this.completeTime, (this.dimensionsClose.y - this.dimensionsOpen.y) / this.completeTime);
		if (this.isAnimateCollider)
		{
			// Using the current width lets the collider reach zero in completeTime even when
			// opening interrupts a half-finished close.
			this.colliderSpeed = new Vector2(this.doorCollider.size.x / this.completeTime, 0f);
		}
		else
		{
			this.doorCollider.gameObject.SetActive(false);
		}
		base.PlaySound("Door_Right");
		base.StartCoroutine("moveDoorToOpen");
	}

	protected void closeDoor(UnityEngine.Object sender_in)
	{
		if (!this.isOpened || this.isLocked)
		{
			return;
		}
		base.StopAllCoroutines();
		this.isOpened = false;
		// The gap from the open to the closed height, so subtracting it each frame moves y toward the
		// closed size.
		float heightGap = this.dimensionsOpen.y - this.dimensionsClose.y;
		this.speed = new Vector2((this.dimensionsOpen.x - this.dimensionsClose.x) / this.completeTime, heightGap / this.completeTime);
		UnityEngine.Debug.Log("this.dimensionsOpen.y = " + this.dimensionsOpen.y);
		UnityEngine.Debug.Log("this.dimensionsClose.y = " + this.dimensionsClose.y);
		if (this.isAnimateCollider)
		{
			this.colliderSpeed = new Vector2(this.colliderCloseWidth / this.completeTime, 0f);
		}
		else
		{
			this.doorCollider.gameObject.SetActive(true);
		}
		base.PlaySound("Door_Left");
		base.StartCoroutine("moveDoorToClose");
	}

	private IEnumerator moveDoorToOpen()
	{
		for (;;)
		{
			// Both axes must reach or pass the open size; any overshoot in the last frame is
			// undone by the snap below.
			if (this.tiledSprite.dimensions.x <= this.dimensionsOpen.x && this.tiledSprite.dimensions.y <= this.dimensionsOpen.y)
			{
				break;
			}
			this.tiledSprite.dimensions -= this.speed * Time.deltaTime;
			if (this.isAnimateCollider)
			{
				this.doorCollider.size -= this.colliderSpeed * Time.deltaTime;
				this.doorCollider.transform.localPosition = new Vector3(this.closePosition.x - (this.colliderCloseWidth - this.doorCollider.size.x) / 2f, this.doorCollider.transform.localPosition.y, this.doorCollider.transform.localPosition.z);
				if (this.debugSprite != null)
				{
					this.debugSprite.scale = new Vector3(this.doorCollider.size.x, this.doorCollider.size.y, 1f);
				}
			}
			yield return Time.deltaTime;
		}
		this.tiledSprite.dimensions = this.dimensionsOpen;
		if (this.isAnimateCollider)
		{
			this.doorCollider.size = new Vector2(0f, this.doorCollider.size.y);
			this.doorCollider.transform.localPosition = new Vector3(this.closePosition.x - (this.colliderCloseWidth - this.doorCollider.size.x) / 2f, this.doorCollider.transform.localPosition.y, this.doorCollider.transform.localPosition.z);
			if (this.debugSprite != null)
			{
				this.debugSprite.scale = new Vector3(this.doorCollider.size.x, this.doorCollider.size.y, 1f);
			}
		}
		// The lock is applied only here, so a move cut short by StopAllCoroutines or
		// stopDoorMoving never locks.
		this.isLocked = this.toLockOnOpen;
		this.isOpened = true;
		yield break;
	}

	private IEnumerator moveDoorToClose()
	{
		for (;;)
		{
			UnityEngine.Debug.Log("this.dimensionsClose.y = " + this.dimensionsClose.y);
			UnityEngine.Debug.Log("this.tiledSprite.dimensions.y = " + this.tiledSprite.dimensions.y);
			// Mirror of the open test: both axes must reach or exceed the closed size.
			if (this.tiledSprite.dimensions.x >= this.dimensionsClose.x && this.tiledSprite.dimensions.y >= this.dimensionsClose.y)
			{
				break;
			}
			if (this.isAnimateCollider)
			{
				this.doorCollider.size += this.colliderSpeed * Time.deltaTime;
				this.doorCollider.transform.localPosition = new Vector3(this.closePosition.x - (this.colliderCloseWidth - this.doorCollider.size.x) / 2f, this.doorCollider.transform.localPosition.y, this.doorCollider.transform.localPosition.z);
				if (this.debugSprite != null)
				{
					this.debugSprite.scale = new Vector3(this.doorCollider.size.x, this.doorCollider.size.y, 1f);
				}
			}
			this.tiledSprite.dimensions -= this.speed * Time.deltaTime;
			yield return Time.deltaTime;
		}
		this.tiledSprite.dimensions = this.dimensionsClose;
		if (this.isAnimateCollider)
		{
			this.doorCollider.size = new Vector2(this.colliderCloseWidth, this.doorCollider.size.y);
			this.doorCollider.transform.localPosition = new Vector3(this.closePosition.x - (this.colliderCloseWidth - this.doorCollider.size.x) / 2f, this.doorCollider.transform.localPosition.y, this.doorCollider.transform.localPosition.z);
			if (this.debugSprite != null)
			{
				this.debugSprite.scale = new Vector3(this.doorCollider.size.x, this.doorCollider.size.y, 1f);
			}
		}
		this.isOpened = false;
		this.isLocked = this.toLockOnClose;
		yield break;
	}

	/// <summary>
	/// Both coroutines were started by name, so they can be stopped by name; isOpened keeps the
	/// value the interrupted call set.
	/// </summary>
	protected void stopDoorMoving()
	{
		base.StopCoroutine("moveDoorToClose");
		base.StopCoroutine("moveDoorToOpen");
	}
}
