/*
 * Drives the tutorial juice glass. It starts with the "juice_has" animation. When Bob's sensor
 * touches the glass, it switches to the drinking animation and sound. When the glass reaches the
 * "Juice Trigger", it plays the landing animation and sound, freezes the glass and stops listening
 * for collisions.
 */
using UnityEngine;



public class LevelTutorialJuice : LevelObject {

    ColliderExtension trigger;
    SkeletonAnimation graphix;

    public override void configurate() {
        base.configurate();
        trigger = GetComponent<ColliderExtension>();
        graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
        graphix.AnimationName = "juice_has";

        trigger.onColliderEnter_evnt += onTriggerEnter;

    }

    void onTriggerEnter(Collider2D collider_in) {
        // Bob's contact is recognised by a collider named "sensor" whose parent is "bob". This
        // branch keeps the handler subscribed, so it can fire again.
        if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob") {
			graphix.AnimationName = "drinks";
			PlaySound("bob_drinks");
        } else if (collider_in.transform.parent.parent.name == "Juice Trigger") {
            PlaySound("glass_put");
			graphix.AnimationName = "jumps_on_the_table";

            rigidbody2D.isKinematic = true;
			// Turns off the first child under "colliders" so the settled glass no longer collides.
			transform.FindChild("colliders").GetChild(0).gameObject.SetActive(false);


            trigger.onColliderEnter_evnt -= onTriggerEnter;

            // Moves the glass 2 units along z, changing its draw depth on the table.
            transform.position += new Vector3(0, 0, 2);

        }
    }
}
