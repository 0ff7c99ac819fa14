/*
 * Makes a trap enemy that catches bob when his sensor touches the trap's first collider. On
 * contact it counts an achievement, plays a sound, blocks bob, removes his Rigidbody2D and starts
 * a coroutine that pulls him to the trap's centre. It then starts the level-fail delay, hides bob
 * and plays the non-looping "Bob_trapped" animation with the current skin applied.
 */
using UnityEngine;
using System.Collections;

public class LevelTrap : LevelObject, ILevelEnemy
{
	private ColliderExtension colliderExtension;	
	private SkeletonAnimation graphix;
	
	private BobController bob;
	
	public float delayForLevelFail = 4;

    public override void configurate()
	{
		base.configurate();
		
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		
		colliderExtension =  transform.FindChild("colliders").GetChild(0).GetComponent<ColliderExtension>();
		colliderExtension.onColliderEnter_evnt += onColliderEnter;
	}
	
	private void onColliderEnter(Collider2D collider_in)
	{
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			AchievementsManager.instance.CounterToAchievements("Trap_1_Times");
			PlaySound("Trap_Closed");
			bob = collider_in.transform.parent.GetComponent<BobController>();
			// Bob is blocked before he is moved; the trap never unblocks him.
			bob.changeIsBlocked(true);
			Destroy(bob.GetComponent<Rigidbody2D>());
			StartCoroutine("moveBob");
		}
	}
	
	
	private IEnumerator moveBob()
	{
		// Unlike the spider, both x and y come from the trap; only bob's z is kept.
		Vector3 targetPoint = new Vector3(transform.position.x, transform.position.y, bob.transform.position.z);
        while (true)
		{
			// The step is 100 units per second; for example, a gap of 0.5 units at 60 fps, where
			// one step is about 1.67 units, closes in one frame.
			bob.transform.position = Vector3.MoveTowards(bob.transform.position, targetPoint, Time.deltaTime * 100);
			if (bob.transform.position == targetPoint) 
			{
				break;
			}
			yield return Time.deltaTime;
		}
		// Bob is hidden before the trapped animation starts.
		removeBob();
		eatBob();
	}
	
	private void removeBob()
	{
		bob.levelFailed(delayForLevelFail);
		bob.gameObject.SetActive(false);
	}
	
	private void eatBob()
	{
		setState("Bob_trapped", false);
	}
	
	/// <summary>
	/// Deactivates the graphics, applies the skin, sets loop and name, resets, restores flipX and
	/// reactivates; an unchanged name is skipped unless isHard is set.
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
	/// "default" clears the head and uses the easy cover, and "easy" uses the easy head and cover;
	/// any other skin name is appended to both paths.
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
