/*
 * Makes a wasp enemy that chases bob, who is found by name when configurate runs. A wasp starts
 * frozen ("frost"), under glass ("under_glass") or flying at once. unfrost plays "defrosts" and
 * then flies when that animation completes, while the out-of-bank notification starts flying
 * directly. The move coroutine aims at bob's current position every frame, and on reaching him,
 * unless he has already failed, it calls eatedByWasp and destroys the wasp.
 */
using UnityEngine;
using System.Collections;

public class LevelWasp : LevelObject, ILevelEnemy
{
	public const int EVENT_TO_OUT_FROM_BANK = 0;
	
	[HideInInspector]
	public SkeletonAnimation graphix;
	
	private Vector3 targetPoint;
	
	public bool isFrost;
	public bool isInBank;
	private BobController bob;
	public float delayForLevelFail = 4;
	
	public override void configurate()
	{
		base.configurate();
		
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		// A scene object named exactly "bob" with a BobController must exist when this runs.
		bob = GameObject.Find("bob").GetComponent<BobController>();
		
		if (isFrost)
		{
			changeState("frost", false);
		}
		else if(isInBank)
		{
			changeState("under_glass");
		}
		else
		{
			targetPoint = new Vector3(bob.transform.position.x, bob.transform.position.y, transform.position.z);
			checkFlipX();
			StartCoroutine("move");
		}
	}
	
	public override void addEventsToNotificationCenter ()
	{
		base.addEventsToNotificationCenter();
		
		if (levelItem.ownEventsEnable[EVENT_TO_OUT_FROM_BANK])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_OUT_FROM_BANK], toOutFromBank);
		}
	}
	
	protected override void removeEventsFromNotificationCenter ()
	{
		base.removeEventsFromNotificationCenter();
		
		if (levelItem.ownEventsEnable[EVENT_TO_OUT_FROM_BANK])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_OUT_FROM_BANK], toOutFromBank);
		}
	}

	public void unfrost()
	{
		StopCoroutine("move");
		isFrost = true;
		// The facing is reset before the defrost animation; flyToBob then sets it again for the
		// new target.
		graphix.skeleton.flipX = false;
		changeState("defrosts", false);
		graphix.state.Complete += flyToBob;
	}

	public void toOutFromBank(object sender_in)
	{
		flyToBob();
	}
	
	/// <summary>
	/// The default parameters let it be called directly or serve as a Complete handler; it
	/// unsubscribes itself first, so it runs once per unfrost.
	/// </summary>
	private void flyToBob(Spine.AnimationState state = null, int trackIndex = 0, int loopCount = 0)
	{
		graphix.state.Complete -= flyToBob;
		changeState("fly");
		
		targetPoint = new Vector3(bob.transform.position.x, bob.transform.position.y, transform.position.z);
		checkFlipX();
		PlaySound("Bee_FlyingOutFromHive");
		StartCoroutine("move");
	}
	
	
	/// <summary>
	/// Only ever sets flipX to true, when bob is to the left; for example, a wasp at x 3 and bob at
	/// x 1 flips. Nothing here sets it back except unfrost.
	/// </summary>
	private void checkFlipX()
	{
		if (transform.position.x > targetPoint.x)
		{
			graphix.skeleton.flipX = true;
		}
	}
	
	private IEnumerator move()
	{
		// Only x and y are compared, because the target takes its z from the wasp.
		while (transform.position.x != targetPoint.x || transform.position.y != targetPoint.y)
		{
			// The step is 5 units per second, about 0.083 units per frame at 60 fps.
			transform.position = Vector3.MoveTowards(transform.position, targetPoint, Time.deltaTime * 5);
			// The target is refreshed after each step, so the loop chases bob's latest position.
			targetPoint = new Vector3(bob.transform.position.x, bob.transform.position.y, transform.position.z);
			yield return Time.deltaTime;
		}
		// If bob has already failed, the wasp stays where it arrived and is not destroyed.
		if (!bob.isFailed)
		{
			bob.eatedByWasp();
			Destroy(gameObject);
		}
	}
	
	private void changeState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		if (graphix.AnimationName == name_in && !isHard) return;
		
		graphix.gameObject.SetActive(false);
		
		
		bool skeletonFlipX = graphix.skeleton.flipX;

		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = skeletonFlipX;  
		graphix.gameObject.SetActive(true);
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
