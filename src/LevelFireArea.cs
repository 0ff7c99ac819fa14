/*
 * A one-shot fire zone: when Bob's sensor enters the trigger child, Bob's fire() is called and the
 * whole object is destroyed.
 */
using UnityEngine;

public class LevelFireArea : LevelObject
{
    ColliderExtension trigger;

    // ------------------
    public LevelFireArea()
    {

    }

    // configurate
    public override void configurate()
    {
        base.configurate();

        // init of trigger
        trigger = transform.FindChild("colliders").FindChild("trigger").GetComponent<ColliderExtension>();

        trigger.onColliderEnter_evnt += onColliderEnter;
    }
       
    private void onColliderEnter(Collider2D collider_in)
    {
        if (collider_in.name == "sensor" &&
            collider_in.transform.parent.name == "bob")
        {
            // Unsubscribing first keeps the handler from running again before Destroy takes effect
            // at the end of the frame.
            trigger.onColliderEnter_evnt -= onColliderEnter;

            collider_in.transform.parent.GetComponent<BobController>().fire();  

            Destroy(gameObject);
        }
    }
}
