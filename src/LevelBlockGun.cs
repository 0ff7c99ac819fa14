/*
 * Breaks a block once when crash is called: it plays the "destroyed" animation and turns its
 * collider off at once, then, when the animation ends, posts its first send event if enabled and
 * destroys its GameObject.
 */
using UnityEngine;

public class LevelBlockGun : LevelObject
{
	public const int EVENT_IS_PRESSED = 0;
	
	private SkeletonAnimation graphix;
	
	private bool isCrashed = false;
	
	public override void configurate()
	{
		base.configurate();
		
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
	}
	
	public void crash()
	{
		// isCrashed makes later calls do nothing, so the sound plays and the End handler is added
		// only once.
		if(isCrashed)
		{
			return;
		}
		isCrashed = true;
		PlaySound("GunBlock_Crash");
		setState("destroyed", false);
		transform.FindChild("colliders").GetChild(0).gameObject.SetActive(false);
		graphix.state.End += onCrashed;
	}
	
	private void onCrashed(Spine.AnimationState state, int trackIndex)
	{
		if(levelItem.sendEventsEnable[0])
		{
			NotificationCenter.getI.postNotification(levelItem.sendEvents[0], this);
		}
		graphix.state.End -= onCrashed;
		// Destroying the whole GameObject also removes the graphics child that raised this
		// callback.
		Destroy(this.gameObject);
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
