/*
 * Keeps a Spine animation frozen until the scene's "Skeleton Generator Button" is pressed, then
 * plays "open" once. configurate freezes it with timeScale 0 and subscribes to the button; the
 * first press unfreezes it and unsubscribes, so later presses do nothing.
 */
using UnityEngine;

public class LeveSkeletonGenerator : LevelObject
{
	
	private SkeletonAnimation graphix;
	
	public override void configurate()
	{
		base.configurate();
		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		graphix.timeScale = 0;
		GameObject.Find("Skeleton Generator Button").GetComponent<LevelPhysicsButton>().onPressed_evnt += open;
	}
	
	private void open(LevelPhysicsButton button_in)
	{
		graphix.timeScale = 1;
		setState("open", false);
		GameObject.Find("Skeleton Generator Button").GetComponent<LevelPhysicsButton>().onPressed_evnt -= open;
	}
	
	private void setState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        // Skips restarting an animation that is already current unless isHard forces it.
        if(graphix.AnimationName == name_in && !isHard)
        {
            return;
        }
        
        graphix.gameObject.SetActive(false); //from-to, because bugs from spine
        // The flip is saved and restored around Reset so the restart keeps the facing direction.
        bool isFlipped = graphix.skeleton.flipX;
        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        graphix.Reset();
        graphix.skeleton.flipX = isFlipped;
        graphix.gameObject.SetActive(true);
    }
}
