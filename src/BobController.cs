/*
 * Drives the player character Bob through a level. It turns touch input and notification-center
 * events into animation and physics changes, reads Spine animation settings from an XML resource,
 * and switches between child physics bodies under physics_states. Movement comes from Update,
 * which spins the "main" body at a speed set by forceMode × stopModificator × forceScale, so most
 * actions just set those two fields and an animation. Multi-step actions such as turning, hiding,
 * bubbles and bobofly conversion chain through Spine Complete or End handlers, and isBlocked holds
 * off input until a chain is done. configurate must run first, because it finds the child
 * components and builds the animation table that changeState reads.
 */
using UnityEngine;
using System.Collections;
using System.Xml;

using System;

using System.Collections.Generic;

using Spine;



public class BobController : LevelObject {
	
	/// <summary>
	/// Indices into levelItem.ownEvents; addEventsToNotificationCenter subscribes these three event
	/// names to toReverse, toSwitchFast and fall.
	/// </summary>
	public const int EVENT_TO_REVERSE					= 0;
	public const int EVENT_TO_SWITCH_FAST				= 1;
	public const int EVENT_TO_FALL						= 2;

	/// <summary>
	/// Indices into levelItem.sendEvents and sendEventsEnable. The first is posted when a hide
	/// finishes (stopped), the second when an unhide finishes (afterUnstop).
	/// </summary>
	public const int EVENT_IS_STOPPED					= 0;
	public const int EVENT_IS_UNSTOPPED					= 1;
	
	
	
	/// <summary>
	/// Multiplier on the wheel spin that updateJointVelocity sets each frame.
	/// </summary>
	public float forceScale = 1f;
	
	[HideInInspector]
	public SkeletonAnimation bob;
	
	[HideInInspector]
	public Rigidbody2D circle;
	
	[HideInInspector]
	public UI_TouchClickZone touchItemUtil;
	

	/// <summary>
	/// Indexed by the "source" value from the XML config, which is a position in
	/// unicalAnimsSourcesNames, so the order of this array must match those names; hideBittenAnim
	/// reads index 3 directly.
	/// </summary>
	public SkeletonDataAsset[] unicalAnimsSources = new SkeletonDataAsset[] { };
	
	/// <summary>
	/// createAnimsConfigs turns each XML source name into its index here through IndexOf, which
	/// gives -1 for a name not in the list.
	/// </summary>
	private string[] unicalAnimsSourcesNames = new string[] { "main", "in_bubble", "burns", "bitten", "cloud", "falls", "fly", "eagle", "bed" };

	public int numOfCrocodiles;
	
	/// <summary>
	/// The sign gives direction and the size gives speed: negative when not flipped, positive when
	/// flipped, ±1 to walk and ±2 to run.
	/// </summary>
	public int forceMode;
	public bool isFlipped;
	
	/// <summary>
	/// A 0 or 1 factor in the spin. Setting it to 0 halts rolling while forceMode keeps its value,
	/// as happens while hiding, turning or entering a bubble.
	/// </summary>
	public int stopModificator = 1;
	
	/// <summary>
	/// While true, Update drives the "bubble" body with inBubbleSpeed instead of spinning, and most
	/// input handlers return early.
	/// </summary>
	public bool isInBubble = false;
	public Vector2 inBubbleSpeed = new Vector2(0, 1);
	
	/// <summary>
	/// Set only through changeIsBlocked, which keeps the cursor in step. While true, stop,
	/// toReverse, toSwitchFast, inSand and inWater do nothing.
	/// </summary>
	public bool isBlocked = false;
	[HideInInspector]
	public bool isBobInExit = false;
	
	private string currentSkin = string.Empty;
	[HideInInspector]
	public string specialSkin = string.Empty;
	
	/// <summary>
	/// Its OnDown calls stop. Its BoxCollider is resized for each physics state and for bobofly
	/// mode.
	/// </summary>
	private tk2dUIItem touchZone;
	
	public bool isStopped = false;
	private bool isFast = false;
	

	/// <summary>
	/// True while Bob comes in from a door or walks into the exit; toReverse and toSwitchFast
	/// ignore input then.
	/// </summary>
	private bool isNearDoor;
	
	[HideInInspector]
	public Transform physicsStatesContainer;
	
	[HideInInspector]
	public bool isEatedByBumblbee = false;
	
	/// <summary>
	/// Index into unicalAnimsSources of the asset now on the skeleton. It starts at 0, so a
	/// source-0 animation keeps the current asset.
	/// </summary>
	private int currentAnimationSource = 0;
	
	
	/// <summary>
	/// Maps each animation name to a Hashtable holding "source" (int) and "is_loop" (bool).
	/// </summary>
	private Hashtable animsConfig;

	
	public bool isFailed = false;
	
	[HideInInspector]
	public bool isFly = false;
	[HideInInspector]
	public LevelBobFly bobFly;
	
	public string specialStartAnim = string.Empty;
	
	private SkeletonAnimation waspBobAnimation;
	
	
	
