/*
 * A ghost stays hidden until a level notification arrives, then appears, turns toward the hero if
 * needed and flies to the hero to eat it, unless the player touches it first. Control passes
 * through appearance, the ghostIsVisible Complete handler, an optional turn chain and the goToBob
 * coroutine, which ends in eatBob. The touch zone is enabled only after the appear animation, and
 * kill sets isDead so a finished flight does not eat. A separate clock object beside the ghost is
 * animated alongside it.
 */
using UnityEngine;
using System.Collections;
using Spine;

public class LevelGhost : LevelObject{
	public bool isReversed;
	public float speed = 5f;
	/// <summary>
	/// EVENT_TO_APPEREANCE and EVENT_IS_SHOWED share the value 0 because they index separate
	/// arrays, ownEvents and sendEvents, so they never collide.
	/// </summary>
	public const int EVENT_TO_APPEREANCE = 0;
	public const int EVENT_IS_SHOWED = 0;
	public const int EVENT_IS_HIDDEN = 1;
	public float delayForLevelFail = 4f;
	 
	private SkeletonAnimation graphix;
	private SkeletonAnimation clock;
	private Vector3 targetPoint;
	private BobController bob;
	private tk2dUIItem touchZone;
	/// <summary>
	/// Set by kill and checked when goToBob arrives, so a ghost touched mid-flight does not eat.
	/// </summary>
	private bool isDead;
	private int count;

	/// <summary>
	/// The ghost starts invisible and untouchable. The clock is found under a sibling named "Ghost
	/// Clock(Clone)".
	/// </summary>
	public override void configurate(){
		base.configurate();
        graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
        graphix.skeleton.flipX = isReversed;
        graphix.gameObject.SetActive(false);
        touchZone = transform.FindChild("touch_zone").GetComponent<tk2dUIItem>();
        touchZone.OnDown += kill;
        touchZone.gameObject.SetActive(false);
        clock = transform.parent.FindChild("Ghost Clock(Clone)").FindChild("graphics").GetComponent<SkeletonAnimation>();
	}

