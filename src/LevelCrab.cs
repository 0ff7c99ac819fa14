/*
 * Handles a crab enemy that swallows Bob when his sensor touches its collider, unless the player
 * has tapped it to bury it first. A catch strips Bob's physics body, slides him to the crab's x
 * position and then plays the grab. On the first catch it reports an achievement and fails the
 * level after delayForLevelFail. A tap buries the crab and turns off its collider for
 * delayAfterTouch seconds, then showCrab and idle bring it back. isLocked, together with unhooking
 * and rehooking the touch and collider handlers, keeps taps from stacking while buried or during a
 * catch.
 */
using UnityEngine;
using System.Collections;

public class LevelCrab : LevelObject, ILevelEnemy
{
	public const int EVENT_IS_PRESSED = 0;
	[HideInInspector]
	public SkeletonAnimation frontGraphix;
	[HideInInspector]
	public tk2dSprite frontGround;
	[HideInInspector]
	public UI_TouchClickZone touchItemUtil;
	public float delayAfterTouch = 5;
	public float delayForLevelFail = 4;

	private ColliderExtension colliderExtension;
	private SkeletonAnimation graphix;
	private tk2dUIItem touchZone;
	private BobController bob;
	private bool isLocked;
	/// <summary>
	/// Number of catches; only the first one fails the level.
	/// </summary>
	private int count;

	public override void configurate()
	{
		base.configurate();
		touchItemUtil = transform.FindChild("touch_zone").GetComponent<UI_TouchClickZone>();
		frontGraphix = transform.FindChild("graphics_front").GetComponent<SkeletonAnimation>();
		frontGround = transform.FindChild("front_ground").GetComponent<tk2dSprite>();
		colliderExtension = transform.FindChild("colliders").GetChild(0).GetComponent<ColliderExtension>();
		colliderExtension.onColliderEnter_evnt += onColliderEnter;
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
        touchZone = transform.FindChild("touch_zone").GetComponent<tk2dUIItem>();
		touchZone.OnDown += hideCrab;
		isLocked = false;
	}

	void onColliderEnter(Collider2D collider_in)
	{
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{			
			// Locking also makes later taps do nothing in hideCrab, so Bob cannot escape
			// mid-catch.
			isLocked = true;
			touchItemUtil.cursorState = "arrow";
			bob = collider_in.transform.parent.GetComponent<BobController>();
			// Removing the Rigidbody2D keeps physics from moving Bob while he is slid to the crab.
			Destroy(bob.GetComponent<Rigidbody2D>());
			// Started by name, so it could also be stopped by name with StopCoroutine.
			StartCoroutine("moveBobToCrab");
		}
	}

	void onColliderExit(Collider2D collider_in)
	{
	}

	IEnumerator moveBobToCrab()
	{
		// Only x changes: Bob slides horizontally to the crab's x at 1 unit per second, keeping
		// his y and z.
		Vector3 targetPoint = new Vector3(transform.position.x, bob.transform.position.y, bob.transform.position.z);
		while (true)
		{
			bob.transform.position = Vector3.MoveTowards(bob.transform.position, targetPoint, Time.deltaTime);
			// The check comes before the yield, so a Bob already at the target is eaten in the
			// same frame.
			if (bob.transform.position == targetPoint)
				break;
			yield return Time.deltaTime;
		}
		eatBob();
	}

	void eatBob()
	{
		// Mirrors the crab to match a flipped Bob; the graphics are deactivated around the change,
		// the same way setState does it.
		if (bob.isFlipped)
		{
			graphix.gameObject.SetActive(false);
			graphix.skeleton.flipX = true;
			graphix.gameObject.SetActive(true);
		}
		// The same send event fires when the crab is tapped in hideCrab.
		if (levelItem.sendEventsEnable[EVENT_IS_PRESSED])
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_PRESSED], this);
		PlaySound("Crab_CatchBob");
		setState("grabbed_bob", false);
		count++;
		if (count == 1)
		{
			AchievementsManager.instance.CounterToAchievements("Crab_1_Times");
			// A tiny delay lets the grab animations start before Bob is hidden.
			Invoke("removeBob", 0.01f);
		}
		frontGraphix.loop = false;
		frontGraphix.AnimationName = "grabbed_bob_topsheet";
	}

	void removeBob()
	{
		bob.levelFailed(delayForLevelFail);
		bob.gameObject.SetActive(false);
	}

	void hideCrab()
	{
		if (isLocked)
			return;
		Debug.Log("sdf");
		PlaySound("Crab_Hide");
		// Locks, unhooks both the touch and the collider handlers, and deactivates the collider so
		// Bob can walk over while the crab is buried.
		isLocked = true;
		touchItemUtil.cursorState = "arrow";
		touchZone.OnDown -= hideCrab;
		colliderExtension.onColliderEnter_evnt -= onColliderEnter;
		colliderExtension.gameObject.SetActive(false);
		setState("buries", false);
		frontGraphix.loop = false;

		frontGraphix.AnimationName = "buries_topsheet";
		// The crab reappears after delayAfterTouch seconds; idle follows 0.5 seconds after that.
		Invoke("showCrab", delayAfterTouch);
		if (levelItem.sendEventsEnable[EVENT_IS_PRESSED])
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_PRESSED], this);
	}

	void showCrab()
	{
		PlaySound("Crab_Show");
		setState("torn", false);
		frontGraphix.AnimationName = "torn_topsheet";
		Invoke("idle", .5f);
        touchItemUtil.cursorState = "hand";
	}

	/// <summary>
	/// Hooks back exactly the handlers that hideCrab removed, so each stays attached only once per
	/// cycle.
	/// </summary>
	void idle()
	{
		isLocked = false;
        touchZone.OnDown += hideCrab;
		colliderExtension.onColliderEnter_evnt += onColliderEnter;
		colliderExtension.gameObject.SetActive(true);
		setState("statics");
		frontGraphix.loop = true;
		frontGraphix.AnimationName = "acti_is_som_stat_topsheet";
	}

	/// <summary>
	/// Skips the change if the same animation is already set, unless isHard is true. The graphics
	/// are deactivated during the swap, the skin is reapplied, and flipX is saved and restored
	/// around Reset.
	/// </summary>
	public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		if (isHard == false && graphix.AnimationName == name_in)
			return;
		graphix.gameObject.SetActive(false);
		checkSkin();
		bool flipX = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = flipX;
		graphix.gameObject.SetActive(true);
	}

	/// <summary>
	/// Writes head and cover attachment names into the skeleton data from Game.getI.currentSkin;
	/// any other skin name is appended to both path prefixes.
	/// </summary>
	void checkSkin()
	{
		if (Game.getI.currentSkin == "default")
		{
			graphix.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
			graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else if (Game.getI.currentSkin == "easy")
		{
			graphix.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
			graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else
		{
			graphix.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + Game.getI.currentSkin;
			graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + Game.getI.currentSkin;
		}
	}

	/// <summary>
	/// Accessors for delayForLevelFail, the delay passed to bob.levelFailed.
	/// </summary>
	public float getDelayForLevelFail(){
		return delayForLevelFail;
	}

	public void setDelayForLevelFail(float value){
		delayForLevelFail = value;
	}
}
