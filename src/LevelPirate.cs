/*
 * Drives a Spine-animated pirate in one of two setups chosen by Type. The level pirate greets bob
 * at a scene trigger by showing a speech bubble. The falling_shovel and digging_hole2
 * notifications then play two digging animations, and one of two colliders is destroyed at each
 * stage. Skeleton events play sounds, post pirateOnButton and can unlock a skin-dependent
 * achievement. The boat pirate is pushed left every frame until the end trigger sees this object
 * arrive, then plays a landing animation and settles into a looping final pose. configurate must
 * run before any notification handler, because it fills graphix, the colliders and trigger.
 */
using UnityEngine;
using Spine;

public class LevelPirate : LevelObject
{
	public enum TypePirate {pirate_level, pirate_on_boat};
	public TypePirate Type;
	
	private SkeletonAnimation graphix;
	private SkeletonAnimation babl;
	
	private GameObject collider1;
	private GameObject collider2;
	
	/// <summary>
	/// Set when the shovel falls; from then on onTrigger ignores bob, so the greeting bubble cannot
	/// appear during the digging.
	/// </summary>
	private bool isShowel = false;
	
	private LevelTrigger trigger;
	
	private bool showbabl = false;
	
	/// <summary>
	/// Only read for the boat pirate; it starts true so the boat moves from its first frame.
	/// </summary>
	private bool isMoving = true;
	
	public override void configurate()
	{
		base.configurate();
		
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		
		if (Type == TypePirate.pirate_level) {
			collider1 = transform.FindChild("colliders").transform.FindChild("collider1").gameObject;
			collider2 = transform.FindChild("colliders").transform.FindChild("collider2").gameObject;
			
			babl = transform.FindChild("babl").GetComponent<SkeletonAnimation>();
			
			trigger = GameObject.Find("Trigger").GetComponent<LevelTrigger>();
			trigger.onColliderEnter_evnt += onTrigger;
			
			// Subscribed at setup so on_btn and the sound events are heard from the first
			// animation that plays.
			graphix.state.Event += this.onEventPirate;
		} else if (Type == TypePirate.pirate_on_boat) {
			trigger = GameObject.Find("end_trigger").GetComponent<LevelTrigger>();
			trigger.onColliderEnter_evnt += onEndTrigger;
			
			isMoving = true;
		}
	}
	
	
	public override void addEventsToNotificationCenter()
	{
		base.addEventsToNotificationCenter();
		
		if (Type == TypePirate.pirate_level) {
			NotificationCenter.getI.addCallback("falling_shovel", falling_shovel);
			NotificationCenter.getI.addCallback("digging_hole2", digging_hole2);
		} else if (Type == TypePirate.pirate_on_boat) {
			
		}
	}
	
	protected override void removeEventsFromNotificationCenter()
	{
		base.removeEventsFromNotificationCenter();
		
		if (Type == TypePirate.pirate_level) {
			NotificationCenter.getI.removeCallback("falling_shovel", falling_shovel);
			NotificationCenter.getI.removeCallback("digging_hole2", digging_hole2);
		} else if (Type == TypePirate.pirate_on_boat) {
			
		}
	}
	
	void Update () {
		if (isMoving && Type == TypePirate.pirate_on_boat) {
			// Both axes are overwritten every frame, x at -0.8 and y at 0, so the boat neither
			// slows nor falls until isMoving is cleared.
			rigidbody2D.velocity = new Vector2(-0.8f,0);
		}
	}
	
	void falling_shovel (Object sender_in)
	{
		UnityEngine.Object.Destroy(GameObject.Find("snail_shovel"));
		isShowel = true;
		
		// Played without looping so that Complete fires and completeDigs1 can switch to the idle
		// pose.
		changeState("pirate_1_digs_a_hole", false, false);
		graphix.state.Event += this.onEventPirate;
		graphix.state.Complete += completeDigs1;
	}
	
	void completeDigs1 (Spine.AnimationState state, int trackIndex, int loopCount)
	{
		// Detached first so that the Complete of a later one-shot animation does not run this step
		// again.
		graphix.state.Complete -= completeDigs1;
		
		changeState("pirate_1_statics2", true, false);
		graphix.state.Event += this.onEventPirate;
		
		// collider1 goes only after the first dig animation finishes, not when the shovel falls.
		Destroy(collider1);
		collider1 = null;
	}
	
	void digging_hole2 (Object sender_in)
	{
		Destroy(collider2);
		collider2 = null;
		
		// The second dig starts 0.3 seconds after collider2 is removed; Invoke finds delayAnim by
		// its name string, so the two must stay in step.
		Invoke("delayAnim", 0.3f);
	}
	
	void delayAnim ()
	{
		changeState("pirate_1_digs_a_hole2", false, false);
		graphix.state.Event += this.onEventPirate;
		graphix.state.Complete += completeDigs2;
	}
	
	void completeDigs2 (Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= completeDigs2;
		
		changeState("pirate_final_statics", true, false);
		graphix.state.Event += this.onEventPirate;
	}
	
	void onEventPirate (Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		Debug.Log(e.Data.Name);
		
		if (e.Data.Name == "on_btn") {
			// Detaches one subscription of this handler before posting pirateOnButton and playing
			// the button sound.
			graphix.state.Event -= this.onEventPirate;
			
			NotificationCenter.getI.postNotification("pirateOnButton", this);
			PlaySound("ButtonGround_On");
		}
		
		if (e.Data.Name == "snd_1") {
			PlaySound("shovel_drop");
		}
		
		if (e.Data.Name == "snd_2") {
			PlaySound("pirate_dig");
		}
		
		if(e.Data.Name == "snd_3"){
			PlaySound("pirate_chest");
			
			// Help_To_Pirate needs both the snd_3 event and the player's current skin being
			// pirate.
			if(SavesManager.getI.getCurrentSkin() == "pirate"){
				AchievementsManager.instance.achievementUnlocked("Help_To_Pirate");
			}
		}
	}
	
	new void onTrigger (Collider2D collider_in)
	{
		if (isShowel) {
			return;
		}
		
		// Only colliders whose parent is named bob count, and the handler detaches after the first
		// such hit, so the greeting happens once.
		if (collider_in.transform.parent.name == "bob") {
			PlaySound("pirate_hi");
			trigger.onColliderEnter_evnt -= onTrigger;
			babl.gameObject.SetActive(true);
		}
	}
	
	private void onEndTrigger (Collider2D collider_in)
	{
		// Goes two parents up from the entering collider and compares that name with this object's
		// name, so only this boat ends its own ride.
		if (collider_in.transform.parent.gameObject.transform.parent.gameObject.name == gameObject.name) {
			trigger.onColliderEnter_evnt -= onEndTrigger;
			
			// Clearing isMoving stops Update from forcing the velocity.
			isMoving = false;
			
			changeState("pirate_boat_ashore", false, false);
			PlaySound("pirate_boat");
			PlaySound("pirate_hi");
			graphix.state.Event += this.onEventPirate;
			graphix.state.Complete += endAshore;
		}
	}
	
	private void endAshore(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= endAshore;
		
		changeState("pirate_boat_final_statics", true, false);
	}
	
	/// <summary>
	/// Returns early when the requested animation is already set, unless isHard is true. Otherwise
	/// it deactivates the graphics object, sets loop and the animation name, and calls Reset. The
	/// saved flipX is written back after Reset, which keeps the facing direction across the swap.
	/// </summary>
	private void changeState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		if (graphix.AnimationName == name_in && !isHard) {
			return;
		}
		graphix.gameObject.SetActive(false);
		bool flip = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = flip;
		graphix.gameObject.SetActive(true);
	}
}
