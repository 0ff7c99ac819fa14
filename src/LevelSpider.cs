/*
 * Makes a spider enemy that catches the player character "bob" when bob's sensor touches the
 * spider's first collider, unless the spider is already locked or is toxic. On that contact it
 * removes bob's Rigidbody2D and starts a coroutine that slides bob sideways to the spider's x
 * position. It then plays the non-looping "grabbed_bob" animation, and 0.2 seconds later it starts
 * the level-fail delay and deactivates bob. When the grab animation completes, the spider switches
 * to the looping "bobs" animation. The head and cover attachments are set from the current skin
 * before every animation change.
 */
using UnityEngine;
using System.Collections;

public class LevelSpider : LevelObject, ILevelEnemy
{
	[HideInInspector]
	public SkeletonAnimation graphix;
	[HideInInspector]
	public SkeletonAnimation frontGraphix;
	/// <summary>
	/// The first child under "colliders"; configurate hooks its enter event, so it must run before
	/// any contact can be handled.
	/// </summary>
	private ColliderExtension colliderExtension;
	private BobController bob;
	[HideInInspector]
	public bool isLocked;
	/// <summary>
	/// Counts removeBob calls so that only the first one feeds the achievement counter.
	/// </summary>
	private int count;
	
	public bool isToxic;
	public float delayForLevelFail = 4;

    public override void configurate()
	{
		base.configurate();
		
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		frontGraphix  = transform.FindChild("front_graphics").GetComponent<SkeletonAnimation>();
			
		colliderExtension =  transform.FindChild("colliders").GetChild(0).GetComponent<ColliderExtension>();
		colliderExtension.onColliderEnter_evnt += onColliderEnter;
	}
	
	private void onColliderEnter(Collider2D collider_in)
	{
		// Only a collider named "sensor" whose parent is named "bob" counts.
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob" && !isLocked && !isToxic)
		{
			isLocked = true;
			bob = collider_in.transform.parent.GetComponent<BobController>();
			// Without the rigidbody, physics no longer moves bob while the coroutine moves him
			// through his transform.
			Destroy(bob.GetComponent<Rigidbody2D>());
			StartCoroutine("moveBob");
		}
	}
	
	private IEnumerator moveBob()
	{
		// The target keeps bob's own y and z, so only his horizontal position changes.
		Vector3 targetPoint = new Vector3(transform.position.x, bob.transform.position.y, bob.transform.position.z);
        while (true)
		{
			// The step is Time.deltaTime, which is one unit per second; for example, a gap of 2
			// units takes about 2 seconds. MoveTowards lands exactly on the target once the gap is
			// within one step, so the equality test below ends the loop.
			bob.transform.position = Vector3.MoveTowards(bob.transform.position, targetPoint, Time.deltaTime);
			if (bob.transform.position == targetPoint) 
			{
				break;
			}
			yield return Time.deltaTime;
		}
		PlaySound("Spider_EatingBob");
		// The spider's facing is copied from bob's skeleton; setState saves it and writes it back
		// around its reset.
		graphix.skeleton.flipX = bob.bob.skeleton.flipX;
		// isHard restarts the animation even if it is already set, and no looping means Complete
		// can fire.
		setState("grabbed_bob", false, true);
		// afterEatingBob removes itself, so it runs once per grab.
		graphix.state.Complete += afterEatingBob;
		// Bob vanishes 0.2 s into the grab animation, not after it.
		this.Invoke ("removeBob", 0.2f);
	}
	
	private void removeBob()
	{
		count++;
		if (count == 1)
		{
			AchievementsManager.instance.CounterToAchievements("Spider_1_Times");
		}
		PlaySound("Spider_GettingBobDownInWeb");
		bob.levelFailed(delayForLevelFail);
		bob.gameObject.SetActive(false);
	}
	
	private void afterEatingBob(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= afterEatingBob;
		setState("bobs");
	}
	
	/// <summary>
	/// Changes the spider's animation by deactivating the graphics object, applying the skin,
	/// setting loop and name, resetting, then reactivating it. Asking for the current animation
	/// again does nothing unless isHard is set. flipX is read before Reset and written back
	/// afterwards so the facing survives.
	/// </summary>
	public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		if (graphix.AnimationName == name_in && !isHard) return;
		graphix.gameObject.SetActive(false);

		checkSkin();

        
		bool skeletonFlipX = graphix.skeleton.flipX;

		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = skeletonFlipX;  
		graphix.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Writes attachment names into the "head" and "cover" slots of the skeleton data. "default"
	/// clears the head and uses the easy cover, "easy" uses the easy head and cover, and any other
	/// skin name is appended; for example, skin "x" gives "head_x" and "cover_x".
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
	
	
	public float getDelayForLevelFail ()
	{
		return delayForLevelFail;
	}
	
	public void setDelayForLevelFail(float value)
	{
		delayForLevelFail = value;
	}
}
