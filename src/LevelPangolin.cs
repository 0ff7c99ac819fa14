/*
 * Runs a pair of linked pangolins in bushes: tapping the active one hides it and a second later
 * brings out its partner, while Bob touching the active one's sensor is pulled in, eaten and made
 * to fail the level. "pangolin_first" links itself with its sibling "pangolin_second" and copies
 * its fail delay over. Every state change goes through setState, which swaps the Spine animation
 * and reapplies the current skin.
 */
using UnityEngine;
using System.Collections;

public class LevelPangolin : LevelObject, ILevelEnemy
{
	/// <summary>
	/// Index into levelItem.sendEvents, posted when the pangolin is tapped away.
	/// </summary>
	public const int EVENT_IS_PRESSED = 0;

	[HideInInspector]
	public LevelPangolin connectedPlace;
	[HideInInspector]
	public UI_TouchClickZone touchItemUtil;

	ColliderExtension colliderExtension;
	SkeletonAnimation graphix;
	tk2dUIItem touchZone;
	BobController bob;
	bool isLocked;
	public bool isActive = true;
	public float delayForLevelFail = 4f;
	/// <summary>
	/// Counts catches of Bob; only the first gives the achievement and fails the level.
	/// </summary>
	int count;
	public override void configurate()
	{
		base.configurate();
		
		count = 0;

		colliderExtension = transform.FindChild("colliders").GetChild(0).GetComponent<ColliderExtension>();
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		touchZone = transform.FindChild("touch_zone").GetComponent<tk2dUIItem>();

		touchItemUtil = touchZone.GetComponent<UI_TouchClickZone>();

		// Only the first of the pair links, so the second's delay is replaced by the first's.
		if (name == "pangolin_first")
        {
            connectedPlace = transform.parent.FindChild("pangolin_second").GetComponent<LevelPangolin>();
			connectedPlace.connectedPlace = this;
			connectedPlace.delayForLevelFail = delayForLevelFail;
		}	

		// An inactive pangolin starts hidden, with no tap handler and no sensor subscription until
		// its partner hides.
		if (isActive)
		{
			idle();
		}
		else
		{
			isLocked = true;
			touchItemUtil.cursorState = "arrow";
			touchZone.OnDown -= hide;
			setState("in_the_bushes", false, false);
			isActive = false;
		}	
	}

	private void onColliderEnter(Collider2D collider_in)
	{
		// Reacts only to a "sensor" collider whose parent is "bob"; removing Bob's Rigidbody2D
		// lets moveBob set his position directly.
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			isLocked = true;
			touchItemUtil.cursorState = "arrow";
			
			bob = collider_in.transform.parent.GetComponent<BobController>();
			Destroy(bob.GetComponent<Rigidbody2D>());
			
			StartCoroutine("moveBob");
		}
	}
	
	IEnumerator moveBob()
	{
        
        // The target keeps Bob's z; MoveTowards at 1.5 units per second lands exactly on it, so
        // the equality test ends the loop.
        Vector3 targetPoint = new Vector3(transform.position.x, transform.position.y, bob.transform.position.z);
		while (true)
		{
			bob.transform.position = Vector3.MoveTowards(bob.transform.position, targetPoint, Time.deltaTime * 1.5f);
			if (bob.transform.position == targetPoint)
				break;
			yield return Time.deltaTime;
		}

		PlaySound("Lizard_CatchingBob");
		
		eatBob();
	}
	
	void eatBob()
	{
        if (bob.isFlipped)
		{
			graphix.gameObject.SetActive(false);
			graphix.skeleton.flipX = true;
			graphix.gameObject.SetActive(true);
		}
		setState("grabbed_bob", false, false);
        
		count ++;
		// Later catches play the grab animation only.
		if (count == 1)
		{
			AchievementsManager.instance.CounterToAchievements("Lizzard_1_Times");
			Invoke("removeBob", 0.01f);
		}
	}
	
	void removeBob()
	{
        // The level fails after delayForLevelFail, and Bob is hidden once the call returns.
        bob.levelFailed(delayForLevelFail);
        bob.gameObject.SetActive(false);
	}

	/// <summary>
	/// Hiding also unsubscribes and disables the sensor, so a hidden pangolin cannot catch Bob.
	/// </summary>
	void hide()
	{
		isLocked = true;
		touchItemUtil.cursorState = "arrow";
		touchZone.OnDown -= hide;
		
		colliderExtension.onColliderEnter_evnt -= onColliderEnter;
		colliderExtension.gameObject.SetActive(false);
		
		setState("disappears_into_the_bushes", false, false);
		isActive = false;

		PlaySound("Lizard_Hiding");
		Invoke("showConnected", 1f);
		
		if (levelItem.sendEventsEnable[EVENT_IS_PRESSED])
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_PRESSED], this);
	}
	
	/// <summary>
	/// Called on the partner; half a second later idle subscribes the tap and the sensor.
	/// </summary>
	void show()
	{
		isActive = true;
		touchItemUtil.cursorState = "hand";
		setState("emerges_from_the_bushes", false, false);

		PlaySound("Lizard_Appearing_Voice");
		PlaySound("Lizard_Appearing_Bush");
		Invoke("idle", 0.5f);
	}

	void showConnected()
	{
		connectedPlace.show();
	}

	/// <summary>
	/// idle adds the handlers that hide removes, so only the visible pangolin of the pair responds.
	/// </summary>
	void idle()
	{
		isLocked = false;
		touchZone.OnDown += hide;
		colliderExtension.onColliderEnter_evnt += onColliderEnter;
		colliderExtension.gameObject.SetActive(true);
		setState("statics");
	}
	
	/// <summary>
	/// Skips when that animation is already set unless isHard; flipX is saved and restored around
	/// Reset so the facing survives.
	/// </summary>
	public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		if (graphix.AnimationName == name_in && !isHard)
			return;
		graphix.gameObject.SetActive(false);
        checkSkin();

        bool isFlip = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
        graphix.skeleton.flipX = isFlip;

        graphix.gameObject.SetActive(true);
	}
		
	/// <summary>
	/// Sets head and cover attachments from Game.getI.currentSkin: "default" clears the head,
	/// "easy" uses the easy parts, any other name builds both paths from it.
	/// </summary>
	private void checkSkin()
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

	public float getDelayForLevelFail()
	{
		return delayForLevelFail;
	}
	
	public void setDelayForLevelFail(float value)
	{
		delayForLevelFail = value;
	}
}
