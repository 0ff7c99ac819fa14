/*
 * Drives a clickable lever that flips between a left and a right pose. configurate finds the
 * graphics child, starts the animation toward the current side and hooks the tk2d press and
 * release handlers. A press on an active lever calls switchLever, which fires onSwitched_evnt,
 * flips isLeft, restarts the animation and may post a notification. A notification from the level
 * item can toggle isActive, which also switches the cursor between hand and arrow.
 */
using UnityEngine;
using System.Collections;
using System;

public class LevelLever : LevelObject
{

	/// <summary>
	/// Index into levelItem.sendEvents, while the activation index below indexes ownEvents, so both
	/// being 0 points into different arrays.
	/// </summary>
	public const int EVENT_IS_SWITCHED = 0;
	public const int EVENT_TO_SWITCH_ACTIVE = 0;

	[HideInInspector]
	public UI_TouchClickZone touchItemUtil = null;
	private Transform lever = null;
	private Vector3 targetPosition;
	private Vector3 targetRotation;
	
	[HideInInspector]
	[SerializeField]
	public bool isLeft = true;
	
	public bool isActive = true;
	
	public event Action<LevelLever> onSwitched_evnt;

	public override void configurate ()
	{
		base.configurate ();

		touchItemUtil = GetComponent<UI_TouchClickZone> ();
		lever = gameObject.transform.FindChild ("graphics");

		checkLever ();
		GetComponent<tk2dUIItem> ().OnDown += pressed;
		GetComponent<tk2dUIItem> ().OnUp += onMouseUp;
		touchItemUtil.cursorState = (isActive) ? "hand" : "arrow";
	}

	public override void addEventsToNotificationCenter ()
	{
		base.addEventsToNotificationCenter ();

		if (levelItem.ownEventsEnable [EVENT_TO_SWITCH_ACTIVE]) {
			Debug.Log (levelItem.ownEvents[EVENT_TO_SWITCH_ACTIVE]);
			NotificationCenter.getI.addCallback (levelItem.ownEvents [EVENT_TO_SWITCH_ACTIVE], switchActive);
		}
	}

	public void switchActive (System.Object sender_in)
	{
		isActive = !isActive;
		touchItemUtil.cursorState = (isActive) ? "hand" : "arrow";
	}

	void pressed ()
	{
		if (isActive) {
			switchLever ();
			PlaySound("LeverOne_Down");
		}
		// The cursor shows an arrow while held, even on an active lever; onMouseUp restores the
		// hand only if the lever is still active.
		touchItemUtil.cursorState = "arrow";
	}

	void onMouseUp ()
	{
		if (isActive) {
			touchItemUtil.cursorState = "hand";
		}
	}

	public void switchLever ()
	{
		// Subscribers run before isLeft flips, so they read the side the lever is leaving.
		if (onSwitched_evnt != null) {
			onSwitched_evnt (this);
		}
		isLeft = !isLeft;
		checkLever ();
		if (levelItem.sendEventsEnable [EVENT_IS_SWITCHED]) {
			NotificationCenter.getI.postNotification (levelItem.sendEvents [EVENT_IS_SWITCHED], this);
		}
	}

	void checkLever ()
	{
		if (isLeft) {
			targetPosition = new Vector3 (-0.1716083f, 0.4098156f);
			targetRotation = new Vector3 (0, 0, 200.2589f);
		} else {
			targetPosition = new Vector3 (0.23f, 0.4098156f);
			targetRotation = new Vector3 (0, 0, 146.4f);
		}

		StartCoroutine ("animateLever");
	}

	IEnumerator animateLever ()
	{
		// Steps until both local position and Euler angles match the target under Unity's
		// approximate Vector3 equality, then ends.
		while (true) {
			if (lever.localPosition != targetPosition) {
				lever.localPosition = Vector3.MoveTowards (lever.localPosition, targetPosition, Time.deltaTime * 2f);
			}
			
			if (lever.localEulerAngles != targetRotation) {
				lever.localEulerAngles = Vector3.RotateTowards (lever.localEulerAngles, targetRotation, Time.deltaTime * 170f * 2, Time.deltaTime * 170f * 2);
			}
			
			if (lever.localPosition == targetPosition && lever.localEulerAngles == targetRotation) {
				break;
			}
			yield return Time.deltaTime;
		}
	}

}
