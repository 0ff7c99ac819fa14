/*
 * Spawns a lava object at the lava_point child every lavaInterval seconds: addLavaObject
 * reschedules itself with Invoke and gives each spawn a reference back to this component. When
 * bobIsInFire is called, the schedule is cancelled and a forced, non-looping laughing animation
 * plays, with a sound on its snd_1 event.
 */
using System;
using UnityEngine;
using Spine;

public class LevelHamsterWithLava : LevelObject
{
	public float lavaInterval = 1f;

	private UnityEngine.Object lavaPrefab;

	private SkeletonAnimation graphix;

	public override void configurate()
    {
        base.configurate();

		lavaPrefab = Resources.Load("prefabs/level/unique_objects/lava_object");

		graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
		
		Invoke("addLavaObject", lavaInterval);
    }

	private void addLavaObject()
	{
		GameObject lava = Instantiate(lavaPrefab) as GameObject;
		lava.transform.position = transform.FindChild("lava_point").transform.position;

		// The spawned lava calls bobIsInFire through this reference.
		lava.GetComponent<LevelLavaObject>().hamster = this;

		Invoke("addLavaObject", lavaInterval);
	}

	public void bobIsInFire()
	{
		CancelInvoke("addLavaObject");
		// isHard replays the animation even if it is already the current one.
		changeState("with_vat_killbob", false, true);
		graphix.state.Event += graphicsEvent;
	}

    private void graphicsEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.Data.Name == "snd_1")
        {
            PlaySound("hamster_laughs");
        }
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
