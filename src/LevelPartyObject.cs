/*
 * Three snails, each with its own physics button, share one callback that compares the sender to
 * tell them apart. A press sets that snail's skeleton to a non-looping disappear animation,
 * disables its first collider child, plays two sounds and unsubscribes that button, so each snail
 * reacts once. Only the second snail goes further: when its animation completes, it switches to a
 * looping final animation.
 */
using UnityEngine;

using Spine;

public class LevelPartyObject : LevelObject
{
    private GameObject snailFirst;
    private GameObject snailSecond;
    private GameObject snailThird;

    private LevelPhysicsButton buttonFirst;
    private LevelPhysicsButton buttonSecond;
    private LevelPhysicsButton buttonThird;
    

    public override void configurate()
    {
        base.configurate();

        snailFirst              = transform.FindChild("snail_1").gameObject;

        buttonFirst = transform.FindChild("snail_1_button").GetComponent<LevelPhysicsButton>();
        buttonFirst.onPressed_evnt += onButtonPressed;

        snailSecond = transform.FindChild("snail_2").gameObject;
        buttonSecond = transform.FindChild("snail_2_button").GetComponent<LevelPhysicsButton>();
        buttonSecond.onPressed_evnt += onButtonPressed;

        snailThird = transform.FindChild("snail_punk").gameObject;
        buttonThird = transform.FindChild("snail_punk_button").GetComponent<LevelPhysicsButton>();
        buttonThird.onPressed_evnt += onButtonPressed;

    }

    private void onButtonPressed(LevelPhysicsButton button_in)
    {
        // Reference comparison; a button not among the three falls through every branch and
        // nothing happens.
        if (button_in == buttonFirst)
        {
            SkeletonAnimation graphix = snailFirst.transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
            graphix.loop = false;
            // The animation is changed by setting AnimationName directly, with no Reset or flip
            // handling.
            graphix.AnimationName = "club_statics_disappears";

            buttonFirst.onPressed_evnt -= onButtonPressed;
            // Only the first child under colliders is turned off; any other colliders stay active.
            snailFirst.transform.FindChild("colliders").GetChild(0).gameObject.SetActive(false);

            PlaySound("Door_Right");
            PlaySound("Snail_Fail2");
        }
        else if (button_in == buttonSecond)
        {
            PlaySound("Spring_Activate");
            
            PlaySound("BoxDropped");
            SkeletonAnimation graphix = snailSecond.transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
            graphix.loop = false;
            graphix.AnimationName = "club_disappears";
            // Only this snail waits for completion to move to a final pose.
            graphix.state.Complete += secondSnailIsCrashed;

            buttonSecond.onPressed_evnt -= onButtonPressed;
            snailSecond.transform.FindChild("colliders").GetChild(0).gameObject.SetActive(false);

            
        }
        else if (button_in == buttonThird)
        {
            PlaySound("LightFalling");
            PlaySound("Snail_Fail1");
            
            SkeletonAnimation graphix = snailThird.transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
            graphix.loop = false;
            graphix.AnimationName = "club_disappears";

            buttonThird.onPressed_evnt -= onButtonPressed;
            snailThird.transform.FindChild("colliders").GetChild(0).gameObject.SetActive(false);
        }
    }

    private void secondSnailIsCrashed(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        SkeletonAnimation graphix = snailSecond.transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
        // Unsubscribed first, so the completions of the looping final animation do not run this
        // again.
        graphix.state.Complete -= secondSnailIsCrashed;

        graphix.loop = true;
        graphix.AnimationName = "club_fixated finally";
    }
}
