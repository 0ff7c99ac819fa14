/*
 * Moves an enemy bee along the path it inherits from LevelMovablePlatform, turning to face each
 * next point and either pausing at the path ends or looping around in circle mode. configurate
 * hooks a collider listener and then starts moving, either at once or after a one-shot entry
 * animation. When Bob's sensor enters that collider, the bee stops, attacks, hides its graphics
 * while Bob is eaten, and later plays its closing animations. fire stops the bee the same way and
 * destroys it when the burn animation ends. Every animation change goes through setState, and each
 * one-shot follow-up hooks a Spine Complete or End event and unhooks itself on its first call.
 */
using UnityEngine;

public class LevelBumblebee : LevelMovablePlatform
{
	[HideInInspector]
	public SkeletonAnimation graphix;
	public bool isReversed;
	public bool isMoveOnCircle;
	public bool toRemoveOnEndPath;
	public event System.Action<LevelBumblebee> onRemoveOnEndPath;
	public bool isEnterLikeCloud;
	public float pointPause = 1f;

	private ColliderExtension bobDetector;
	private BobController bob;

	public override void configurate()
	{
		// Set before the base call, so detection is already off while the base configures; Bob is
		// caught through this class's own collider listener instead.
		isDetectObjects = false;
		base.configurate();

		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		bobDetector = transform.FindChild("colliders").GetChild(0).GetComponent<ColliderExtension>();
		bobDetector.onColliderEnter_evnt += onColliderEnter;

		if (isReversed)
		{
			graphix.skeleton.flipX = true;
			// A reversed bee that starts past the first point, or that moves in a circle, begins
			// with ray "front", the value checkAfterTheEndOfMove reads to pick which end to wrap
			// to.
			if (currentPoint != 0 || isMoveOnCircle)
				ray = "front";
		}
		graphix.skeleton.flipX = isReversed;
		if (isEnterLikeCloud)
		{
			// The entry animation plays once; movement starts only when it completes and
			// onEnteredAsCloud switches to the looping "fly".
			setState("appearance_in_final", false);
			graphix.state.Complete += onEnteredAsCloud;
		}
		else
			toMove();
	}
	void onEnteredAsCloud(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= onEnteredAsCloud;
		setState("fly", true);
		toMove();
	}
	void onColliderEnter(Collider2D collider_in)
	{
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
		{
			Debug.Log(1);
			bob = collider_in.transform.parent.GetComponent<BobController>();
			// A Bob who is already flagged as eaten is ignored, so the bee neither stops nor
			// attacks.
			if (bob.isEatedByBumblbee)
				return;
			Debug.Log(2);
			// The listener is unhooked so the attack runs once, and the path coroutine, any
			// pending pause and the collider body's velocity are all stopped so the bee freezes
			// where it caught Bob.
			bobDetector.onColliderEnter_evnt -= onColliderEnter;
			StopCoroutine("movePlatform");
			CancelInvoke("startMove");
			transform.FindChild("colliders").rigidbody2D.velocity = Vector2.zero;
			bob = collider_in.transform.parent.GetComponent<BobController>();
			// A kinematic body is no longer moved by physics, so Bob stays put during the attack.
			bob.rigidbody2D.isKinematic = true;
			setState("attack", false);


			// The bee flips when Bob is on the side it is not facing; for example, unreversed with
			// the bee at x=5 and Bob at x=7: (5>7)=false, !isReversed=true, false!=true, so it
			// flips.
			if ((transform.position.x > bob.transform.position.x) != !isReversed)
			{
				Debug.Log("flip");
				graphix.skeleton.flipX = !graphix.skeleton.flipX;
			}
			Invoke("eatBob", .3f);
			// Puts the bee 0.01 closer than Bob on z, so it is drawn in front of him.
			transform.position = new Vector3(transform.position.x, transform.position.y, bob.transform.position.z - 0.01f);
		}

	}

	void eatBob()
	{
		graphix.gameObject.SetActive(false);
		// Graphics stay hidden for 2 seconds after Bob is flagged as eaten, then afterAttack shows
		// them again.
		bob.eatedByWasp();
		bob.isEatedByBumblbee = true;
		Invoke("afterAttack", 2);
	}

	void afterAttack()
	{
		graphix.gameObject.SetActive(true);
		setState("after_attack", false);
		graphix.state.Complete += final;
	}

	void final(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= final;
		setState("final");
	}

	public override void addEventsToNotificationCenter()
	{
	}

	protected override void onTriggerEnter2D(Collider2D collider)
	{
	}

	protected override void onTriggerExit2D(Collider2D collider)
	{
	}

	protected override void checkForEveryPoint()
	{
		// Turns whenever the next point lies on the side the bee is not facing: an unreversed bee
		// turns for a point to its right, a reversed one for a point to its left.
		if (((Vector3)nextPoint["point"]).x > transform.position.x && !isReversed
				|| ((Vector3)nextPoint["point"]).x < transform.position.x && isReversed)
			toReverse();
	}

	protected override void checkAfterTheEndOfMove()
	{
		if (toRemoveOnEndPath)
		{
			if (onRemoveOnEndPath != null)
				onRemoveOnEndPath(this);
			Destroy(transform.parent.gameObject);
		}
		// At either end of the path, circle mode sets currentPoint to -1 or points.Count depending
		// on ray, toggles ray, and moves again at once; otherwise the bee waits pointPause seconds
		// before startMove.
		if (currentPoint == points.Count - 1 || currentPoint == 0)
		{
			if (isMoveOnCircle)
			{
				if (ray == "front")
				{
					currentPoint = -1;
					ray = "back";
				}
				else
				{
					currentPoint = points.Count;
					ray = "front";
				}
				toMove();
			}
			else
				Invoke("startMove", pointPause);
		}
	}

	void startMove()
	{
		toMove();
	}

	void toReverse()
	{
		// isHard restarts "turn" even if it is already playing; the actual flip waits until it
		// completes.
		setState("turn", false, true);
		graphix.state.Complete += reverseInIsCompleted;
	}

	void reverseInIsCompleted(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		isReversed = !isReversed;
		graphix.skeleton.flipX = isReversed;
		graphix.state.Complete -= reverseInIsCompleted;
		setState("rightabout", false);
		graphix.state.Complete += reverseOutIsCompleted;
	}

	void reverseOutIsCompleted(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= reverseOutIsCompleted;
		setState("fly");
	}

	public void fire()
	{
		bobDetector.onColliderEnter_evnt -= onColliderEnter;
		StopCoroutine("movePlatform");
		CancelInvoke("startMove");
		transform.FindChild("colliders").rigidbody2D.velocity = Vector2.zero;

		PlaySound("Bumblebee_Burn");

		setState("fire", false);
		bobDetector.gameObject.SetActive(false);
		graphix.state.End += remove;
	}

	void remove(Spine.AnimationState state, int trackIndex)
	{
		graphix.state.End -= remove;
		Destroy(gameObject);
	}

	/// <summary>
	/// Skips the change if the same animation is already set, unless isHard is true. The graphics
	/// are deactivated during the swap, the skin is reapplied, and flipX is saved and restored
	/// around Reset so the facing survives the rebuild.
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
	/// Writes the head and cover attachment names into the skeleton data from
	/// Game.getI.currentSkin; any skin other than "default" or "easy" is appended to both path
	/// prefixes.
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
}