	/// <summary>
	/// Once set, eatedByWasp and fire return at once.
	/// </summary>
	private bool isEatedByWasp = false;
	
	public event Action<BobController>	onBobFlip_evnt;
	public event Action<BobController>	toReverse_evnt;
	public event Action<BobController>	toSwitchStop_evnt;
	public event Action<BobController>	onFail_evnt;
	

	
	/// <summary>
	/// Finds child components, hooks touch input and builds the animation table. It then places Bob
	/// at the "enter" door when LevelParams says he begins on enter, or keeps him where he stands,
	/// and afterwards calls base.configurate and starts the first animation.
	/// </summary>
	public override void configurate() {
		bob = transform.FindChild("bob_skeleton_animation").GetComponent<SkeletonAnimation>();
		circle = transform.FindChild("physics_states").FindChild("main").GetComponent<Rigidbody2D>();
		touchItemUtil = transform.FindChild("touch_zone").GetComponent<UI_TouchClickZone>();
		bobFly = gameObject.GetComponent<LevelBobFly>();
		bobFly.enabled = false;
		
		// Default unflipped walking; the flipped placements below overwrite it with 1.
		forceMode = -1;
		touchZone = transform.FindChild("touch_zone").GetComponent<tk2dUIItem>();
		touchZone.OnDown 		+= stop;
		touchZone.OnHoverOver		+= onMouseOver;
		touchZone.OnHoverOut		+= onMouseOut;
		
		physicsStatesContainer = transform.FindChild("physics_states");
		
		createAnimsConfigs();
		if (LevelParams.getInstance().bobBeginOnEnter) {
			// On a reload, or when no door opens, Bob is placed just beside the door at once;
			// otherwise he comes out through it.
			if (GlobalScenesManager.instance.isReloaded || !LevelParams.getInstance().toOpenDoor) {
				setAsReloaded(GameObject.Find("enter").GetComponent<LevelEnterExit>());
			} else {
				setAsOutFromTheDoor(GameObject.Find("enter").GetComponent<LevelEnterExit>());
			}
		} else {
			stopModificator = 1;
			if (isFlipped) {
				forceMode = 1;
				bob.skeleton.FlipX = isFlipped;
			}
			
			// Kinematic holds Bob still until showBob brings physics back 0.5 s later.
			rigidbody2D.isKinematic = true;
			Invoke("showBob", 0.5f);
		}
		
		base.configurate();
		
		// A Bob that starts hidden gets the looping shell pose, a halted spin and the smaller
		// "idle" body.
		if (isStopped) {
			changeState("in_sink_statics", true);
			stopModificator = 0;
			changePhysicsState("idle");
		} else {
			changeState("go");
		}
		
		setSkin();
		
		// A special start animation blocks input until its End event reaches afterSpecialAnim. For
		// "appearance", a bed sound also plays 3 s in.
		if (specialStartAnim != string.Empty) {
			if (specialStartAnim == "appearance") {
				Invoke("playBedDownSound", 3f);
			}
			
			changeIsBlocked(true);
			changeState(specialStartAnim);
			bob.state.End += afterSpecialAnim;

		}
	}
	
	
	private void playBedDownSound() {
		PlaySound("Bob_BedDown");
	}
	
	
	/// <summary>
	/// Unsubscribes itself first, so it runs once. After "appearance" a hidden Bob comes out and
	/// walks through go; after any other special start a hidden Bob goes back to the shell pose.
	/// </summary>
	private void afterSpecialAnim(Spine.AnimationState state, int trackIndex) {
		bob.state.End -= afterSpecialAnim;
		
		changeIsBlocked(false);
		if (isStopped) {
			if (specialStartAnim == "appearance") {
				go();
			} else {
				changeState("in_sink_statics", true);
				stopModificator = 0;
				changePhysicsState("idle");
			}
		} else {
			changeState("go");
		}
	}
	

	
	/// <summary>
	/// The subscriptions here must match removeEventsFromNotificationCenter below, so that the same
	/// delegates are removed.
	/// </summary>
	public override void addEventsToNotificationCenter() {
		base.addEventsToNotificationCenter();
		NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_REVERSE], toReverse);
		NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_SWITCH_FAST], toSwitchFast);
		NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_FALL], fall);

				
		NotificationCenter.getI.addCallback("bobMustEnter", toExitLevel);
		
		NotificationCenter.getI.addCallback("to_sand_bob", inSand);
		NotificationCenter.getI.addCallback("to_water_bob", inWater);
	}
	
	protected override void removeEventsFromNotificationCenter() {
		base.removeEventsFromNotificationCenter();
		NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_REVERSE], toReverse);
		NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_SWITCH_FAST], toSwitchFast);
		NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_FALL], fall);

		NotificationCenter.getI.removeCallback("bobMustEnter", toExitLevel);
		
		NotificationCenter.getI.removeCallback("to_sand_bob", inSand);
		NotificationCenter.getI.removeCallback("to_water_bob", inWater);
	}
	

	
	/// <summary>
	/// A portal shows Bob at once; a door deactivates him and brings him back after 2 s through
	/// showBob. He stays blocked and near the door until entered is called. Example: a right-hand
	/// door at x=5 puts Bob at x=4.7, 0.1 below the door; a left door gives x=5.3, flips him and
	/// sets forceMode to 1.
	/// </summary>
	public void setAsOutFromTheDoor(LevelEnterExit door_in) {
		if (door_in.isPortal) {
			stopModificator = 1;
			showBob();
		} else {
			gameObject.SetActive(false);
			stopModificator = 0;
			Invoke("showBob", 2f);
		}
		isNearDoor = true;
		changeIsBlocked(true);
		float correction = -0.3f;
		if (door_in.isLeft) {
			isFlipped = true;
			forceMode = 1;
			correction = -correction;
		} else {
			isFlipped = false;
		}
		bob.skeleton.FlipX = isFlipped;
		transform.position = new Vector3(door_in.transform.position.x + correction, door_in.transform.position.y - 0.1f, transform.position.z);
	}
	
	/// <summary>
	/// Ends the hidden or kinematic placement: the spin resumes and physics drives the body again.
	/// </summary>
	private void showBob() {
		gameObject.SetActive(true);
		stopModificator = 1;
		rigidbody2D.isKinematic = false;
	}
	
	/// <summary>
	/// Works like setAsOutFromTheDoor, but input is unblocked and Bob is placed 0.8 to one side of
	/// the door, mirrored for a left door, with a 0.5 s kinematic pause.
	/// </summary>
	private void setAsReloaded(LevelEnterExit door_in) {
		changeIsBlocked(false);
		stopModificator = 1;
		float correction = 0.8f;
		
		rigidbody2D.isKinematic = true;
		Invoke("showBob", 0.5f);
		
		if (door_in.isLeft) {
			isFlipped = true;
			forceMode = 1;
			correction = -correction;
		} else {
			isFlipped = false;
		}
		bob.skeleton.FlipX = isFlipped;
		transform.position = new Vector3(door_in.transform.position.x + correction, door_in.transform.position.y - 0.1f, transform.position.z);
	}
	
	/// <summary>
	/// Ends the door entrance begun in setAsOutFromTheDoor.
	/// </summary>
	public void entered() {
		isNearDoor = false;
		changeIsBlocked(false);
	}

	
	/// <summary>
	/// Each child of the anims element needs name, source and isLoop attributes; if one is missing,
	/// SelectSingleNode returns null and reading .Value throws. A repeated name makes Hashtable.Add
	/// throw.
	/// </summary>
	private void createAnimsConfigs() {
		animsConfig = new Hashtable();
		TextAsset animsXML = Resources.Load<TextAsset>("bob_anims_config");
		
		XmlDocument dom = new XmlDocument();
		dom.XmlResolver = null;
	 	dom.LoadXml(animsXML.text);
		
		XmlNodeList list = dom.SelectSingleNode("//anims").ChildNodes;
		for (int i = 0; i < list.Count; ++i) {
			Hashtable currentAnimConfig = new Hashtable();
			// Example: source "falls" is stored as 5.
			currentAnimConfig.Add("source", System.Array.IndexOf(unicalAnimsSourcesNames, list[i].SelectSingleNode("./@source").Value));
			currentAnimConfig.Add("is_loop", System.Convert.ToBoolean(list[i].SelectSingleNode("./@isLoop").Value));
			
			animsConfig.Add(list[i].SelectSingleNode("./@name").Value, currentAnimConfig);
		}
		

	}
	
	
	
	void Update () {
		updateJointVelocity();
	}
	

	
	/// <summary>
	/// Outside a bubble, this sets the main body's spin. Walking flipped with forceScale 1 gives
	/// 100×1×1×1 = 100, running unflipped gives -200, and hidden or turning gives 0.
	/// </summary>
	private void updateJointVelocity() {
		// In a bubble, the bubble body's velocity is set to inBubbleSpeed again each frame, so it
		// keeps a constant speed whatever pushed it.
		if (isInBubble) {
			physicsStatesContainer.FindChild("bubble").rigidbody2D.velocity = Vector2.zero;
			physicsStatesContainer.FindChild("bubble").rigidbody2D.velocity = inBubbleSpeed;
			return;
		}

		circle.angularVelocity = 100 * forceMode * stopModificator * forceScale;
	}
	

	
	/// <summary>
	/// Uses specialSkin if set, otherwise the game's current skin, and writes the head and cover
	/// attachment names into the skeleton data so the following reset rebuilds with them. "default"
	/// has no head, "easy" uses fixed names, and any other skin builds the names from its own
	/// string.
	/// </summary>
	private void setSkin() {
		currentSkin = specialSkin == string.Empty ? Game.getI.currentSkin : specialSkin;
		if (currentSkin == "default") {
			bob.skeleton.Data.FindSlot("head").AttachmentName 		= string.Empty;
			bob.skeleton.Data.FindSlot("cover").AttachmentName 	= "parts/bob/skin/cover/cover_easy";
		} else if (currentSkin == "easy") {
			bob.skeleton.Data.FindSlot("head").AttachmentName 		= "parts/bob/skin/head/head_easy_1";
			bob.skeleton.Data.FindSlot("cover").AttachmentName 	= "parts/bob/skin/cover/cover_easy";
		} else {
			bob.skeleton.Data.FindSlot("head").AttachmentName 		= "parts/bob/skin/head/head_" + currentSkin;
			bob.skeleton.Data.FindSlot("cover").AttachmentName 	= "parts/bob/skin/cover/cover_" + currentSkin;
		}
		resetAnimation();
		
	}

	
	/// <summary>
	/// Removes itself, posts "bobIsEntered" and starts Bob walking.
	/// </summary>
	private void bobIsEntered(Spine.AnimationState state, int trackIndex, int loopCount) {
		bob.state.Complete -= bobIsEntered;
		NotificationCenter.getI.postNotification("bobIsEntered", this);
		changeIsBlocked(false);
		changeState("go", false);
		stopModificator = 1;
	}
	
	/// <summary>
	/// Restores normal walking: unblocked, spinning, "go" animation and the "main" body. forceMode
	/// is left unchanged, so callers set direction and speed first.
	/// </summary>
	public void go() {
		changeIsBlocked(false);
		stopModificator = 1;
		bob.loop = true;
		changeState("go");
		resetAnimation();
		isStopped = false;
		changePhysicsState("main");
	}
	
	/// <summary>
	/// Changes only the animation; callers set forceMode to ±2.
	/// </summary>
	private void run() {
		bob.loop = true;
		changeState("runs");
		resetAnimation();
	}
	
	/// <summary>
	/// Toggles running. A hidden Bob comes straight out running the way he faces. Otherwise isFast
	/// flips: switching on doubles a ±1 forceMode (-1 becomes -2) and leaves ±2 as it is; switching
	/// off sets ±1 and walks.
	/// </summary>
	private void toSwitchFast(object sender_in) {
		if (isInBubble)	return;
		if (isNearDoor) return;
		if (isBlocked) return;
		if (isStopped) {
			forceMode = isFlipped ? 2 : -2;
			isFast = true;
			changePhysicsState("main");
			stopModificator = 1;
			run();
			isStopped = false;
			return;
		}
		isFast = !isFast;
		if (isFast) {
			if (Math.Abs(forceMode) != 2) {
				forceMode *= 2;
				stopModificator = 1;
				run();
			}
		} else {
			forceMode = isFlipped ? 1 : -1;
			stopModificator = 1;
			go();
		}
	}
	
	/// <summary>
	/// The direction and forceMode change at once, but the skeleton flips later, in
	/// reverseInComplete, between the two turn animations. Any running stops.
	/// </summary>
	private void toReverse(object sender_in) {
		if (isInBubble) return;
		if (isNearDoor) return;
		if (bob.AnimationName == "turn") return;
		if (isBlocked) return;
		if (toReverse_evnt != null) toReverse_evnt(this);
		
		changeIsBlocked(true);
		
		isFlipped = !isFlipped;
		forceMode = isFlipped ? 1 : -1;
		isFast = false;
		reverse();
	}
	
	/// <summary>
	/// First turn step: halts the spin, plays "turn" (or "turn_in_sink" when hidden) and waits for
	/// Complete.
	/// </summary>
	private void reverse() {
		if (isInBubble) return;
		stopModificator = 0;
		bob.loop = false;
		if (isStopped) {
			changeState("turn_in_sink");
		} else {
			changeState("turn");
		}
		
		PlaySound("Bob_TurnAround");
		
		resetAnimation();
		bob.state.Complete += reverseInComplete;
	}
	
	/// <summary>
	/// Second step: fires onBobFlip_evnt, flips the skeleton mid-turn and hands Complete over to
	/// reverseOutComplete.
	/// </summary>
	private void reverseInComplete(Spine.AnimationState state, int trackIndex, int loopCount) {
		if (onBobFlip_evnt != null) onBobFlip_evnt(this);
		if (isStopped) {
			changeState("rightabout_in_sink");
		} else {
			changeState("rightabout");
		}

		resetAnimation();
		
		bob.skeleton.FlipX = !bob.skeleton.FlipX;
		
		bob.state.Complete -= reverseInComplete;
		bob.state.Complete += reverseOutComplete;
	}
	
	/// <summary>
	/// Last step: a walking Bob goes back to go with the main body, a hidden one to the shell pose,
	/// and input is unblocked.
	/// </summary>
	private void reverseOutComplete(Spine.AnimationState state, int trackIndex, int loopCount) {
		bob.state.Complete -= reverseOutComplete;
		
		if (!isStopped) {
			go();
			changePhysicsState("main");
		} else {
			changeState("in_sink_statics");
		}
		changeIsBlocked(false);
	}
	
	
	/// <summary>
	/// The name must be a key in animsConfig; otherwise the cast yields null and the "is_loop"
	/// lookup throws. The loop flag always comes from the config entry, which overwrites any
	/// bob.loop a caller set just before. The skeleton asset is then swapped if its source differs,
	/// the skin is reapplied and the animation is reset.
	/// </summary>
	public void changeState(string animationName_in, bool isLoop_in = false) {
		Hashtable currentAnimConfig = (Hashtable)animsConfig[animationName_in];

		bob._animationName = animationName_in;
		bob.loop = System.Convert.ToBoolean(currentAnimConfig["is_loop"]);
		checkAnimationSource(animationName_in, currentAnimConfig);
		
		setSkin();
		setSkin();
		resetAnimation();
	}
	
	/// <summary>
	/// Returns true only when the source changed and the asset was swapped.
	/// </summary>
	private bool checkAnimationSource(string animationName_in, Hashtable currentAnimConfig_in) {
		bool rezult = false;
		if ((int)currentAnimConfig_in["source"] != currentAnimationSource) {
			currentAnimationSource = (int)currentAnimConfig_in["source"];
			changeAnimationSource();
			rezult = true;
		}
		
		return rezult;
	}
	
	private void changeAnimationSource() {
		bob.skeletonDataAsset = unicalAnimsSources[currentAnimationSource];
	}
	
	/// <summary>
	/// Reset rebuilds the skeleton from its current data and animation name, which would lose the
	/// flip. So FlipX is saved and restored, and Update applies the new pose before the component
	/// is enabled again.
	/// </summary>
	private void resetAnimation() {
		bob.enabled = false;
		bool flip = bob.skeleton.FlipX;
		bob.Reset();
		bob.skeleton.FlipX = flip;
		bob.Update();
		bob.enabled = true;
	}
	
	/// <summary>
	/// A click toggles hiding. isStopped changes at once, but input stays blocked until the
	/// Complete handler runs: stopped after "hiding", afterUnstop after "climbs".
	/// </summary>
	public void stop() {
		if (isInBubble) return;
		if (isBlocked) return;

		changeIsBlocked(true);
		if (toSwitchStop_evnt != null) toSwitchStop_evnt(this);
		if (!isStopped) {
			stopModificator = 0;
			isFast = false;
			
			forceMode = isFlipped ? 1 : -1;
			
			bob.loop = false;
			changeState("hiding");
			bob.state.Complete += stopped;
			isStopped = true;
			// Read before the switch, because changePhysicsState deactivates "main"; the "idle"
			// body takes this velocity so Bob keeps sliding as he hides.
			Vector2 savedVelocity = physicsStatesContainer.FindChild("main").rigidbody2D.velocity;
			changePhysicsState("idle");
			physicsStatesContainer.FindChild("idle").rigidbody2D.velocity = savedVelocity;
			if (SavesManager.getI.getCurrentSkin() == "bomg") {
				AchievementsManager.instance.achievementUnlocked("Snake_Bob");
			}
			
			PlaySound("Bob_HideShell");
		} else {
			PlaySound("Bob_OutShell");
			changeState("climbs");
			bob.state.Complete += afterUnstop;
			isStopped = false;
		}
	}
	
	/// <summary>
	/// Ends the hide: unblocks input, shows the shell pose and posts the stopped event if it is
	/// enabled.
	/// </summary>
	private void stopped(Spine.AnimationState state, int trackIndex, int loopCount) {

		changeIsBlocked(false);		
		changeState("in_sink_statics");
		
		if (levelItem.sendEventsEnable[EVENT_IS_STOPPED]) {
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_STOPPED], this);
		}
	}
	
	/// <summary>
	/// Leaves one child body live: every child goes kinematic and inactive, then the named one is
	/// activated and, except for "fly", made dynamic. The name must match a child. "bubble" also
	/// gets inBubbleSpeed, and the touch collider is resized.
	/// </summary>
	private void changePhysicsState(string stateName_in) {
		for (int i = 0; i < physicsStatesContainer.childCount; ++i) {
			physicsStatesContainer.GetChild(i).rigidbody2D.isKinematic = true;
			physicsStatesContainer.GetChild(i).gameObject.SetActive(false);
		}
		
		physicsStatesContainer.FindChild(stateName_in).gameObject.SetActive(true);
		
		if (stateName_in != "fly") {
			physicsStatesContainer.FindChild(stateName_in).rigidbody2D.isKinematic = false;
		}
		if (stateName_in == "bubble") {
			changeSpeedInBubble(inBubbleSpeed);
			
		}
		
		changeTouchState(stateName_in);

		
	}
	
	/// <summary>
	/// While isInBubble, Update sets the velocity back to inBubbleSpeed each frame, so a different
	/// value here lasts only until the next Update.
	/// </summary>
	public void changeSpeedInBubble(Vector2 newSpeedInBubble_in) {
		physicsStatesContainer.FindChild("bubble").rigidbody2D.velocity = Vector2.zero;
		physicsStatesContainer.FindChild("bubble").rigidbody2D.velocity = newSpeedInBubble_in;
	}
	
	/// <summary>
	/// Any other state keeps the previous collider size.
	/// </summary>
	private void changeTouchState(string stateName_in) {
		switch (stateName_in) {
		case "main":
			touchZone.GetComponent<BoxCollider>().size = new Vector3(1.32f, 1.03f, 1f);
			touchZone.GetComponent<BoxCollider>().center = Vector3.zero;
			break;
		case "idle":
			touchZone.GetComponent<BoxCollider>().size = new Vector3(0.92f, 0.92f, 1f);
			touchZone.GetComponent<BoxCollider>().center = Vector3.zero;
			break;
		}
	}
	
	/// <summary>
	/// Ends the unhide: unblocks input, restores the main body and walking, and posts the unstopped
	/// event if it is enabled.
	/// </summary>
	private void afterUnstop(Spine.AnimationState state, int trackIndex, int loopCount) {
		changeIsBlocked(false);
		changePhysicsState("main");
		go();
		bob.state.Complete -= afterUnstop;
		stopModificator = 1;
		
		
		
		if (levelItem.sendEventsEnable[EVENT_IS_UNSTOPPED]) {
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_IS_UNSTOPPED], this);
		}
		
	}
	

	
	
	/// <summary>
	/// Acts only outside a bubble. It blocks input, halts the spin and clears the velocity, then
	/// plays the entry animation; inBubbleIsComplete switches to the bubble body afterwards.
	/// </summary>
	public void onBubbleBegin() {
		if (!isInBubble) {
			changeIsBlocked(true);
			stopModificator = 0;
			// Facing is taken from forceMode: 1 and a running 2 show flipped.
			bob.skeleton.FlipX = forceMode > 0 ? true : false;
			collider2D.rigidbody2D.velocity = new Vector2();
			
			isInBubble = true;
			changeState("in_bubble_start");
			
			bob.state.Complete += inBubbleIsComplete;
		}
	}
	
	/// <summary>
	/// After the entry animation, loops the fixed pose, turns on the bubble body and lets the root
	/// body move.
	/// </summary>
	private void inBubbleIsComplete(Spine.AnimationState state, int trackIndex, int loopCount) {
		bob.state.Complete -= inBubbleIsComplete;
		changeState("in_bubble_fixated");
		changePhysicsState("bubble");
		GetComponent<Rigidbody2D>().isKinematic = false;
	}
	
	/// <summary>
	/// Acts only inside a bubble. The root body stays kinematic during "in_bubble_finish";
	/// bubbleCrashedComplete frees it and calls go, which ends the input block begun in
	/// onBubbleBegin.
	/// </summary>
	public void onBubbleCrash() {
		if (isInBubble) {
			PlaySound("Bubble_GoodPop");
			isInBubble = false;
			changePhysicsState("main");
			changeState("in_bubble_finish");
			bob.state.Complete += bubbleCrashedComplete;
			GetComponent<Rigidbody2D>().isKinematic = true;
		}
	}
	
	private void bubbleCrashedComplete(Spine.AnimationState state, int trackIndex, int loopCount) {
		GetComponent<Rigidbody2D>().isKinematic = false;
		bob.state.Complete -= bubbleCrashedComplete;
		go();
	}
	
	
	/// <summary>
	/// Copies the skeleton object as a child overlay and plays "cloud" on Bob, whose renderer
	/// removeCloud hides on Complete. 0.5 s later hideBittenAnim hides the overlay, and 1.5 s after
	/// that showBittenAnim shows the bitten animation. The level fails 4 s after hideBittenAnim,
	/// about 4.5 s after the attack.
	/// </summary>
	public void eatedByWasp() {
		if (isEatedByWasp) return;
		
		stopBobofly();
		
		isEatedByWasp = true;
		changeIsBlocked(true);
		
		GameObject bobCover = Instantiate(bob.gameObject) as GameObject;
		
		changeState("cloud");
		stopModificator = 0;
		rigidbody2D.isKinematic = true;
		bob.state.Complete += removeCloud;
		
		bobCover.transform.parent = 		transform;
		bobCover.transform.localPosition = 	new Vector3(0f, 0f, 1f);
		
		waspBobAnimation = bobCover.GetComponent<SkeletonAnimation>();
		waspBobAnimation.skeleton.flipX = bob.skeleton.flipX;
		
		
		PlaySound("Bob_DieBeeAttack");
		Invoke("hideBittenAnim", 0.5f);
	}
	
	private void hideBittenAnim() {
		waspBobAnimation.AnimationName = null;
		waspBobAnimation.skeletonDataAsset = unicalAnimsSources[3];
		waspBobAnimation.renderer.enabled = false;
		Invoke("showBittenAnim", 1.5f);
		levelFailed(4f);
	}
	
	/// <summary>
	/// In bobofly mode the overlay gets its asset from the "bitten_bobofly" config entry; otherwise
	/// it keeps the source set in hideBittenAnim, and isEatedByBumblbee chooses the bumblebee or
	/// wasp animation. The skin follows the same rules as setSkin, and the flip is copied from Bob.
	/// </summary>
	private void showBittenAnim() {
		waspBobAnimation.renderer.enabled = true;
		waspBobAnimation.loop = true;
		
		if (isFly) {
			Hashtable currentAnimConfig = (Hashtable)animsConfig["bitten_bobofly"];

			waspBobAnimation.skeletonDataAsset = unicalAnimsSources[(int)currentAnimConfig["source"]];
			waspBobAnimation._animationName = "bitten_bobofly";
			waspBobAnimation.enabled = false;
			bool flip = waspBobAnimation.skeleton.FlipX;
			waspBobAnimation.Reset();
			waspBobAnimation.skeleton.FlipX = flip;
			waspBobAnimation.enabled = true;
			
		} else {
			waspBobAnimation._animationName = isEatedByBumblbee ? "bitten_by_bumblebee" : "bitten_by_wasp";
		}

		waspBobAnimation.Reset();

		if (currentSkin == "default") {
			waspBobAnimation.skeleton.Data.FindSlot("head").AttachmentName 		= string.Empty;
			waspBobAnimation.skeleton.Data.FindSlot("cover").AttachmentName 	= "parts/bob/skin/cover/cover_easy";
		} else if (currentSkin == "easy") {
			waspBobAnimation.skeleton.Data.FindSlot("head").AttachmentName 		= "parts/bob/skin/head/head_easy_1";
			waspBobAnimation.skeleton.Data.FindSlot("cover").AttachmentName 	= "parts/bob/skin/cover/cover_easy";
		} else {
			waspBobAnimation.skeleton.Data.FindSlot("head").AttachmentName 		= "parts/bob/skin/head/head_" + currentSkin;
			waspBobAnimation.skeleton.Data.FindSlot("cover").AttachmentName 	= "parts/bob/skin/cover/cover_" + currentSkin;
		}		
		
		waspBobAnimation.Reset();
		waspBobAnimation.skeleton.flipX = bob.skeleton.flipX;
	}
	
	private void removeCloud(Spine.AnimationState state, int trackIndex, int loopCount) {
		bob.state.Complete -= removeCloud;
		bob.renderer.enabled = false;
	}
	
	
	/// <summary>
	/// Blocks input, turns off the physics bodies and collider, and moves Bob by coroutine to the
	/// LevelEnterExit passed as the notification data.
	/// </summary>
	private void toExitLevel(object exit_in) {
		isNearDoor = true;
		changeIsBlocked(true);
		bob.loop = false;
		stopModificator = 0;
		physicsStatesContainer.gameObject.SetActive(false);
		GetComponent<Collider2D>().enabled = false;
		rigidbody2D.isKinematic = true;
		
		
		isBobInExit = true;
		if (bob.AnimationName != "go") {
			changeState("go");
		}
		StartCoroutine("moveBobToExit", exit_in);
	}
	
	/// <summary>
	/// Moves 1 unit per second, one step per frame. MoveTowards lands exactly on the target, so the
	/// loop ends; 2 units takes about 2 s. Then "bobIsExited" is posted and Bob is deactivated.
	/// </summary>
	private IEnumerator moveBobToExit(object exit_in) {
		float correction = 0f;

		
		
		
		Vector3 targetPoint = new Vector3((exit_in as LevelEnterExit).transform.position.x + correction, (exit_in as LevelEnterExit).transform.position.y - 0.1f, transform.position.z);
		while (Vector3.Distance(transform.position, targetPoint) != 0) {
			transform.position = Vector3.MoveTowards(transform.position, targetPoint, Time.deltaTime);
			yield return Time.deltaTime;
		}
		
		NotificationCenter.getI.postNotification("bobIsExited", this);
		
		
		gameObject.SetActive(false);
	}
	
	
	/// <summary>
	/// Reverses the disabling done in toExitLevel so Bob can go on after a portal; isBobInExit
	/// stays set.
	/// </summary>
	public void setActiveForPortal() {
		gameObject.SetActive(true);
		physicsStatesContainer.gameObject.SetActive(true);
		GetComponent<Collider2D>().enabled = true;
		rigidbody2D.isKinematic = false;
		isNearDoor = false;
		stopModificator = 1;
		changeIsBlocked(false);
	}
	
	public void inMagicPortal() {
		changeState("enters_the_portal", false);
	}
	
	public void outMagicPortal() {
		changeState("emerges_from_the_portal");
		changePhysicsState("main");
		isInBubble = false;
	}
	
	/// <summary>
	/// Freezes Bob in the falling animation and fails the level.
	/// </summary>
	private void fall(object sender_in) {
		changeIsBlocked(true);
		changeState("falls");
		rigidbody2D.isKinematic = true;
		levelFailed(4f);
		AchievementsManager.instance.CounterToAchievements("Fall_1_Times");
		PlaySound("Bob_Falling");
	}

	/// <summary>
	/// Lifts Bob to z -15, freezes him and chooses the bobofly burn animation while isFly is still
	/// set.
	/// </summary>
	public void fire() {
		if (isEatedByWasp) return;
		
		stopBobofly();
		changeIsBlocked(true);
		rigidbody2D.isKinematic = true;
		transform.position = new Vector3(transform.position.x, transform.position.y, -15f);
		AchievementsManager.instance.CounterToAchievements("Fire_1_Times");
		if (isFly) {
			changeState("burns_bobofly");
		} else {
			changeState("burns");
		}
		levelFailed(4f);
		PlaySound("Bob_Burning");
	}
	
	public void electricyty() {
		PlaySound("ElectroShock");
		PlaySound("Bob_Electroshock");
		changeIsBlocked(true);
		rigidbody2D.isKinematic = true;
		transform.position = new Vector3(transform.position.x, transform.position.y, -15f);
		changeState("electric_shock");
		levelFailed(4f);
	}
	
	private void onMouseOver() {
		
	}
	
	private void onMouseOut() {
		
	}
	
	
	/// <summary>
	/// Sets isBlocked and the cursor together: arrow while blocked, hand otherwise.
	/// </summary>
	public void changeIsBlocked(bool isBlocked_in) {
		isBlocked = isBlocked_in;
		touchItemUtil.cursorState = isBlocked ? "arrow" : "hand";
	}

	/// <summary>
	/// Fires onFail_evnt, marks the failure and posts "levelFailed", then requests a reload after
	/// the delay.
	/// </summary>
	public void levelFailed(float delayBeforeFail_in = 4f) {
		if (onFail_evnt != null) onFail_evnt(this);
		isFailed = true;
		NotificationCenter.getI.postNotification("levelFailed", this);
		Invoke("reloadLevelRequest", delayBeforeFail_in);
	}
	
	private void reloadLevelRequest() {
		NotificationCenter.getI.postNotification("reload_level_request", this);
	}
	
	/// <summary>
	/// Shrinks the touch and sensor colliders, enables LevelBobFly and the kinematic "fly" body,
	/// and blocks input; after the conversion animation, "static_bobofly" loops.
	/// </summary>
	public void toBobofly(object sender_in = null) {
		touchZone.GetComponent<BoxCollider>().size = new Vector3(0.65f, 0.5f, 0f);
		transform.FindChild("sensor").GetComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.4f);
		bobFly.enabled = true;
		bobFly.show();
		isFly = true;
		changePhysicsState("fly");
		changeIsBlocked(true);
		changeState("bob_conversion_bobofly");
		
		bob.state.Complete += bobConvertedToBobofly;
	}
	
	private void bobConvertedToBobofly(Spine.AnimationState state, int trackIndex, int loopCount) {
		bob.state.Complete -= bobConvertedToBobofly;
		changeState("static_bobofly", true);
	}
	
	
	/// <summary>
	/// Restores the collider sizes and the main body, and unblocks input. After the conversion
	/// animation, bobConvertedFromBobofly takes the facing from bobFly.isReversed and walks.
	/// </summary>
	public void fromBobofly(object sender_in = null) {
		touchZone.GetComponent<BoxCollider>().size = new Vector3(1.32f, 1.03f, 0f);
		transform.FindChild("sensor").GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);

		bobFly.hide();
		bobFly.enabled = false;
		isFly = false;
		changePhysicsState("main");
		changeIsBlocked(false);
		changeState("conversion_bob_bobofly");
		
		bob.state.Complete += bobConvertedFromBobofly;
	}
	
	private void bobConvertedFromBobofly(Spine.AnimationState state, int trackIndex, int loopCount) {
		bob.state.Complete -= bobConvertedFromBobofly;
		
		isFlipped = bobFly.isReversed;
		forceMode = isFlipped ? 1 : -1;
		
		bob.skeleton.FlipX = isFlipped;
		go();
	}
	
	/// <summary>
	/// Ignored once the level has failed or while Bob is blocked.
	/// </summary>
	private void inSand(object sender) {
		if (isFailed || isBlocked) return;
		AchievementsManager.instance.CounterToAchievements("Sand_1_Times");
		PlaySound("Sand_Falling");

		isFailed = true;
		changeIsBlocked(true);
		rigidbody2D.isKinematic = true;
		changeState("sinks_in_sand");
		levelFailed(4f);
	}
	
	private void inWater(object sender) {
		if (isFailed || isBlocked) return;
		AchievementsManager.instance.CounterToAchievements("Water_1_Times");
		PlaySound("Bob_Drowned");
		
		isFailed = true;
		changeIsBlocked(true);
		rigidbody2D.isKinematic = true;
		changeState("sinks_in_water");
		levelFailed(4f);
	}
	
	/// <summary>
	/// Acts only in bobofly mode. It hides the fly controller and drops any pending conversion
	/// handlers; isFly stays set, so fire and showBittenAnim still choose the bobofly animations.
	/// </summary>
	public void stopBobofly() {
		if (!isFly) return;
		
		bobFly.hide();
		bobFly.enabled = false;
		
		bob.state.Complete -= bobConvertedFromBobofly;
		bob.state.Complete -= bobConvertedToBobofly;
	}
	
}
