/*
 * An attacker kept hidden and kinematic until its button is pressed. It then rolls by setting the
 * circle body's angular velocity every frame. When a collider under an object named Mouse King
 * enters the trigger, it stops spinning and plays the attack. The king's death is called 0.3
 * seconds later, and a looping final pose replaces the attack when it ends.
 */
using UnityEngine;
using Spine;

public class LevelMouseKingsKiller : LevelObject
{
    private SkeletonAnimation graphix;

    private ColliderExtension trigger;

    private BaseUIItem button;

    [HideInInspector]public Rigidbody2D circle;

    /// <summary>
    /// 0 before show and after the attack, 1 while rolling; multiplying by it halts the spin.
    /// </summary>
    private int stopModificator;

    public float speed = 100;
    /// <summary>
    /// Taken from localScale.x, so a mirrored object spins the other way; for example, speed 100
    /// with scale -1 gives -100.
    /// </summary>
    private float forceMode = -1;

    private LevelMouseKing king;

    public override void configurate()
    {
        base.configurate();

        graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
        graphix.gameObject.SetActive(false);

        circle = transform.FindChild("circle").rigidbody2D;
        forceMode = transform.localScale.x;

        // Kinematic until show, so the body is not moved by physics while hidden.
        rigidbody2D.isKinematic = true;

        trigger = transform.FindChild("colliders").FindChild("trigger").GetComponent<ColliderExtension>();
        trigger.onColliderEnter_evnt += onTriggerEnter;

        button = GameObject.Find("Mouse Kings Killer Button").GetComponent<BaseUIItem>();
        button.onPressed_evnt += show;
    }

    private void show(BaseUIItem button_in)
    {
        button.onPressed_evnt -= show;

        rigidbody2D.isKinematic = false;
        graphix.gameObject.SetActive(true);
        stopModificator = 1;
    }

    private void Update()
    {
        updateJointVelocity();
    }

    private void updateJointVelocity()
    {
        // Runs every frame, even before show, when stopModificator is 0 and the result is 0.
        circle.angularVelocity = speed * forceMode * stopModificator;
    }

    private void onTriggerEnter(Collider2D collider_in)
    {
        // The king reference found here is what kingDeath uses later.
        if (collider_in.transform.parent.parent.name == "Mouse King")
        {
            trigger.onColliderEnter_evnt -= onTriggerEnter;

            king = collider_in.transform.parent.parent.GetComponent<LevelMouseKing>();

            killMouseKing();
        }
    }

    private void killMouseKing()
    {
        stopModificator = 0;
        setState("nutcracker_attacks", false);
        
        graphix.state.Complete += final;
        Invoke("kingDeath", 0.3f);
    }

    private void kingDeath()
    {
        king.death();
    }

    private void final(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        graphix.state.Complete -= final;
        setState("nutcracker_fixatedfinal");
    }

    public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        if (graphix.AnimationName == name_in && !isHard)
            return;

        graphix.gameObject.SetActive(false);

        bool flip = graphix.skeleton.flipX;
        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        graphix.Reset();
        graphix.skeleton.flipX = flip;

        graphix.gameObject.SetActive(true);
    }
}
