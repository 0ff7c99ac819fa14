/*
 * Handles a crocodile that Bob can cross but must not linger on. Entering blocks Bob and starts a
 * bobTime timer, and leaving in time cancels it. bob.numOfCrocodiles counts how many crocodiles he
 * is standing on, so he is unblocked and set going only when he leaves the last one. If the timer
 * runs out, the crocodile stops reacting to new entries, drags Bob to its mouth and fails the
 * level after delayForLevelFail.
 */
using UnityEngine;
using System.Collections;

public class LevelCrocodile : LevelObject, ILevelEnemy
{
	public float bobTime = 5;
	public float delayForLevelFail = 4;

	private SkeletonAnimation graphix;
	private ColliderExtension colliderExtension;
	private bool isLocked;
	private BobController bob;
	private int count;
    
	public override void configurate()
	{
		base.configurate();

		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		colliderExtension = transform.FindChild("colliders").GetChild(0).GetComponent<ColliderExtension>();
		colliderExtension.onColliderEnter_evnt += onColliderEnter;
		colliderExtension.onColliderExit_evnt += onColliderExit;
	}

	void onColliderEnter(Collider2D collider_in)
	{
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			PlaySound("Crocodile_BobIsGoingOnHim");
			bob = collider_in.transform.parent.GetComponent<BobController>();
			// The counter is shared through Bob, so overlapping crocodiles each add one and each
			// remove one on exit.
			bob.numOfCrocodiles++;
            bob.bob.AnimationName = "goes_on_crocodiles";
			bob.changeIsBlocked(true);
			graphix.AnimationName = "bob_on_a_crocodile";
			// Bob is eaten if he is still on this crocodile after bobTime seconds.
			Invoke("eatBob", bobTime);
		}
	}

	void onColliderExit(Collider2D collider_in)
	{
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			Debug.Log(bob.numOfCrocodiles);
			// The count is read before the decrement below, so 1 means Bob is leaving his last
			// crocodile.
			if (bob.numOfCrocodiles == 1)
				PlaySound("Enemies");
			PlaySound("WaterSplash");
			CancelInvoke("eatBob");
			// Teeth click 0.2 seconds after Bob leaves, and idle follows 1 second after that.
			Invoke("clickTeeth", .2f);
			bob.numOfCrocodiles--;
			// Only leaving the last crocodile (count back to 0) lets Bob move again.
			if (bob.numOfCrocodiles == 0)
			{
				PlaySound("crocodile_stop");
				bob.go();
				bob.changeIsBlocked(false);
			}
		}
	}

	void clickTeeth()
	{
		setState("click_teeth", false);
		Invoke("idle", 1f);
	}

	void idle()
	{
		setState("statics");
	}

	void eatBob()
	{
		PlaySound("crocodile_stop");
        PlaySound("Crocodile_CatchingBob");
		// Unhooking enter stops further entries from restarting the catch; exit stays hooked.
		colliderExtension.onColliderEnter_evnt -= onColliderEnter;
		// Catch counter; the achievement is reported only on the first catch.
		count++;
		if (count == 1)
		{
			AchievementsManager.instance.CounterToAchievements("Crocodile_1_Times");
		}
		StartCoroutine("moveBob");
	}

	IEnumerator moveBob()
	{
		setState("grabbed_bob", false);
		// Target is the crocodile's x and 0.2 above Bob's current y. Bob moves at 5 units per
		// second, and since the check comes before the yield, the loop ends in the frame he
		// arrives.
		Vector3 targetPoint = new Vector3(transform.position.x, bob.transform.position.y + .2f, bob.transform.position.z);
		while (true)
		{
			bob.transform.position = Vector3.MoveTowards(bob.transform.position, targetPoint, Time.deltaTime * 5.0f);
			if (bob.transform.position == targetPoint)
				break;
			yield return Time.deltaTime;
		}
		// Bob is hidden and the level failed 0.15 seconds after he reaches the mouth.
		Invoke("removeBob", .15f);
	}

	void removeBob()
	{
		bob.levelFailed(delayForLevelFail);
		bob.gameObject.SetActive(false);
	}

	/// <summary>
	/// Skips the change if the same animation is already set, unless isHard is true. flipX is saved
	/// and restored around Reset, and the skin is reapplied while the graphics are inactive.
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
	/// Sets head and cover attachment names in the skeleton data from Game.getI.currentSkin; any
	/// other skin name is appended to both path prefixes.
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
	/// Accessors for delayForLevelFail, the delay removeBob passes to bob.levelFailed.
	/// </summary>
	public float getDelayForLevelFail(){
		return delayForLevelFail;
	}

	public void setDelayForLevelFail(float value){
		delayForLevelFail = value;
	}
}
