/*
 * Handles a collectable puzzle piece. A press collects it once, and it can be switched on or off
 * through level notifications. Once collected, it plays a take animation, flies toward the
 * "level_stars" UI object, plays a fade there and destroys itself. Each stage posts its own send
 * event if that event is enabled on levelItem.
 */
using System.Collections;
using UnityEngine;


public class LevelCollectablePuzzle : LevelObject
{
	public const int EVENT_PUZZLE_IS_TOUCHED = 0;
	public const int EVENT_PUZZLE_IS_COMES_TO_UI = 1;
	public const int EVENT_PUZZLE_TAKEN = 2;
	/// <summary>
	/// These index ownEvents, a separate array from sendEvents, so reusing 0 and 1 does not clash
	/// with the send indices above.
	/// </summary>
	public const int EVENT_TO_ACTIVE = 0;
	public const int EVENT_TO_UNACTIVE = 1;

	public bool isActive = true;
	public int angle;

	private SkeletonAnimation anims;
    
	public override void configurate()
	{
		base.configurate();

		anims = transform.FindChild("anims").GetComponent<SkeletonAnimation>();

		// The collider follows isActive, so a piece set up inactive cannot be pressed until
		// toActive runs.
		GetComponent<BoxCollider>().enabled = isActive;
		GetComponent<tk2dUIItem>().OnDown += pressed;
	}

	public override void addEventsToNotificationCenter()
	{
		base.addEventsToNotificationCenter();
		if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE])
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_ACTIVE], toActive);
		if (levelItem.ownEventsEnable[EVENT_TO_UNACTIVE])
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_UNACTIVE], toUnactive);
	}

	protected override void removeEventsFromNotificationCenter()
	{
		base.removeEventsFromNotificationCenter();
		if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE])
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVE], toActive);
		if (levelItem.ownEventsEnable[EVENT_TO_UNACTIVE])
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_UNACTIVE], toUnactive);
	}
    
    void pressed()
    {
		if (!isActive)
			return;
		// isActive is cleared first, so further presses return early and the piece is collected
		// only once.
		isActive = false;
		collectedAnimation();

        PlaySound("puzzle_find");

		if (levelItem.sendEventsEnable[EVENT_PUZZLE_IS_TOUCHED])
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_PUZZLE_IS_TOUCHED], this);
    }

	void toActive(Object sender_in)
	{
		isActive = true;
		GetComponent<BoxCollider>().enabled = isActive;
	}

	void toUnactive(Object sender_in)
	{
		isActive = false;
		GetComponent<BoxCollider>().enabled = isActive;
	}

	void collectedAnimation()
	{
		// The piece turns by angle degrees and moves 5 units toward the camera, then the static
		// graphics are swapped for the animated ones.
		transform.Rotate(new Vector3(0, 0, angle));
		transform.position += new Vector3(0, 0, -5);
		transform.FindChild("graphics").gameObject.SetActive(false);
		anims.gameObject.SetActive(true);
		anims.state.Complete += puzzleTakeAnimIsEnded;
	}

	void puzzleTakeAnimIsEnded(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		anims.state.Complete -= puzzleTakeAnimIsEnded;
        anims.loop = true;
		anims.AnimationName = "flight";
		// Started by name, so it could also be stopped by name with StopCoroutine.
		StartCoroutine("moveToUI");
	}

	IEnumerator moveToUI()
	{
		if (levelItem.sendEventsEnable[EVENT_PUZZLE_TAKEN])
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_PUZZLE_TAKEN], this);
		GameObject uiLevelStars = GameObject.Find("level_stars");
        // Keeps x and y and moves 5 units in front of the UI object on z; the target point sits
        // 1.5 right of and 0.4 below that object.
        transform.position = new Vector3(transform.position.x, transform.position.y, uiLevelStars.transform.position.z - 5);
		Vector3 targetPoint = new Vector3(uiLevelStars.transform.position.x + 1.5f, uiLevelStars.transform.position.y - .4f, transform.position.z);
		while (true)
		{
			// Moves at most 15 units per second. MoveTowards lands exactly on the target, so the
			// equality test below does end the loop.
			transform.position = Vector3.MoveTowards(transform.position, targetPoint, 15 * Time.deltaTime); ;
			transform.Rotate(new Vector3(0, 0, 360));
			// Yielding a plain value waits one frame.
			yield return Time.deltaTime;
			if (transform.position == targetPoint)
				break;
		}

		if (levelItem.sendEventsEnable[EVENT_PUZZLE_IS_COMES_TO_UI])
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_PUZZLE_IS_COMES_TO_UI], this);
		anims.loop = false;
		anims.AnimationName = "fade_in_place";
		anims.state.Complete += destroyPuzzle;
	}

	void destroyPuzzle(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		anims.state.Complete -= destroyPuzzle;
		Destroy(gameObject);
	}
}
