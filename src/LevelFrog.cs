/*
 * A walking enemy that patrols sideways and eats the hero when the hero's sensor touches it, which
 * fails the level. Movement is driven by a chain of Spine Complete handlers, each of which
 * unsubscribes itself and subscribes the next. The chain runs sitting, beginToGo, go (a looping
 * jump), checkForReverse, reverse, goAfterReverse, then go again. Every frame the body's velocity
 * is rebuilt from speed, a ±1 direction and a 0/1 gate set by animation events, so the frog moves
 * only during part of each jump. configurate must run first because it finds the child objects
 * that every other method uses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;

public class LevelFrog : LevelObject, ILevelEnemy{
	/// <summary>
	/// Horizontal speed in units per second, applied in updateJointVelocity together with forceMode
	/// and stopModificator.
	/// </summary>
	public float speed = 150.0f;
	[HideInInspector]public SkeletonAnimation graphics;
	[HideInInspector]public ColliderExtension sensor;
	[HideInInspector]public Rigidbody2D circle;
	public bool isSleep;
	public bool isFootbal;
	/// <summary>
	/// Facing: true gives the graphics an x-scale of 1 and forceMode 1, which drives the body left;
	/// false gives scale -1 and a rightward drive.
	/// </summary>
	[SerializeField][HideInInspector]public bool isReverse;
	public bool isCheff;
	public bool fallInPortal;
	public float delayForLevelFail = 4f;

	/// <summary>
	/// Direction sign, ±1 once beginToGo has run. It stays 0 before that, so the frog does not
	/// drift.
	/// </summary>
	private int forceMode;
	/// <summary>
	/// Movement gate of 0 or 1, switched by events in the jump animation and zeroed whenever the
	/// frog should stand still.
	/// </summary>
	private int stopModificator;
	/// <summary>
	/// Set by a frog_trigger contact and consumed by checkForReverse when the current jump loop
	/// ends.
	/// </summary>
	private bool mustReverse;
	/// <summary>
	/// The last frog_trigger hit. Entering it again is ignored, so one trigger cannot turn the frog
	/// twice in a row.
	/// </summary>
	private Collider2D lastCollider;
	/// <summary>
	/// Once set by eating or being crushed, updateJointVelocity stops writing the velocity.
	/// </summary>
	private bool isLocked;
	private BobController bob;
	/// <summary>
	/// Times the hero has been eaten. The achievement and removeBob run only on the first.
	/// </summary>
	private int count;
    private static Dictionary<string, int> es;
    

	public SkeletonAnimation graphix{
		get{ return graphics; }
	}

	/// <summary>
	/// Only the plain walking variant subscribes beginToGo. Sleeping, football and cook frogs stay
	/// put until another call, such as AfterSleepToGo, starts them.
	/// </summary>
	public override void configurate(){
		base.configurate();
		graphics = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		sensor = transform.FindChild("sensor").GetComponent<ColliderExtension>();
		circle = transform.FindChild("circle").rigidbody2D;
		sensor.onColliderEnter_evnt += onColliderEnter;
		int n = isReverse ? 1 : -1;
		graphix.transform.localScale = new Vector3(n, 1f, 1f);
		if(isSleep){
			changeState("sleeps");
		}else{
			if(isFootbal){
	            changeState("statics");
			}else if(isCheff){
				changeState("cook");
			}else{
				changeState("sitting_on_the_ground");
				graphics.state.Complete += beginToGo;
			}
		}

		// A sibling fall trigger, when the level has one, is wired to fall.
		if(transform.parent.FindChild("trigger_fall(Clone)") != null){
			transform.parent.FindChild("trigger_fall(Clone)").GetComponent<LevelTrigger>().onColliderEnter_evnt += fall;
		}
	}

	/// <summary>
	/// Runs when the sitting animation completes. It takes its direction from the current facing,
	/// then starts jumping.
	/// </summary>
	void beginToGo(Spine.AnimationState state, int trackIndex, int loopCount){
		graphics.state.Complete -= beginToGo;
		forceMode = isReverse ? 1 : -1;
		go();
	}

	public void AfterSleepToGo(){
		isSleep = false;
		PlaySound("Frog_Aborigenes");
		changeState("sitting_on_the_ground");
		graphics.state.Complete += beginToGo;
	}

	/// <summary>
	/// Cancels the movement gate and makes the body kinematic, then switches to the looping cry
	/// once the one-shot transition completes.
	/// </summary>
	public void Crying(){
		isSleep = true;
		PlaySound("Frog_Sad");
		stopModificator = 0;
		changeState("transition_to_cry", false);
		gameObject.rigidbody2D.isKinematic = true;
		graphics.state.Complete += loopCrying;
	}

	void loopCrying(Spine.AnimationState state, int trackIndex, int loopCount){
		graphics.state.Complete -= loopCrying;
		changeState("crying");
	}

	void go(){
		changeState("jumping");
		graphics.state.Event += graphicsEvent;
		graphics.state.Complete += checkForReverse;
	}

	/// <summary>
	/// Events in the jump animation open the gate on "move forward" and close it on "in_place", so
	/// the body moves only during that stretch of each jump.
	/// </summary>
	void graphicsEvent(Spine.AnimationState state, int trackIndex, Spine.Event e){
		switch(e.ToString()){
			case "move forward":
				stopModificator = 1;
				break;
			case "in_place":
				stopModificator = 0;
				break;
		}
	}

	/// <summary>
	/// Called at the end of every jump loop. Unless a reverse is pending, it does nothing and the
	/// jump keeps looping.
	/// </summary>
	void checkForReverse(Spine.AnimationState state, int trackIndex, int loopCount){
		if(mustReverse){
			graphics.state.Complete -= checkForReverse;
			changeState("sitting_on_the_ground");
			graphics.state.Complete += reverse;
		}
	}

	/// <summary>
	/// Flips facing, graphics scale and forceMode together so the sprite and the velocity sign stay
	/// in step. For example, forceMode -1 becomes 1.
	/// </summary>
	void reverse(Spine.AnimationState state, int trackIndex, int loopCount){
		graphics.state.Complete -= reverse;
		stopModificator = 0;
		graphics.loop = false;
		changeState("rightabout", false);
		graphics.state.Complete += goAfterReverse;
		mustReverse = false;
		isReverse = !isReverse;
		int n = isReverse ? 1 : -1;
		graphix.transform.localScale = new Vector3(n, 1f, 1f);
		forceMode = -forceMode;
	}

	void goAfterReverse(Spine.AnimationState state, int trackIndex, int loopCount){
		graphics.state.Complete -= goAfterReverse;
		go();
	}

	void Update(){
		if(!isSleep || !isCheff){
			updateJointVelocity();
		}
	}

	/// <summary>
	/// Velocity x is -speed × forceMode × stopModificator. With speed 150, forceMode -1 and the
	/// gate at 1 it is 150 (rightward); with the gate at 0 it is 0. Vertical velocity is always
	/// overwritten with 0.
	/// </summary>
	void updateJointVelocity(){
		if(!isLocked && circle != null){
    	    circle.velocity = new Vector2(-speed * forceMode * stopModificator, 0);
		}
	}

	/// <summary>
	/// Checks run in order: the hero's sensor starts eating, a frog_trigger schedules a turn, and a
	/// collider under a "Present" object crushes the frog.
	/// </summary>
	void onColliderEnter(Collider2D collider_in){
		if(collider_in == lastCollider){
			return;
		}

		// Every walking-chain handler is removed so that no later Complete restarts movement
		// during the meal. Destroying the hero's rigidbody lets moveBob place the hero directly.
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob"){
			rigidbody2D.isKinematic = true;
			graphics.state.Event -= graphicsEvent;
			graphics.state.Complete -= checkForReverse;
			graphics.state.Complete -= goAfterReverse;
			graphics.state.Complete -= reverse;
			stopModificator = 0;
			isLocked = true;
			bob = collider_in.transform.parent.GetComponent<BobController>();
			Destroy(bob.GetComponent<Rigidbody2D>());
			PlaySound("Frog_Bellowing");
			// A sleeping frog first plays "wakes" and reaches prepareToEat through its Complete
			// event; an awake one goes straight there.
			if(isSleep){
				changeState("wakes", false);
				graphics.state.Complete += prepareToEat;
			}else{
				prepareToEat(null, 0, 0);
			}

			return;
		}

		if(collider_in.name.Contains("frog_trigger")){
			mustReverse = true;
			lastCollider = collider_in;
			return;
		}

		if(collider_in.transform.parent.parent.name == "Present"){
			deathByPresent(collider_in.transform.parent.parent.gameObject);
		}
	}

	/// <summary>
	/// Default arguments let this run both as a direct call and as a Complete handler. If the hero
	/// is on the side the frog is not facing, the frog turns first and moveBob starts after the
	/// turn.
	/// </summary>
	void prepareToEat(Spine.AnimationState state = null, int trackIndex = 0, int loopCount = 0){
		if(isSleep){
			graphics.state.Complete -= prepareToEat;
		}
		if((bob.transform.position.x < transform.position.x) != isReverse){
			Debug.Log(isReverse);
			changeState("rightabout", false);
			graphics.state.Complete += afterReverseForEat;
			isReverse = !isReverse;
			int n = isReverse ? 1 : -1;
			graphix.transform.localScale = new Vector3(n, 1f, 1f);
		}else{
			StartCoroutine("moveBob");
		}
	}

	void afterReverseForEat(Spine.AnimationState state, int trackIndex, int loopCount){
		StartCoroutine("moveBob");
		graphics.state.Complete -= afterReverseForEat;
	}

	/// <summary>
	/// Pulls the hero at 3 units per second to a point one unit in front of the frog, at the frog's
	/// height and the hero's z, then eats. The exact equality check ends the loop because
	/// MoveTowards returns the target itself once it is within reach.
	/// </summary>
	IEnumerator moveBob(){
		checkForSnow();
		float targetMod = 1f;
		if(bob.transform.position.x < transform.position.x){
			targetMod = -targetMod;
		}
		Vector3 targetPoint = new Vector3(transform.position.x + targetMod, transform.position.y, bob.transform.position.z);
		PlaySound("Frog_Champing");
		while(true){
			bob.transform.position = Vector3.MoveTowards(bob.transform.position, targetPoint, Time.deltaTime * 3f);
			if(bob.transform.position == targetPoint){
				break;
			}
			yield return Time.deltaTime;
		}
		eatBob();
	}

	/// <summary>
	/// When the scene has a "Frog Snow" object, it is triggered as if clicked.
	/// </summary>
	void checkForSnow(){
		if(GameObject.Find("Frog Snow") != null){
			GameObject.Find("Frog Snow").GetComponent<LevelInteractiveAnimation>().onMouseDown();
		}
	}

	/// <summary>
	/// Deactivating the graphics, calling Reset and reactivating them replays the grab animation
	/// from its first frame.
	/// </summary>
	void eatBob(){
		graphics.loop = false;
		changeState("grabbed_bob", false);
		count++;
		if(count == 1){
			AchievementsManager.instance.CounterToAchievements("Frog_1_Times");
			removeBob();
		}
		graphix.gameObject.SetActive(false);
		graphix.Reset();
		graphix.gameObject.SetActive(true);
		graphics.state.Complete += onEatBobComplete;
	}

	void onEatBobComplete(Spine.AnimationState state, int trackIndex, int loopCount){
		graphics.state.Complete -= onEatBobComplete;
		changeState("chews");
	}

	void removeBob(){
		bob.levelFailed(delayForLevelFail);
		bob.gameObject.SetActive(false);
	}

	/// <summary>
	/// Takes the frog out of physics by destroying its circle, body, sensor and box collider, and
	/// gives the present a small upward impulse.
	/// </summary>
	void deathByPresent(GameObject present){
		isLocked = true;
		changeState("pressed_down", false);
		Destroy(circle.gameObject);
		Destroy(rigidbody2D);
		Destroy(sensor.gameObject);
		Destroy(GetComponent<BoxCollider2D>());
		present.rigidbody2D.addForce(new Vector2(0f, 0.0008f), ForceMode.Impulse);
	}

	void changeState(string name_in, bool isLooped_in = true){
		setState(name_in, isLooped_in);
	}

	/// <summary>
	/// Skips a request for the animation already playing unless isHard is set. The object is
	/// deactivated while the skin, loop flag and name change, so the new animation starts from its
	/// beginning.
	/// </summary>
	public void setState(string name_in, bool isLoop_in = true, bool isHard = false){
		if(graphix.AnimationName == name_in && !isHard){
			return;
		}
        graphix.gameObject.SetActive(false);
        checkSkin();
        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        graphix.Reset();
        graphix.gameObject.SetActive(true);
	}

	/// <summary>
	/// Writes head and cover attachment names into the shared skeleton data by skin. "default"
	/// clears the head, and any other skin, such as "ball", builds "parts/bob/skin/head/head_ball".
	/// </summary>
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

	/// <summary>
	/// Reacts only to the frog's own circle collider. It unsubscribes first so it runs once, then
	/// turns off physics and the sensor while the fall animation plays.
	/// </summary>
	public void fall(Collider2D collider_in){
		if(collider_in == circle.collider2D){
			transform.parent.FindChild("trigger_fall(Clone)").GetComponent<LevelTrigger>().onColliderEnter_evnt -= fall;
			changeState(fallInPortal ? "falls2_instead_portal" : "falls", false);
			rigidbody2D.isKinematic = true;
			sensor.onColliderEnter_evnt -= onColliderEnter;
			circle.gameObject.SetActive(false);
			collider2D.enabled = false;
			PlaySound("Frog_IsFalling");
		}
	}

	public void fire(){
		Destroy(circle.gameObject);
		Destroy(sensor.gameObject);
		GetComponent<BoxCollider2D>().enabled = false;
		PlaySound("Frog_Burn");
		changeState("fire", false);
		rigidbody2D.isKinematic = true;
		sensor.onColliderEnter_evnt -= onColliderEnter;
		collider2D.enabled = false;
	}

	/// <summary>
	/// Same teardown as fire, followed by a one-shot transition into the looping football
	/// animation.
	/// </summary>
	public void fall_willson(){
		Destroy(circle.gameObject);
		Destroy(sensor.gameObject);
		GetComponent<BoxCollider2D>().enabled = false;
		rigidbody2D.isKinematic = true;
		sensor.onColliderEnter_evnt -= onColliderEnter;
		collider2D.enabled = false;
		setState("transition_in_playing_football", false);
		graphix.state.Complete += completeTransition;
	}

	void completeTransition(Spine.AnimationState state, int trackIndex, int loopCount){
		graphix.state.Complete -= completeTransition;
		setState("playing_football");
		Invoke("unlockAchievements", 0.5f);
	}

	/// <summary>
	/// The achievement is granted only while the saved skin is "ball"; it is checked half a second
	/// after the football loop starts.
	/// </summary>
	void unlockAchievements(){
        if (SavesManager.getI.getCurrentSkin() == "ball")
        {
            AchievementsManager.instance.achievementUnlocked("Frog_Football");
        }
	}

	public float getDelayForLevelFail(){
		return delayForLevelFail;
	}

	public void setDelayForLevelFail(float value){
		delayForLevelFail = value;
	}
}
