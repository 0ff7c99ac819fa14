/*
 * Catches the hero when his sensor enters the fish's trigger: the fish moves under him, matches
 * his facing, plays its animation once and, a tenth of a second later, hides him and starts the
 * level-failed countdown. Slot attachments are set from the current skin before each animation
 * restart, so the hero drawn in the fish matches the chosen skin.
 */
using UnityEngine;
using Spine.Unity;

public class LevelFish : LevelObject, ILevelEnemy 
{
	public float delayForLevelFail = 4;

	private SkeletonAnimation graphix;
	private ColliderExtension trigger;
	private BobController bob;

	public override void configurate()
	{
		base.configurate();

		graphix = base.transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		// The animation component stays off until the catch, so the skeleton does not play
		// beforehand.
		graphix.enabled = false;

		trigger = base.transform.FindChild("colliders").FindChild("trigger").GetComponent<ColliderExtension>();
		
		trigger.onColliderEnter_evnt += onTriggerEnter;
	}	
	
	private void onTriggerEnter(Collider2D collider_in)
	{
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			// Unsubscribing first makes the catch happen only once.
			trigger.onColliderEnter_evnt -= onTriggerEnter;
			
			bob = collider_in.transform.parent.GetComponent<BobController>();
			
			// Places the fish 1.5 units below the hero, keeping its own depth.
			base.transform.position = new Vector3(bob.transform.position.x, bob.transform.position.y - 1.5f, base.transform.position.z);

			PlaySound("Fish_CoughtBob");

			if(bob.isFlipped)
			{
				graphix.skeleton.flipX = true;
			}

			Invoke("removeBob", .1f);
			Invoke("Fish_Appears", 1.4f);

			graphix.enabled = true;

			// isHard forces a restart of the current animation, which the name check would
			// otherwise skip.
			setState(graphix.AnimationName, false, true);
		}
	}

	private void removeBob()
	{
		AchievementsManager.instance.CounterToAchievements("Water_1_Times");
		
		bob.levelFailed(delayForLevelFail);
		
		bob.gameObject.SetActive(false);
	}

	private void Fish_Appears()
	{
		PlaySound("Fish_Appears");
	}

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

	/// <summary>
	/// Writes to the skeleton data, so it runs before Reset in setState. For example, skin "red"
	/// gives head_red and cover_red, while "default" clears the head and uses the easy cover.
	/// </summary>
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

	/// <summary>
	/// Delay passed to levelFailed in removeBob.
	/// </summary>
	public float getDelayForLevelFail()
	{
		return delayForLevelFail;
	}

	public void setDelayForLevelFail(float value)
	{
		delayForLevelFail = value;
	}
}
