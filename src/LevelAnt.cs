/*
 * Controls an ant that walks sideways to a tapped point and plays Spine animations. go converts
 * the screen point to world space, drops a flag there and picks a direction; each Update then
 * checks arrival and sets the rigidbody's horizontal velocity. forceMode holds the direction and
 * stopModificator is 1 while walking, 0 otherwise. Own events posted through NotificationCenter
 * can play a custom animation or switch isActive, which listeners such as LevelAntArea hear
 * through onActiveChanged.
 */
using UnityEngine;
using System;

public class LevelAnt : LevelObject 
{
	public bool isReversed;

	public event Action<LevelAnt> onActiveChanged;
	
	public bool isActive = true;
	public float speed = 100;
	public string customAnimName = string.Empty;
	public string customAnimSound = string.Empty;
	/// <summary>
	/// -1 makes the velocity positive (rightward), 1 makes it negative (leftward).
	/// </summary>
	private int forceMode = -1;
	private int stopModificator = 1;
	
	private SkeletonAnimation graphix;
	
	private Vector3 targetPoint;
	[HideInInspector]
	public Rigidbody2D circle;
	
	public const int EVENT_TO_SHOW_CUSTOM_ANIM = 0;
	public const int EVENT_TO_ACTIVE = 1;
	public const int EVENT_TO_NOT_ACTIVE = 2;
	
	public const int EVENT_IS_SHOWED_CUSTOM_ANIM = 0;
	public const int EVENT_IS_ACTIVE = 1;
	public const int EVENT_IS_NOT_ACTIVE = 2;
	
	GameObject flag;
	
	public override void configurate()
	{
		base.configurate();
		
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		circle = transform.FindChild("circle").rigidbody2D;
		
		if(isReversed)
		{
			// A reversed ant starts facing and pushing left.
			forceMode = 1;
			graphix.skeleton.FlipX = true;
		}
		
		idle();
	}
	
	public override void addEventsToNotificationCenter()
	{
		base.addEventsToNotificationCenter();
		
		if(levelItem.ownEventsEnable[EVENT_TO_SHOW_CUSTOM_ANIM])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_SHOW_CUSTOM_ANIM], toShowCustomAnim);
		}
		if(levelItem.ownEventsEnable[EVENT_TO_ACTIVE])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_ACTIVE], toActive);
		}
		if(levelItem.ownEventsEnable[EVENT_TO_NOT_ACTIVE])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_NOT_ACTIVE], toNonActive);
		}
	}
	
	protected override void removeEventsFromNotificationCenter()
	{
		base.removeEventsFromNotificationCenter();
		// Nothing was registered for an item without events, so removal stops here.
		if(!levelItem.isEventsObject)
		{
			return;
		}
		
		if(levelItem.ownEventsEnable[EVENT_TO_SHOW_CUSTOM_ANIM])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_SHOW_CUSTOM_ANIM], toShowCustomAnim);
		}
		if(levelItem.ownEventsEnable[EVENT_TO_ACTIVE])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVE], toActive);
		}
		if(levelItem.ownEventsEnable[EVENT_TO_NOT_ACTIVE])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_NOT_ACTIVE], toNonActive);
		}
	}
	
	private void toShowCustomAnim(object sender)
	{
		// Removing first keeps a repeated trigger from adding the End handler twice.
		graphix.state.End -= onCustomAnimShowed;
		
		// Played once, the custom animation ends and its End handler returns the ant to idle.
		graphix.loop = false;
		graphix.AnimationName = customAnimName;
		graphix.state.End += onCustomAnimShowed;
		// The configured sound, if any, plays 0.7 seconds in.
		if(customAnimSound != string.Empty)
		{
			DelayPlaySound(customAnimSound, 0.7f);
		}
	}
		
	private void onCustomAnimShowed(Spine.AnimationState state, int trackIndex)
	{
		Debug.Log("onCustomAnimShowed");
		graphix.state.End -= onCustomAnimShowed;
		idle();
	}
	
	private void toActive(object sender)
	{
		isActive = true;
		if(onActiveChanged != null)
		{
			onActiveChanged(this);
		}
	}
	
	private void toNonActive(object sender)
	{
		isActive = false;
		if(onActiveChanged != null)
		{
			onActiveChanged(this);
		}
	}
	
	public void go(Vector3 targetPoint_in)
	{
		// Walking cancels a pending return to idle from a custom animation.
		graphix.state.End -= onCustomAnimShowed;
		graphix.loop = true;
		
		targetPoint = tk2dCamera.Instance.ScreenCamera.ScreenToWorldPoint(targetPoint_in);
		// Depth is taken from the ant so only x and y come from the tap.
		targetPoint = new Vector3(targetPoint.x, targetPoint.y, transform.position.z);
		addFlag(targetPoint);
		// A target exactly level with the ant on x counts as left.
		if(targetPoint.x > transform.position.x)
		{
			goRight();
		}
		else
		{
			goLeft();
		}
	}
	
	private void addFlag(Vector3 flagPosition_in)
	{
		if(flag != null)
		{
			// Only one flag exists at a time; a new target replaces the previous one.
			Destroy(flag);
		}
		// The flag sits at the target x, 0.4 below the ant and one unit lower on z.
		Vector3 position = new Vector3(flagPosition_in.x, transform.position.y - 0.4f, transform.position.z - 1);
		GameObject flagPrefab = Resources.Load("prefabs/level/ant_flag") as GameObject;
		flag = Instantiate(flagPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
		flag.transform.parent = GameObject.Find("level_container").transform;
		flag.transform.position = position;
		PlaySound("Ant_SettingFlag");
	}
	
	private void goLeft()
	{
		forceMode = 1;
		graphix.loop = true;
		graphix.AnimationName = "go";
		graphix.Reset();
		graphix.skeleton.FlipX = true;
	}
	
	private void goRight()
	{
		forceMode = -1;
		graphix.loop = true;
		graphix.AnimationName = "go";
		graphix.Reset();
		graphix.skeleton.FlipX = false;
	}
	
	void Update () 
	{
		checkTargetPoint();
		updateJointVelocity();
	}
	
	private void updateJointVelocity()
	{
		// With speed 100, forceMode -1 and stopModificator 1 the x velocity is 100; the y velocity
		// is kept so vertical motion stays with physics.
		circle.velocity = new Vector2(-speed * forceMode * stopModificator, circle.velocity.y);
	}
	
	private void checkTargetPoint()
	{
		// Vector3.zero marks that no target is set, and then the ant stays still.
		if (targetPoint != Vector3.zero)
		{
			// Arriving within 0.1 on x stops the ant, returns it to idle and clears the target.
			if(Mathf.Abs(transform.position.x - targetPoint.x) < 0.1f)
			{
				stopModificator = 0 ;
				idle();
				this.targetPoint = Vector3.zero;
			}
			else
			{
				stopModificator = 1;
			}
		}
		else
		{
			stopModificator = 0;
		}
	}
	
	private void idle()
	{
		// Keeps the facing direction across the animation reset.
		bool isFlipped = graphix.skeleton.FlipX;
		
		graphix.loop = true;
		if(flag != null)
		{
			Destroy(flag);
		}
		
		stopModificator = 0;
		graphix.AnimationName = "statics";
		graphix.Reset();
		graphix.skeleton.FlipX = isFlipped;
	}
}
