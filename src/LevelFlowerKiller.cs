/*
 * Runs a flower that either catches the hero or can be tapped to hide for a while. When his sensor
 * touches its collider, his rigidbody is removed, he slides horizontally under the flower and is
 * hidden as the level-failed countdown starts. A tap posts the END event, buries the flower and
 * disables its collider; it reopens after delayAfterTouch, and idle half a second later
 * re-attaches both handlers. Handlers are detached in hideFlower and re-attached in idle, so each
 * is subscribed once per cycle.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;

public class LevelFlowerKiller : LevelObject 
{
	public float delayAfterTouch = 5;
    public float delayForLevelFail = 4;

    [HideInInspector]
    public UI_TouchClickZone touchItemUtil;
	/// <summary>
	/// Index into sendEvents for the event posted when the flower hides.
	/// </summary>
	private static int END = 0;

	private ColliderExtension colliderExtension;
	private SkeletonAnimation graphix;
	private tk2dUIItem touchZone;
	private BobController bob;
	private bool isLocked;

	public override void configurate()
	{
		base.configurate();

		touchItemUtil = base.transform.FindChild("touch_zone").GetComponent<UI_TouchClickZone>();
		
		// The first child under colliders is taken as the catching collider.
		colliderExtension = base.transform.FindChild("colliders").GetChild(0).GetComponent<ColliderExtension>();

		colliderExtension.onColliderEnter_evnt += onColliderEnter;

		graphix = base.transform.FindChild("graphics").GetComponent<SkeletonAnimation>();

		touchZone = base.transform.FindChild("touch_zone").GetComponent<tk2dUIItem>();
		touchZone.OnDown += hideFlower;

		isLocked = false;
	}

	private void onColliderEnter(Collider2D collider_in)
	{
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			isLocked = true;

			touchItemUtil.cursorState = "arrow";

			// As in hideFlower, a tap no longer hides the flower once it holds the hero.
			touchZone.OnDown -= hideFlower;

			bob = collider_in.transform.parent.GetComponent<BobController>();

			// Without a rigidbody, gravity and collisions no longer move the hero, so the
			// coroutine alone sets his position.
			Destroy(bob.GetComponent<Rigidbody2D>());

			StartCoroutine("moveBobToFlower");
		}
	}

	/// <summary>
	/// Moves only along x, at 1 unit per second since each step is Time.deltaTime; a hero 2 units
	/// away arrives in about 2 s. MoveTowards lands exactly on the target, so the equality check
	/// ends the loop.
	/// </summary>
	private IEnumerator moveBobToFlower()
	{
		Vector3 targetPoint = new Vector3(base.transform.position.x, bob.transform.position.y, bob.transform.position.z);

		while(true)
		{
			bob.transform.position = Vector3.MoveTowards(bob.transform.position, targetPoint, Time.deltaTime);

			if(bob.transform.position == targetPoint)
			{
				break;
			}

			yield return Time.deltaTime;
		}

		eatBob();
	}

	private void eatBob()
	{
		// Flip is set while the graphics object is off, as setState does.
		if(bob.isFlipped)
		{
            graphix.gameObject.SetActive(false);

            graphix.skeleton.flipX = true;

            graphix.gameObject.SetActive(true);
        }

		PlaySound("Flower_Eat");

		setState("grabbed_bob", false);

		// Hides the hero almost at once after the grab animation starts.
		Invoke("removeBob", .01f);
	}

	private void removeBob()
	{
		bob.levelFailed(delayForLevelFail);
		
		bob.gameObject.SetActive(false);
	}

	private void hideFlower()
	{
		isLocked = true;

		touchItemUtil.cursorState = "arrow";
		
		touchZone.OnDown -= hideFlower;

		colliderExtension.onColliderEnter_evnt -= onColliderEnter;

		// With the collider off, the hero can pass while the flower is buried.
		colliderExtension.gameObject.SetActive(false);

		NotificationCenter.getI.postNotification(levelItem.sendEvents[END], this);

		PlaySound("Flower_Hide");

		setState("buries", false);

		// With the defaults the flower reopens 5 s after the tap and becomes tappable 0.5 s later
		// in idle.
		Invoke("showFlower", delayAfterTouch);
	}

	private void showFlower()
	{
		PlaySound("Flower_Open");

		setState("torn", false);

		Invoke("idle", .5f);

		touchItemUtil.cursorState = "hand";
	}

	private void idle()
	{
		isLocked = false;

		touchZone.OnDown += hideFlower;
		
		colliderExtension.onColliderEnter_evnt += onColliderEnter;
		
		colliderExtension.gameObject.SetActive(true);

		setState("statics");
	}

    /// <summary>
    /// A call with the current name is skipped unless isHard; the skin is applied and flipX kept
    /// across Reset.
    /// </summary>
    public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
		if((graphix.AnimationName == name_in)&&(!isHard))
		{
			return;
		}
		
		graphix.gameObject.SetActive(false);
		
		checkSkin();

        bool isFlip = graphix.skeleton.flipX;

        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        graphix.Reset();

        graphix.skeleton.flipX = isFlip;

        graphix.gameObject.SetActive(true);
    }
	
	private void checkSkin()
	{
		if(Game.getI.currentSkin == "default")
		{
			graphix.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
			graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else if(Game.getI.currentSkin == "easy")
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

    public float getDelayForLevelFail()
    {
        return delayForLevelFail;
    }

    public void setDelayForLevelFail(float value)
    {
        delayForLevelFail = value;
    }
}
