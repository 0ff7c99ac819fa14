/*
 * Runs an enemy that reacts to what enters its first collider. While Bob's sensor stays inside,
 * the worm knocks if a movable platform is just above it. Otherwise it catches Bob, pulls him to
 * its x and fails the level on an animation event. A bomb entering is pulled in and destroyed, and
 * the worm switches to its bomb animations. configurate must run first to find the graphics and
 * collider and subscribe the enter and exit handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Spine;
using UnityEngine;
using AnimationState = Spine.AnimationState;
using Event = Spine.Event;

public class LevelWorm : LevelObject, ILevelEnemy
{
	[HideInInspector]
	public SkeletonAnimation graphix;

	[HideInInspector]
	public SkeletonAnimation frontGraphix;

	private ColliderExtension colliderExtension;

	private BobController bob;

	private bool isLocked;

	private GameObject bomb;

	private bool knock;

	private int count;

	public float delayForLevelFail = 4f;

	public override void configurate()
	{
		base.configurate();
		this.graphix = base.transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		this.frontGraphix = base.transform.FindChild("front_graphics").GetComponent<SkeletonAnimation>();
		this.colliderExtension = base.transform.FindChild("colliders").GetChild(0).GetComponent<ColliderExtension>();
		this.colliderExtension.onColliderExit_evnt += this.onColliderExit;
		this.colliderExtension.onColliderEnter_evnt += this.onColliderEnter;
	}

	private void onColliderEnter(Collider2D collider_in)
	{
		if (collider_in.name == "sensor")
		{
			if (collider_in.transform.parent.name == "bob")
			{
				// The stay handler is attached only once Bob's sensor enters, so overlap checks
				// run only while Bob is inside. His exit removes it again, so one copy is attached.
				this.colliderExtension.onColliderStay_evnt += new Action<Collider2D>(this.onColliderStay);
			}
		}
		else if (collider_in.transform.parent.parent.name == "bomb")
		{
			this.bomb = collider_in.transform.parent.parent.gameObject;
			this.eatBomb();
		}
	}

	/// <summary>
	/// Detaching idle keeps the worm from falling back to its still loop while Bob is near.
	/// </summary>
	private void onColliderStay(Collider2D collider_in)
	{
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			this.graphix.state.Complete -= new AnimationState.CompleteDelegate(this.idle);
			if (this.checkForLock())
			{
				this.setState("attacks_board", true, false);
				base.PlaySound("Worm_Knocks");
			}
			else
			{
				// The worm stops reacting to Bob, and removing his Rigidbody2D takes him out of
				// physics so moveBob can move him directly.
				this.colliderExtension.onColliderStay_evnt -= new Action<Collider2D>(this.onColliderStay);
				this.colliderExtension.onColliderExit_evnt -= new Action<Collider2D>(this.onColliderExit);
				this.bob = collider_in.transform.parent.GetComponent<BobController>();
				UnityEngine.Object.Destroy(this.bob.GetComponent<Rigidbody2D>());
				base.PlaySound("Worm_CoughtBob");
				base.StartCoroutine("moveBob");
			}
		}
	}

	private void onColliderExit(Collider2D collider_in)
	{
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			// idle returns the worm to looping "statics" when the current animation next
			// completes.
			this.graphix.state.Complete += new AnimationState.CompleteDelegate(this.idle);
			this.colliderExtension.onColliderStay_evnt -= new Action<Collider2D>(this.onColliderStay);
			base.PlaySound("Stop_Worm_Knocks");
		}
	}

	private void idle(AnimationState state, int trackIndex, int loopCount)
	{
		this.setState("statics", true, false);
	}

	private bool checkForLock()
	{
		// Casts one unit straight up; a hit whose grandparent name contains "movable_platform"
		// counts as blocking, and no hits give false.
		RaycastHit2D[] array = Physics2D.RaycastAll(base.transform.position, Vector2.up, 1f);
		bool result = false;
		for (int i = 0; i < array.Length; i++)
		{
			RaycastHit2D raycastHit2D = array[i];
			if (raycastHit2D.collider.transform.parent.parent.name.Contains("movable_platform"))
			{
				result = true;
				break;
			}
		}
		return result;
	}

	private IEnumerator moveBob()
	{
		this.bob.transform.FindChild("sensor").gameObject.SetActive(false);
		this.bob.transform.FindChild("physics_states").FindChild("main").gameObject.SetActive(false);
		this.graphix.skeleton.flipX = this.bob.bob.skeleton.flipX;
		this.setState("grabbed_bob", false, true);
		this.graphix.state.Event += new AnimationState.EventDelegate(this.removeBob);
		// Only x changes, at 1 unit per second because the step is Time.deltaTime, so a 0.5 gap
		// takes about half a second.
		Vector3 targetPoint = new Vector3(base.transform.position.x, this.bob.transform.position.y, this.bob.transform.position.z);
		for (;;)
		{
			this.bob.transform.position = Vector3.MoveTowards(this.bob.transform.position, targetPoint, Time.deltaTime);
			if (this.bob.transform.position == targetPoint)
			{
				break;
			}
			yield return Time.deltaTime;
		}
		yield break;
	}

	private void removeBob(AnimationState state, int trackIndex, Event e)
	{
		// count reaches 1 only on the first swap event for this worm, so the achievement counter
		// is bumped once.
		if (e.Data.Name == "replacement_bob")
		{
			this.count++;
			if (this.count == 1)
			{
				AchievementsManager.instance.CounterToAchievements("Worm_1_Times");
			}
			this.bob.levelFailed(this.delayForLevelFail);
			this.bob.gameObject.SetActive(false);
		}
	}

	private void eatBomb()
	{
		// The bomb becomes the worm's last reaction. A kinematic bomb lets moveBomb place it
		// without interference from physics.
		this.colliderExtension.onColliderExit_evnt -= new Action<Collider2D>(this.onColliderExit);
		this.colliderExtension.onColliderEnter_evnt -= new Action<Collider2D>(this.onColliderEnter);
		base.StartCoroutine("moveBomb");
		this.bomb.rigidbody2D.isKinematic = true;
		this.setState("grabbed_bomb", false, false);
		this.graphix.state.Complete += new AnimationState.CompleteDelegate(this.crashByBomb);
		GameObject.Find("bob").GetComponent<BobController>().stop();
	}

	private IEnumerator moveBomb()
	{
		Vector3 targetPosition = new Vector3(base.transform.position.x, this.bomb.transform.position.y, this.bomb.transform.position.z);
		for (;;)
		{
			this.bomb.transform.position = Vector3.MoveTowards(this.bomb.transform.position, targetPosition, Time.deltaTime);
			yield return Time.deltaTime;
			// Tested after the yield, so the bomb moves for at least one frame; it is destroyed
			// 0.5 s after arriving.
			if (this.bomb.transform.position == targetPosition)
			{
				break;
			}
		}
		base.Invoke("removeBomb", 0.5f);
		base.Invoke("soundsExplosion", 0.8f);
		yield break;
	}

	private void removeBomb()
	{
		UnityEngine.Object.Destroy(this.bomb);
	}

	private void soundsExplosion()
	{
		base.PlaySound("Worm_Explosion");
	}

	private void crashByBomb(AnimationState state, int trackIndex, int loopCount)
	{
		this.graphix.state.Complete -= new AnimationState.CompleteDelegate(this.crashByBomb);
		this.setState("padded_bomb", true, false);
	}

	public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		// A call with the same name and no isHard returns early, so a running loop is not
		// restarted.
		if (this.graphix.AnimationName == name_in && !isHard)
		{
			return;
		}
		this.graphix.gameObject.SetActive(false);
		this.checkSkin();
		// flipX is read before Reset and restored after it, so the worm keeps its facing.
		bool isFlipped = this.graphix.skeleton.flipX;
		this.graphix.loop = isLoop_in;
		this.graphix.AnimationName = name_in;
		this.graphix.Reset();
		this.graphix.skeleton.flipX = isFlipped;
		this.graphix.gameObject.SetActive(true);
	}

	private void checkSkin()
	{
		// Sets the slot data's setup attachment names before Reset. Any skin other than "default"
		// and "easy" is appended to the paths, so a skin "x" gives head_x and cover_x.
		if (Game.getI.currentSkin == "default")
		{
			this.graphix.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
			this.graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else if (Game.getI.currentSkin == "easy")
		{
			this.graphix.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
			this.graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}
		else
		{
			this.graphix.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + Game.getI.currentSkin;
			this.graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + Game.getI.currentSkin;
		}
	}

	public float getDelayForLevelFail()
	{
		return this.delayForLevelFail;
	}

	public void setDelayForLevelFail(float value)
	{
		this.delayForLevelFail = value;
	}
}
