/*
 * Plays a fireball-casting animation whenever one of up to three level-configured notifications is
 * posted. The events come from levelItem.ownEvents and ownEventsEnable at indexes 0 to 2. Adding
 * and removing check the same enable flags, so each registration made is undone. Between casts the
 * skeleton is disabled: active enables it, forces the non-looping cast and plays sounds, and
 * completeAnim disables it again when the cast ends.
 */
using System;
using UnityEngine;
using Spine;

public class LevelKvakerCastFireballs : LevelObject
{
    /// <summary>
    /// Indexes into levelItem.ownEvents and ownEventsEnable, one per wave.
    /// </summary>
    public const int EVENT_TO_ACTIVE_WAVE1 = 0;
    public const int EVENT_TO_ACTIVE_WAVE2 = 1;
    public const int EVENT_TO_ACTIVE_WAVE3 = 2;

    SkeletonAnimation graphix;

    public override void configurate()
    {
        base.configurate();
        graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
        // Disabled until the first cast.
        graphix.enabled = false;
        
        
    }

    public override void addEventsToNotificationCenter()
    {
        base.addEventsToNotificationCenter();
        if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE_WAVE1])
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_ACTIVE_WAVE1], active);
        if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE_WAVE2])
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_ACTIVE_WAVE2], active);
        if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE_WAVE3])
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_ACTIVE_WAVE3], active);

    }

    protected override void removeEventsFromNotificationCenter()
    {
        base.removeEventsFromNotificationCenter();
        if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE_WAVE1])
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVE_WAVE1], active);
        if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE_WAVE2])
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVE_WAVE2], active);
        if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE_WAVE3])
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVE_WAVE3], active);
    }

    private void active(UnityEngine.Object arg)
    {
        graphix.enabled = true;
        Debug.Log("ssss");
        PlaySound("Kvaker_Coming");
        // isHard restarts the cast even when it was the last animation played, so every wave shows
        // it from the start.
        setState("cast_fireball", false, true);
        DelayPlaySound("Kvaker_Attacking", 1);
        graphix.state.Complete += completeAnim;
        
    }

    private void completeAnim(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // Removed on completion so the next active call can hook it again without stacking
        // handlers.
        graphix.state.Complete -= completeAnim;
        graphix.enabled = false;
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
