/*
 * A lava projectile that breaks on contact. Its trigger ignores colliders named main or idle. A
 * sensor under bob sets bob on fire and notifies the hamster that spawned it, while any other
 * non-trigger collider just breaks the lava. Breaking plays the scatter animation and stops the
 * particles. The graphics and first collider are removed when the animation ends, and the whole
 * object after three seconds.
 */
using UnityEngine;
using Spine;

public class LevelLavaObject : LevelObject 
{
	private ColliderExtension trigger;
	private SkeletonAnimation graphix;

	public LevelHamsterWithLava hamster;

	public override void configurate()
    {
        base.configurate();

		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();

		trigger = transform.FindChild("colliders").FindChild("trigger").GetComponent<ColliderExtension>();
        	trigger.onColliderEnter_evnt += onColliderEnter;
    }

    private void onColliderEnter(Collider2D collider_in)
    {
		// These names return early and keep the subscription active.
		if (collider_in.name == "main" || collider_in.name == "idle")
			return;

		if (collider_in.name == "sensor")
		{
			if (collider_in.transform.parent.name == "bob")
			{
				// Unsubscribed first, so a second contact cannot break the lava twice.
				trigger.onColliderEnter_evnt -= onColliderEnter;
				crash();

				collider_in.transform.parent.GetComponent<BobController>().fire();
				// hamster is set by the spawner right after instantiation.
				hamster.bobIsInFire();
			}
		}
		else
        if(!collider_in.isTrigger)
        {
            trigger.onColliderEnter_evnt -= onColliderEnter;
            crash();
        }
    }

	private void crash()
	{
		changeState("scatters", false, true);
		graphix.state.Complete += removePhysics;

		transform.FindChild("Particle System").GetComponent<ParticleSystem>().loop = false;
		transform.FindChild("Particle System").GetComponent<ParticleSystem>().emissionRate = 1;
		transform.FindChild("Particle System").GetComponent<ParticleSystem>().Stop();

		Invoke("removeFromLevel", 3);
	}

	private void removePhysics(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        graphix.state.Complete -= removePhysics;

		// Graphics and collider are removed first, while the object itself lives on until
		// removeFromLevel destroys it.
		Destroy(graphix.gameObject);
		Destroy(transform.FindChild("colliders").GetChild(0).gameObject);
    }

	private void removeFromLevel()
	{
		Destroy(gameObject);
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
