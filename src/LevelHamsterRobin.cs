/*
 * Runs a one-shot scripted scene in a fixed order. When a bag enters the trigger, the bag is
 * frozen and a jump animation plays, followed by a looping hold pose that unlocks the button.
 * Pressing the button plays a strike with a hurt sound, then switches to the beaten pose and gives
 * the bag its physics back. Each handler unsubscribes itself before the next one is wired, so
 * every stage fires once.
 */
using UnityEngine;
using Spine;

public class LevelHamsterRobin : LevelObject
{
    private GameObject bag;
    private SkeletonAnimation graphix;
    private int state;

    private ColliderExtension triger;

    private BaseUIItem button;

    public override void configurate()
    {
        base.configurate();
        
        graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();

        triger = transform.FindChild("colliders").FindChild("trigger").GetComponent<ColliderExtension>();
        triger.onColliderEnter_evnt += onTriggerEnter;

        button = transform.parent.FindChild("button").GetComponent<BaseUIItem>();
        // The button stays unclickable until the jump animation ends, so a press cannot come
        // before a bag is held.
        button.GetComponent<BoxCollider>().enabled = false;
        button.onPressed_evnt += onButtonPressed;
    }

    private void onTriggerEnter(Collider2D collider_in)
    {
        // Matches only colliders two levels below an object named bag; the reference kept here is
        // used again in beaten.
        if (collider_in.transform.parent.parent.name == "bag")
        {
            triger.onColliderEnter_evnt -= onTriggerEnter;

            bag = collider_in.transform.parent.parent.gameObject;
            // A kinematic body is not moved by gravity or collisions, so the bag stays still while
            // it is held.
            bag.GetComponent<LevelItem>().rigidbodyObject.rigidbody2D.isKinematic = true;

            changeState("RobinHood_jumps", false);
            graphix.state.Complete += idleWithBag;
        }
    }

    private void idleWithBag(Spine.AnimationState state, int trackIndex, int loopCount_in)
    {
        graphix.state.Complete -= idleWithBag;

        button.GetComponent<BoxCollider>().enabled = true;
        changeState("RobinHood_holds", true);
    }

    private void onButtonPressed(BaseUIItem button_in)
    {
        changeState("RobinHood_nut", false);
        graphix.state.Event += graphicsEvent;

        button.onPressed_evnt -= onButtonPressed;
        graphix.state.Complete += beaten;
    }

    private void beaten(Spine.AnimationState state, int trackIndex, int loopCount_in)
    {
        graphix.state.Complete -= beaten;
        changeState("RobinHood_beaten");

        bag.GetComponent<LevelItem>().rigidbodyObject.rigidbody2D.isKinematic = false;
    }

    private void graphicsEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.Data.Name == "snd_5")
        {
            PlaySound("hamster_hurt");
        }
    }

    /// <summary>
    /// Skipped if the animation is already current, unless isHard forces a replay. The flip is
    /// saved before Reset and restored after it, so the facing survives the change.
    /// </summary>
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
