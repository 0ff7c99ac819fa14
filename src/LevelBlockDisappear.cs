/*
 * Pairs two blocks named "first" and "second" so that tapping the visible one hides it and shows
 * its partner, swapping colliders, touch zones and Spine animations. The block named "first" links
 * both blocks in configurate and starts visible; the other starts hidden. With isBLock set, taps
 * are ignored until the block's own activation event arrives, and hiding posts the configured send
 * event.
 */
using UnityEngine;

public class LevelBlockDisappear : LevelObject
{
	private static int ACTIVE_BLOCK = 0;
	private static int END = 0;
	public bool isVisible = true;
	public bool isBLock;
	public LevelBlockDisappear connectedBlock;
	private SkeletonAnimation graphix;
	private tk2dUIItem touchZone;
	
	public override void configurate()
	{
		base.configurate();
		
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		touchZone = transform.FindChild("touch_zone").GetComponent<tk2dUIItem>();
		touchZone.OnDown += onTouchDown;
		
		// Only "first" sets up the link in both directions, so "second" depends on it for its
		// connectedBlock.
		if(name == "first")
		{
			connectedBlock = transform.parent.FindChild("second").GetComponent<LevelBlockDisappear>();
			connectedBlock.connectedBlock = this;
			setState("unit_has", true);
		}
		else
		{
			setState("no_unit", true);
			transform.FindChild("colliders").GetChild(0).gameObject.SetActive(false);
			touchZone.gameObject.SetActive(false);
			isVisible = false;
		}
		// This runs after the branch above, so isBLock disables touch even on the visible block.
		if(isBLock)
		{
			touchZone.gameObject.SetActive(false);
		}
	}
	
	public override void addEventsToNotificationCenter()
	{
		base.addEventsToNotificationCenter();
		
		if(levelItem.ownEventsEnable[ACTIVE_BLOCK])
		{
			NotificationCenter.getI.addCallback(levelItem.ownEvents[ACTIVE_BLOCK], onActivate);
		}
	}
	
	protected override void removeEventsFromNotificationCenter()
	{
		base.removeEventsFromNotificationCenter();
		
		if(levelItem.ownEventsEnable[ACTIVE_BLOCK])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[ACTIVE_BLOCK], onActivate);
		}
	}
	
	private void onActivate(object sender)
	{
		// Unsubscribes itself so activation happens only once.
		if(levelItem.ownEventsEnable[ACTIVE_BLOCK])
		{
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[ACTIVE_BLOCK], onActivate);
		}
		isBLock = false;
		touchZone.gameObject.SetActive(true);
	}
	
	private void onTouchDown()
	{
		// Taps on a hidden block are ignored.
		if(!isVisible)
		{
			return;
		}
		touchZone.OnDown -= onTouchDown;
		hide();
	}
	
	private void show()
	{
		isVisible = true;
		touchZone.OnDown += onTouchDown;
		setState("appears", false);
		graphix.state.End += onShowed;
		transform.FindChild("colliders").GetChild(0).gameObject.SetActive(true);
		touchZone.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// After the one-shot "appears" ends, the block settles into the looping "unit_has" state.
	/// </summary>
	private void onShowed(Spine.AnimationState state, int trackIndex)
	{
		graphix.state.End -= onShowed;
		setState("unit_has", true);
	}
	
	public void hide()
	{
		PlaySound("BWI_Press");
		if(levelItem.sendEventsEnable[END])
		{
			NotificationCenter.getI.postNotification(levelItem.sendEvents[END], this);
		}
		// The partner begins appearing before this block starts its disappear animation.
		connectedBlock.show();
		isVisible = false;
		// Dropping onShowed stops an appear animation still running from switching back to the
		// visible loop when it ends.
		graphix.state.End -= onShowed;
		setState("disappears", false);
		graphix.state.End += onHidden;
		transform.FindChild("colliders").GetChild(0).gameObject.SetActive(false);
		touchZone.gameObject.SetActive(false);
	}
	
	private void onHidden(Spine.AnimationState state, int trackIndex)
	{
		graphix.state.End -= onHidden;
		setState("no_unit", true);
	}
	
	/// <summary>
	/// Skips restarting the current animation unless isHard; the flip survives Reset.
	/// </summary>
	public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        if(graphix.AnimationName == name_in && !isHard)
        {
            return;
        }
        
        graphix.gameObject.SetActive(false); //from-to, because bugs from spine
        bool isFlipped = graphix.skeleton.flipX;
        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        graphix.Reset();
        graphix.skeleton.flipX = isFlipped;
        graphix.gameObject.SetActive(true);
    }
}
