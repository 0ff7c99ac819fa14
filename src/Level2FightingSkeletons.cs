/*
 * Stages a one-shot scene: at setup the second skeleton loops its fighting animation while the
 * first is hidden. The first time Bob's sensor enters the skeletons trigger, both skeletons start
 * walking in opposite directions. configurate must run first, because it finds both skeletons and
 * both triggers by scene name and subscribes the handlers.
 */
using System;
using Spine;
using UnityEngine;

public class Level2FightingSkeletons : LevelObject
{
	private SkeletonAnimation skeleton1;

	private SkeletonAnimation skeleton2;

	private LevelTrigger trigger;

	private LevelTrigger achievementTrigger;

	public override void configurate()
	{
		base.configurate();
		this.skeleton1 = GameObject.Find("Skeleton1").transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		this.skeleton2 = GameObject.Find("Skeleton2").transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		this.skeleton1.loop = true;
		this.skeleton1.AnimationName = "go";
		// The parent is deactivated rather than the graphics child, so the whole first skeleton,
		// including the body reverseSkeletons later unfreezes, is absent until then.
		this.skeleton1.transform.parent.gameObject.SetActive(false);
		this.skeleton2.loop = true;
		this.skeleton2.AnimationName = "2FightingSkeletons";
		this.trigger = GameObject.Find("skeletons_trigger").GetComponent<LevelTrigger>();
		this.trigger.onColliderEnter_evnt += new Action<Collider2D>(this.onTriggerEnter);
		this.achievementTrigger = GameObject.Find("achievement_trigger").GetComponent<LevelTrigger>();
		this.achievementTrigger.onColliderEnter_evnt += new Action<Collider2D>(this.onAchievementTriggerEnter);
	}

	private void onTriggerEnter(Collider2D collider_in)
	{
		// Bob is a collider named "sensor" whose parent is named "bob"; detaching the handler
		// makes the reversal happen once.
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			this.trigger.onColliderEnter_evnt -= new Action<Collider2D>(this.onTriggerEnter);
			this.reverseSkeletons();
		}
	}

	private void onAchievementTriggerEnter(Collider2D collider_in)
	{
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			this.achievementTrigger.onColliderEnter_evnt -= new Action<Collider2D>(this.onAchievementTriggerEnter);
		}
	}

	private void reverseSkeletons()
	{
		base.PlaySound("Sceleton_Going");
		// A scale of (-1, 1, 1) mirrors the second skeleton to face the direction of go_moving(-1)
		// below.
		this.skeleton2.transform.parent.gameObject.transform.localScale = new Vector3(-1f, 1f, 1f);
		this.skeleton2.loop = true;
		this.skeleton2.AnimationName = "go";
		this.skeleton1.transform.parent.gameObject.SetActive(true);
		this.skeleton1.loop = true;
		this.skeleton1.AnimationName = "go";
		// With isKinematic off, physics moves the first skeleton as it walks.
		this.skeleton1.transform.parent.gameObject.rigidbody2D.isKinematic = false;
		this.skeleton2.transform.parent.gameObject.GetComponent<LevelSkeleton>().go_moving(-1);
		this.skeleton1.transform.parent.gameObject.GetComponent<LevelSkeleton>().go_moving(1);
	}
}
