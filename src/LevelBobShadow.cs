/*
 * A shadow copy of Bob that mirrors BobController through its stop, reverse and fail events.
 * configurate keeps physics frozen until appears runs, which happens after timeForAppear on a
 * first entry and at once on a reload. Update sets the "main" body's angular velocity every frame
 * from forceMode (direction), stopModificator (0 halts, 1 rolls) and forceScale. Turns, hiding and
 * climbing are Spine animations chained through Complete handlers.
 */
using UnityEngine;

public class LevelBobShadow : LevelObject {
	
	public const int EVENT_TO_REVERSE = 0;
	
	public override void configurate () {
		base.configurate ();
		
		bob = transform.FindChild("bob_skeleton_animation").GetComponent<SkeletonAnimation>();
		circle = transform.FindChild("physics_states").FindChild("main").GetComponent<Rigidbody2D>();
		papaBob = GameObject.Find("bob").GetComponent<BobController>();
		
		// -1 rolls for an unflipped Bob and 1 for a flipped one; toReverse and stop keep this
		// mapping.
		forceMode = -1;
		physicsStatesContainer = transform.FindChild("physics_states");
		stopModificator = 1;
		isFlipped = papaBob.isFlipped;
		
		if(isFlipped) {
			forceMode = 1;
			bob.skeleton.FlipX = isFlipped;
		}
		
		papaBob.toSwitchStop_evnt += stop;
		papaBob.toReverse_evnt += toReverse;
		papaBob.onFail_evnt += onFail;
		
		rigidbody2D.isKinematic = true;
		bob.enabled = false;
		
		if(LevelParams.getInstance().bobBeginOnEnter && !GlobalScenesManager.instance.isReloaded)
		{
			Invoke("appears", timeForAppear);
		}
		else
		{
			appears();
		}
	}
	
	private void appears()
	{
		isHere = true;
		rigidbody2D.isKinematic = false;
		bob.enabled = true;
		stopModificator = 0;
		changeState("appears", false);
		// go has default parameters, so it serves both as this Complete handler and as a direct
		// call.
		bob.state.Complete += go;
	}
	
	private void Update() {
		updateJointVelocity();
	}
	
	#region FOR ME
	
	private SkeletonAnimation bob;
	private Rigidbody2D circle;
	private int forceMode;
	private BobController papaBob;
	
	private void updateJointVelocity() {
		// For example, forceMode -1, stopModificator 1 and forceScale 1.5 give -150 degrees per
		// second; any stop sets stopModificator to 0 and the wheel freezes.
		circle.angularVelocity = 100 * forceMode * stopModificator * forceScale;
	}
		
	public void go(Spine.AnimationState state = null, int trackIndex = 0, int loopCount = 0) {
		stopModificator = 1;
		isFlipped = papaBob.isFlipped;
		forceMode = papaBob.forceMode;
		
		bob.loop = true;
		changeState("go", true);
		resetAnimation();
		isStopped = false;
	}
	
	private void run() {
		bob.loop = true;
		changeState("runs", true);
		resetAnimation();
	}
	
	#region SYNCHRONIZATION
	
	
	private void toReverse(object sender_in) {
		if(!isHere) {
			return;
		}
		// Reverses arriving during a turn are dropped, which keeps isFlipped and the skeleton flip
		// toggling in step.
		if(bob.AnimationName == "turn" || bob.AnimationName == "turn_in_sink" || bob.AnimationName == "rightabout" || bob.AnimationName == "rightabout_in_sink") {
			return;
		}
		isFlipped = !isFlipped;
		forceMode = (isFlipped) ? 1 : -1;
		isFast = false;
		reverse();
	}
	
	
	private void reverse() {
		stopModificator = 0;
		bob.loop = false;
		if(isStopped) {
			changeState("turn_in_sink", false);
		} else {
			changeState("turn", false);
		}
		
		resetAnimation();
		bob.state.Complete += reverseInComplete;
	}
	
	private void reverseInComplete(Spine.AnimationState state, int trackIndex, int loopCount) {
		if(isStopped) {
			changeState("rightabout_in_sink", false);
		} else {
			changeState("rightabout", false);
		}
		
		resetAnimation();
		// The visible flip happens between the two turn stages. resetAnimation above keeps the old
		// flip, so this toggle is the one that shows.
		bob.skeleton.FlipX = !bob.skeleton.FlipX;
		bob.state.Complete -= reverseInComplete;
		bob.state.Complete += reverseOutComplete;
	}
	
	private void reverseOutComplete(Spine.AnimationState state, int trackIndex, int loopCount) {
		bob.state.Complete -= reverseOutComplete;
		
		// If stop() was called during the turn, Bob stays hidden; otherwise he rolls again on the
		// main body.
		if(!isStopped) {
			go();
			changePhysicsState("main");
		}
	}
	
	public void changeState(string animationName_in, bool isLoop_in = false) {
		bob.loop = isLoop_in;
		bob.AnimationName = animationName_in;
		resetAnimation();
	}
	
	/// <summary>
	/// Reset rebuilds the skeleton state, so the flip is saved before and restored after.
	/// </summary>
	private void resetAnimation() {
		bob.enabled = false;
		bool lastSkletonFlip = bob.skeleton.FlipX;
		bob.Reset();
		bob.skeleton.FlipX = lastSkletonFlip;
		bob.enabled = true;
	}
	
	private bool isStopped;
	private bool isFast;
	private bool isFlipped;
	private bool isHere = false; 
	
	/// <summary>
	/// Each call toggles. The first call plays "hiding" and switches physics to "idle". The second
	/// plays "climbs" and, when it completes, afterUnstop restores "main" and rolling.
	/// </summary>
	public void stop(BobController papaBob_in) {
		if(!isHere) {
			return;
		}
		
		if(!isStopped) {
			stopModificator = 0;
			isFast = false;
			forceMode = (isFlipped) ? 1 : -1;
			
			bob.loop = false;
			changeState("hiding", false);
			bob.state.Complete += stopped;
			isStopped = true;
			
			changePhysicsState("idle");
		} else {
			changeState("climbs", false);
			bob.state.Complete += afterUnstop;
			isStopped = false;
		}
	}
	
	private void stopped(Spine.AnimationState state, int trackIndex, int loopCount) {
		
	}
	
	private Transform physicsStatesContainer;
	
	/// <summary>
	/// Freezes and deactivates every physics child, then enables only the named one. A child with
	/// that name must exist.
	/// </summary>
	private void changePhysicsState(string stateName_in) {
		for(int i = 0; i < physicsStatesContainer.childCount; i++) {
			physicsStatesContainer.GetChild(i).rigidbody2D.isKinematic = true;
			physicsStatesContainer.GetChild(i).gameObject.SetActive(false);
		}
		physicsStatesContainer.FindChild(stateName_in).gameObject.SetActive(true);
		physicsStatesContainer.FindChild(stateName_in).rigidbody2D.isKinematic = false;
	}
	
	private void afterUnstop(Spine.AnimationState state, int trackIndex, int loopCount) {
		changePhysicsState("main");
		go();
		bob.state.Complete -= afterUnstop;
		stopModificator = 1;
	}
	
	private int stopModificator = 1;
	private float forceScale = 1.5f;
	/// <summary>
	/// Halts the wheel and plays "disappears"; nothing further is chained.
	/// </summary>
	private void onFail(object sender_in = null) {
		if(!isHere) {
			return;
		}
		stopModificator = 0;
		changeState("disappears", false);
	}
	
	#endregion
	public float timeForAppear = 1.0f;
	#endregion
}