	/// <summary>
	/// Subscribes appearance only when the level item enables that own-event slot;
	/// removeEventsFromNotificationCenter mirrors the same check.
	/// </summary>
	public override void addEventsToNotificationCenter(){
        base.addEventsToNotificationCenter();
        if(levelItem.ownEventsEnable[EVENT_TO_APPEREANCE]){
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_APPEREANCE], appearance);
        }
	}

	protected override void removeEventsFromNotificationCenter(){
        base.removeEventsFromNotificationCenter();
        if(levelItem.ownEventsEnable[EVENT_TO_APPEREANCE]){
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_APPEREANCE], appearance);
        }
	}

	/// <summary>
	/// Pulls the ghost to z -2.5 and forces "appears" to replay even if it is already set, while
	/// the clock plays its one-shot "cast_off".
	/// </summary>
	void appearance(object sender_in){
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -2.5f);
		graphix.gameObject.SetActive(true);
		setState("appears", false, true);
        clock.loop = false;
        clock.AnimationName = "cast_off";
        clock.Reset();
		graphix.state.Complete += ghostIsVisible;
		PlaySound("Ghost_Incoming");
	}

	/// <summary>
	/// Once fully visible the ghost becomes touchable, finds the hero by the name "bob", and the
	/// clock returns to its static loop 2 s later.
	/// </summary>
	void ghostIsVisible(Spine.AnimationState state, int trackIndex, int loopCount){
		Invoke("clockToStatic", 2f);
		touchZone.gameObject.SetActive(true);
		graphix.state.Complete -= ghostIsVisible;
		bob = GameObject.Find("bob").GetComponent<BobController>();
		if(levelItem.sendEventsEnable[EVENT_IS_SHOWED]){
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_SHOWED], this);
		}
		// A ghost turns first when the hero is behind it: to the right of one facing left, or to
		// the left of a reversed one facing right.
		if(transform.position.x < bob.transform.position.x && !isReversed || transform.position.x > bob.transform.position.x && isReversed){
			toReverse();
		}else{
			setState("flies", true);
			StartCoroutine("goToBob");
		}
	}

	void clockToStatic(){
        clock.loop = true;
        clock.AnimationName = "statics";
        clock.Reset();
	}

	void toReverse(){
		setState("turn", false, true);
		graphix.state.Complete += reverseInIsCompleted;
	}

	/// <summary>
	/// The flip happens between "turn" and "rightabout", so the second half of the turn plays with
	/// the new facing.
	/// </summary>
	void reverseInIsCompleted(Spine.AnimationState state, int trackIndex, int loopCount){
		isReversed = !isReversed;
		graphix.skeleton.flipX = isReversed;
		graphix.state.Complete -= reverseInIsCompleted;
		setState("rightabout", false);
		graphix.state.Complete += reverseOutIsCompleted;
	}

	void reverseOutIsCompleted(Spine.AnimationState state, int trackIndex, int loopCount){
		graphix.state.Complete -= reverseOutIsCompleted;
		setState("flies");
		StartCoroutine("goToBob");
	}

	IEnumerator goToBob(){
		// Stops only when both x and y match; the target starts at the hero and updates every
		// frame so it tracks a moving hero.
		targetPoint = new Vector3(bob.transform.position.x, bob.transform.position.y, transform.position.z);
		while(transform.position.x != targetPoint.x || transform.position.y != targetPoint.y){
			transform.position = Vector3.MoveTowards(transform.position, targetPoint, Time.deltaTime * speed);
			targetPoint = new Vector3(bob.transform.position.x, bob.transform.position.y, transform.position.z);
			yield return Time.deltaTime;
		}
		// If the hero has already failed or the ghost was touched during the flight, the ghost
		// stops without eating.
		if(!bob.isFailed && !isDead){
			eatBob();
		}
	}

	/// <summary>
	/// The ghost copies the hero's flip so the grab animation faces the same way as the hero it
	/// replaces.
	/// </summary>
	void eatBob(){
		Destroy(touchZone.gameObject);

		PlaySound("Ghost_Eats");

		graphix.gameObject.SetActive(false);
		graphix.skeleton.flipX = bob.isFlipped;
		graphix.gameObject.SetActive(true);
		setState("grabbed_bob", false);
		graphix.state.Complete += eatedBob;
		removeBob();
	}

	void eatedBob(Spine.AnimationState state, int trackIndex, int loopCount){
		graphix.state.Complete -= eatedBob;
		setState("full_after_grabbed");
	}

	void removeBob(){
		bob.levelFailed(delayForLevelFail);
		bob.gameObject.SetActive(false);
	}

	/// <summary>
	/// The achievement counter advances only on this ghost's first kill. The touch zone is
	/// destroyed so a second touch cannot run kill again.
	/// </summary>
	void kill(){
		PlaySound("Ghost_Dead");
		if(levelItem.sendEventsEnable[EVENT_IS_HIDDEN]){
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_HIDDEN], this);
		}
        count++;
        if (count == 1)
        {
            AchievementsManager.instance.ToCountToAchievements("Ghosts_30_Times");
        }
		isDead = true;
		Destroy(touchZone.gameObject);
		setState("disappears", false, false);
		graphix.state.Complete += killed;
	}

	void killed(Spine.AnimationState state, int trackIndex, int loopCount){
		graphix.state.Complete -= killed;
		Destroy(gameObject);
	}

	/// <summary>
	/// Like the frog's version, but it saves flipX before Reset and restores it afterwards so the
	/// ghost keeps its facing across animations.
	/// </summary>
	public void setState(string name_in, bool isLoop_in = true, bool isHard = false){
		if(graphix.AnimationName == name_in && !isHard){
			return;
		}
        graphix.gameObject.SetActive(false);
        checkSkin();
        bool isReverse = graphix.skeleton.flipX;
        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        graphix.Reset();
        graphix.skeleton.flipX = isReverse;
        graphix.gameObject.SetActive(true);
	}

	void checkSkin(){
		if(Game.getI.currentSkin == "default"){
            graphix.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
            graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
		}else if(Game.getI.currentSkin == "easy"){
            graphix.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
            graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
        }else{
			graphix.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_" + Game.getI.currentSkin;
			graphix.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_" + Game.getI.currentSkin;
		}
	}

	public float getDelayForLevelFail(){
		return delayForLevelFail;
	}

	public void setDelayForLevelFail(float value){
		delayForLevelFail = value;
	}
}
