/*
 * A king character kept hidden until a physics button is pressed. It then appears, makes bob's
 * body kinematic a tenth of a second later, and switches to a looping hold pose when the first
 * animation completes. death plays the non-looping disappear animation and restores bob's physics
 * half a second later.
 */
using UnityEngine;
using Spine;

public class LevelMouseKing : LevelObject
{
    private SkeletonAnimation graphix;

    private LevelPhysicsButton button;

    private BobController bob;

    public override void configurate()
    {
        base.configurate();

        graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
        // Hidden until appears; the animation that completes into hold is whatever is set on the
        // skeleton.
        graphix.gameObject.SetActive(false);

        button = GameObject.Find("Mouse King Button").GetComponent<LevelPhysicsButton>();

        button.onPressed_evnt += appears;
    }

    private void appears(LevelPhysicsButton button_in)
    {
        graphix.gameObject.SetActive(true);

        // bob is looked up by name here, and bobIsFree reuses the same reference, so death relies
        // on appears having run.
        bob = GameObject.Find("bob").GetComponent<BobController>();
        Invoke("stopBob", 0.1f);

        button.onPressed_evnt -= appears;
        graphix.state.Complete += hold;
    }

    private void stopBob()
    {
        bob.rigidbody2D.isKinematic = true;
    }

    private void hold(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        graphix.state.Complete -= hold;
        changeState("king_rat_holds");
    }

    public void death()
    {
        changeState("king_rat_disappears", false);

        Invoke("bobIsFree", 0.5f);
    }

    private void bobIsFree()
    {
        bob.rigidbody2D.isKinematic = false;
    }

    private void changeState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        if (graphix.AnimationName == name_in && !isHard)
            return;

        graphix.gameObject.SetActive(false);

        bool flip = graphix.skeleton.flipX;
        graphix.loop            = isLoop_in;
        graphix.AnimationName   = name_in;
        graphix.Reset();
        graphix.skeleton.flipX  = flip;
        
        graphix.gameObject.SetActive(true);
    }
}
