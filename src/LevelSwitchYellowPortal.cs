/*
 * Extends the magic portal into a rotating set named "first", "second", "third", and optionally
 * "fourth" and "fiths" under one parent. configurate chains nextPortal from "second" to "third",
 * then through "fourth" and "fiths" when they exist, and back to "second". It hides every portal
 * from "third" on and leaves only "first" and "second" active. A switch event hides the current
 * connected portal, moves the connection to that portal's nextPortal, shows the new one and points
 * it back at this portal.
 */
using UnityEngine;

public class LevelSwitchYellowPortal : LevelMagicPortal
{
	public const int EVENT_TO_SWITCH = 0;
	public const int EVENT_ON_SWITCHED = 0;
	
	private SkeletonAnimation graphix;
	[HideInInspector]
	public LevelMagicPortal nextPortal;
	/// <summary>
	/// Cleared for every portal after "second"; exits are ignored while it is false.
	/// </summary>
	private bool isActive = true;
	
	public override void configurate ()
	{
		base.configurate();

		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		
		if (name == "second")
		{
			nextPortal = transform.parent.FindChild("third").GetComponent<LevelMagicPortal>();
		}
		if (name == "third")
		{
			if (transform.parent.FindChild("fourth") != null)
			{
				nextPortal = transform.parent.FindChild("fourth").GetComponent<LevelMagicPortal>();
			}
			else
			{
				nextPortal = transform.parent.FindChild("second").GetComponent<LevelMagicPortal>();	
			}
			// Hidden until a later switch calls show on it.
			gameObject.SetActive(false);
		}
		if (name == "fourth")
		{
			if (transform.parent.FindChild("fiths") != null)
			{
				nextPortal = transform.parent.FindChild("fiths").GetComponent<LevelMagicPortal>();
			}
			else
			{
				nextPortal = transform.parent.FindChild("second").GetComponent<LevelMagicPortal>();	
			}
			gameObject.SetActive(false);
		}
		if (name == "fiths")
		{
			nextPortal = transform.parent.FindChild("second").GetComponent<LevelMagicPortal>();
			gameObject.SetActive(false);
		}
	
		// Every name other than "first" and "second" starts inactive.
		if (name != "first" && name != "second")
		{
			isActive = false;
		}
	}
	
	public override void addEventsToNotificationCenter ()
	{
		base.addEventsToNotificationCenter();
		
		if (levelItem.ownEventsEnable[EVENT_TO_SWITCH])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_SWITCH], switchPortal);
		}
	}
	
	protected override void removeEventsFromNotificationCenter ()
	{
		base.removeEventsFromNotificationCenter();
		
		if (levelItem.ownEventsEnable[EVENT_TO_SWITCH])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_SWITCH], switchPortal);
		}
	}
	
	/// <summary>
	/// Every portal in the chain must carry LevelSwitchYellowPortal. For example, with "first"
	/// connected to "second" in a three-portal set, a switch hides "second", shows "third" and sets
	/// the connectedPortal of "third" to this portal.
	/// </summary>
	private void switchPortal(object sender)
	{
		PlaySound("Switch_YellowPortal");
		connectedPortal.GetComponent<LevelSwitchYellowPortal>().hide();
		
		connectedPortal = connectedPortal.GetComponent<LevelSwitchYellowPortal>().nextPortal;

		connectedPortal.GetComponent<LevelSwitchYellowPortal>().show();
		connectedPortal.connectedPortal = this;  
	}
	
	public void show()
	{
		gameObject.SetActive(true);
		
		// Both End handlers are removed before one is added, so repeated show and hide calls never
		// stack, and a pending hide cannot deactivate a portal that has just been shown.
		graphix.state.End -= onHidden;
		graphix.state.End -= onShow;
		setState("appears", false);
		graphix.state.End += onShow; 
	}
	
	private void onShow(Spine.AnimationState state, int trackIndex)
	{
		isActive = true;
		graphix.state.End -= onHidden;
		graphix.state.End -= onShow;
		setState("on");
		// Contacts are handled only after the appear animation ends; hide removes these handlers
		// again.
		trigger.onColliderEnter_evnt +=  onColliderEnter;
		trigger.onColliderExit_evnt += onColliderExit;
		trigger.gameObject.SetActive(true);
	}
	
	public void hide()
	{
		// The trigger goes off immediately, so bob cannot enter during the disappear animation.
		trigger.gameObject.SetActive(false);
		
		isActive = false;
		
		graphix.state.End -= onHidden;
		graphix.state.End -= onShow;
		setState("disappears", false);
		graphix.state.End += onHidden; 
		trigger.onColliderEnter_evnt -=  onColliderEnter;
		trigger.onColliderExit_evnt -= onColliderExit;
	}
	
	private void onHidden(Spine.AnimationState state, int trackIndex)
	{
		gameObject.SetActive(false);
		graphix.state.End -= onHidden;
	}
	
	protected override void onColliderExit(Collider2D collider_in)
	{
		if (!isActive) return;
		base.onColliderExit(collider_in);
	}
	
	/// <summary>
	/// Receives bob: places him at this portal's x and y, keeping his z, then unblocks him, makes
	/// his rigidbody non-kinematic and calls go.
	/// </summary>
	public override void show(BobController bob_in)
	{
		bob = bob_in;
		bobIsHere = true;
		
		bob.transform.position = new Vector3(transform.position.x, transform.position.y, bob.transform.position.z);
		bob.changeIsBlocked(false);
		bob.rigidbody2D.isKinematic = false;
		bob.go();
	}
	
	/// <summary>
	/// Restarts the animation unless it is unchanged and isHard is not set, keeping flipX across
	/// Reset.
	/// </summary>
	public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		if (graphix.AnimationName == name_in && !isHard) return;
		graphix.gameObject.SetActive(false);
		bool skeletonFlipX = graphix.skeleton.flipX;

		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = skeletonFlipX;  
		graphix.gameObject.SetActive(true);
	}
}
