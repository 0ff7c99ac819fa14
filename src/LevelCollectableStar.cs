/*
 * Handles a collectable star. It works like the puzzle piece but can start hidden and can be
 * revealed by its toActive notification. A press collects it once, plays a sound chosen by how
 * many stars the "level_stars" UI has counted, then plays a take animation and flies to a slot in
 * that UI. There it fades and destroys itself, posting the enabled send events at touch, at flight
 * start and at arrival.
 */
using System.Collections;
using UnityEngine;


public class LevelCollectableStar : LevelObject
{
	public const int EVENT_STAR_IS_TOUCHED = 0;
	public const int EVENT_STAR_IS_COMES_TO_UI = 1;
	public const int EVENT_STAR_TAKEN = 2;
	public const int EVENT_TO_ACTIVE = 0;
	public const int EVENT_TO_UNACTIVE = 1;

	public bool isActive = true;
	public bool isInvisible;
	public int angle;

	private SkeletonAnimation anims;
    
	public override void configurate()
	{
		base.configurate();

		anims = transform.FindChild("anims").GetComponent<SkeletonAnimation>();

		GetComponent<BoxCollider>().enabled = isActive;
		GetComponent<tk2dUIItem>().OnDown += pressed;
		// An invisible star has its whole object deactivated until toActive turns it back on.
		if (isInvisible)
			gameObject.SetActive(false);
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
		// Without levelItem there are no event tables to read, so unregistering stops after the
		// base call.
		if (levelItem == null)
			return;
		if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE])
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVE], toActive);
		if (levelItem.ownEventsEnable[EVENT_TO_UNACTIVE])
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_UNACTIVE], toUnactive);
	}

	void pressed()
	{
		if (!isActive)
			return;
		// Invisible stars cannot be collected even if they are active.
		if (isInvisible)
			return;
		isActive = false;
		collectedAnimation();

		if (levelItem.sendEventsEnable[EVENT_STAR_IS_TOUCHED])
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_STAR_IS_TOUCHED], this);

		GameObject uiLevelStars = GameObject.Find("level_stars");
		// The sound picks by count: 0 found plays the first sound, 1 the second and 2 the third,
		// and any higher count plays none.
		if (uiLevelStars.GetComponent<UI_LevelStars>().numOfFoundedStars == 0)
			PlaySound("Star1_Take");
		else if (uiLevelStars.GetComponent<UI_LevelStars>().numOfFoundedStars == 1)
			PlaySound("Star2_Take");
		else if (uiLevelStars.GetComponent<UI_LevelStars>().numOfFoundedStars == 2)
			PlaySound("Star3_Take");
	}

	void toActive(Object sender_in)
	{
		isActive = true;
		// Reactivating also reveals a star that began invisible and clears the flag, so pressed
		// will accept it.
		gameObject.SetActive(true);
		isInvisible = false;
		GetComponent<BoxCollider>().enabled = isActive;
	}

	void toUnactive(Object sender_in)
	{
		isActive = false;
		GetComponent<BoxCollider>().enabled = isActive;
	}

	void collectedAnimation()
	{
		// The star turns by angle degrees and moves 5 units toward the camera, then the static
		// graphics are swapped for the animated ones.
		transform.Rotate(new Vector3(0, 0, angle));
		transform.position += new Vector3(0, 0, -5);
		transform.FindChild("graphics").gameObject.SetActive(false);
		anims.gameObject.SetActive(true);
		anims.state.Complete += starTakeAnimIsEnded;
	}

	void starTakeAnimIsEnded(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		anims.state.Complete -= starTakeAnimIsEnded;
        anims.loop = true;
		anims.AnimationName = "flight";
		StartCoroutine("moveToUI");
	}

	IEnumerator moveToUI()
	{
		if (levelItem.sendEventsEnable[EVENT_STAR_TAKEN])
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_STAR_TAKEN], this);
		GameObject uiLevelStars = GameObject.Find("level_stars");
        transform.position = new Vector3(transform.position.x, transform.position.y, uiLevelStars.transform.position.z - 5);
		// Each found star shifts the slot 0.3 to the right: with 2 found, x = stars.x + 0.25 + 0.6
		// = stars.x + 0.85, and y is 0.3 below.
		Vector3 targetPoint = new Vector3(uiLevelStars.transform.position.x + .25f + .3f * uiLevelStars.GetComponent<UI_LevelStars>().numOfFoundedStars
                                          , uiLevelStars.transform.position.y - 0.3f, transform.position.z);
		while (true)
		{
			// Moves at most 15 units per second and turns 20 degrees each frame; MoveTowards
			// reaches the target exactly, so the loop ends.
			transform.position = Vector3.MoveTowards(transform.position, targetPoint, 15 * Time.deltaTime); ;
			transform.Rotate(new Vector3(0, 0, 20));
			yield return Time.deltaTime;
			if (transform.position == targetPoint)
				break;
		}

		if (levelItem.sendEventsEnable[EVENT_STAR_IS_COMES_TO_UI])
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_STAR_IS_COMES_TO_UI], this);
		anims.loop = false;
		anims.AnimationName = "fade_in_place";
		anims.state.Complete += destroyStar;
	}

	void destroyStar(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		anims.state.Complete -= destroyStar;
		Destroy(gameObject);
	}
}
