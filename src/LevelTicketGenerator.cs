/*
 * Runs a ticket dispenser. Each cycle parks the scene's "ticket" object at the generation point,
 * frozen and hidden, while the Spine "appearance" animation plays once. When that animation
 * completes, the dispenser is ready. A button press then releases the ticket to physics, shows it
 * and freezes the animation. When a collider under the ticket reaches the trigger, the cycle
 * starts again.
 */
using UnityEngine;

public class LevelTicketGenerator : LevelObject {
    SkeletonAnimation graphix;
    BaseUIItem button;
    GameObject ticket;

    Vector3 returnPosition;
    ColliderExtension trigger;
    /// <summary>
    /// Set by the animation-complete callback and cleared by a button press, so each generated
    /// ticket can be released only once.
    /// </summary>
    bool isReady = false;
    public override void configurate() {
        base.configurate();
        graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
        trigger = transform.FindChild("colliders").FindChild("trigger").GetComponent<ColliderExtension>();
        trigger.onColliderEnter_evnt += onTriggerEnter;
        button = transform.FindChild("button").GetComponent<BaseUIItem>();
        button.onPressed_evnt += addTicket;
        ticket = GameObject.Find("ticket");
        returnPosition = transform.FindChild("generation_point").position;
        generateTicket();
    }

    void onTriggerEnter(Collider2D collider_in) {
        // Matches colliders whose grandparent is named "ticket", i.e. colliders nested under the
        // ticket's colliders node.
        if (collider_in.transform.parent.parent.name == "ticket") {            
            generateTicket();
        }
    }

    void generateTicket() {
        // Kinematic keeps the hidden ticket from falling while it waits at the generation point.
        ticket.GetComponent<LevelItem>().rigidbodyObject.rigidbody2D.isKinematic = true;
        ticket.transform.FindChild("graphics").gameObject.SetActive(false);
        // Keeps the ticket's own z so its draw depth is unchanged.
        ticket.transform.position = new Vector3(returnPosition.x, returnPosition.y, ticket.transform.position.z);         
        setState("appearance", false);
        graphix.timeScale = 1;

        // Subscribed on each cycle and removed in ticketIsReady, so the completion handler fires
        // once per generated ticket.
        graphix.state.Complete += ticketIsReady;
    }

    void ticketIsReady(Spine.AnimationState state, int trackIndex, int loopCount) {
        graphix.state.Complete -= ticketIsReady;

        isReady = true;
    }

    void addTicket(BaseUIItem button_in) {
        if (isReady) {
            ticket.GetComponent<LevelItem>().rigidbodyObject.rigidbody2D.isKinematic = false;
            ticket.transform.FindChild("graphics").gameObject.SetActive(true);

            isReady = false;

            // Restarted even when it is the clip already set, and held on its first frame by
            // timeScale 0 until the next generateTicket sets it back to 1.
            setState("appearance", false, true);
            graphix.timeScale = 0;
        }
    }

    void setState(string name_in, bool isLoop_in = true, bool isHard = false) {
        // Skips restarting a clip that is already set, unless isHard forces it.
        if (graphix.AnimationName == name_in && !isHard) return;

        graphix.gameObject.SetActive(false);
        // Reset can rebuild the skeleton, so the horizontal flip is saved here and restored after
        // it.
        var flip = graphix.skeleton.flipX;

        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        graphix.Reset();
        graphix.skeleton.flipX = flip;
        graphix.gameObject.SetActive(true);
    }
}
