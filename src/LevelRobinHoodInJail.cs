/*
 * Keeps a jailed Robin Hood rolling left by setting his circle rigidbody's velocity every frame.
 * When an object whose parent is named robin_hood enters the sibling robin_hood_trigger, he swaps
 * to a car animation. That swap destroys the trigger, the bag, the hinge joint and this object's
 * rigidbody, hides the circle and moves the object to a fixed local position. Separately, the
 * physics_button_26_pressed notification unlocks an achievement when the current skin is batman.
 */
using UnityEngine;
using Spine;

public class LevelRobinHoodInJail : LevelObject
{
	public float speed;
	
	private SkeletonAnimation graphix;
	
	[HideInInspector]
	public Rigidbody2D circle;
	
	private LevelTrigger trigger;
	
	private int forceMode = 1;
	private int stopModificator = 1;
	
	public override void configurate()
	{
		base.configurate();
		
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		
		circle = transform.FindChild("circle").rigidbody2D;
		
		// Looked up as a sibling under the same parent rather than scene-wide.
		trigger = transform.parent.FindChild("robin_hood_trigger").GetComponent<LevelTrigger>();
		trigger.onColliderEnter_evnt += onTrigger;
		
		NotificationCenter.getI.addCallback("physics_button_26_pressed",achievements);
	}
	
	public override void addEventsToNotificationCenter()
	{
		base.addEventsToNotificationCenter();
	}
	
	protected override void removeEventsFromNotificationCenter()
	{
		base.removeEventsFromNotificationCenter();
		NotificationCenter.getI.removeCallback("physics_button_26_pressed",achievements);
	}
	
	void Update ()
	{
		// No activation gate here: the velocity is forced from the first frame.
		updateJointVelocity();
	}
	
	void achievements(Object arg){
		Debug.Log(SavesManager.getI.getCurrentSkin());
		
		if(SavesManager.getI.getCurrentSkin() == "batman"){
			AchievementsManager.instance.achievementUnlocked("Batman_and_Robin");
		}
	}
	
	private void updateJointVelocity ()
	{
		if (circle != null) {
			// Only x is overwritten; with speed 1 and both multipliers at 1, the x velocity is -1
			// and gravity keeps acting on y.
			circle.velocity = new Vector2(-speed * forceMode * stopModificator, circle.velocity.y);
		}
	}
	
	new void onTrigger (Collider2D collider_in)
	{
		if (collider_in.transform.parent.name == "robin_hood") {
			
			trigger.onColliderEnter_evnt -= onTrigger;
			
			Destroy(trigger.gameObject);
			
			// isHard forces the disappear animation to restart even if it is already set.
			changeState("Robinhood_disappears", false, true);
			graphix.state.Event += graphicsEvent;
			graphix.state.Complete += StaticAnimInCar;
			// Moves the figure to a fixed local position inside its parent and keeps the current
			// z.
			transform.localPosition = new Vector3(-1.9729f, -0.005232334f, transform.localPosition.z);
			
			Destroy(GameObject.Find("bag"));
			
			// Removing the hinge and this rigidbody separates the figure from the circle; circle
			// itself is kept, so Update goes on setting its velocity.
			Destroy(circle.GetComponent<HingeJoint2D>());
			Destroy(rigidbody2D);
			
			circle.renderer.enabled = false;
		}
	}
	
	private void graphicsEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if(e.Data.Name == "snd_4"){
			PlaySound("RH_car");
		}
	}
	
	/// <summary>
	/// Removes itself on the first completion and starts the looping car pose.
	/// </summary>
	private void StaticAnimInCar(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= StaticAnimInCar;
		
		changeState("Robinhood_car", true, false);
	}
	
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
