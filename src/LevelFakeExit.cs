/*
 * A fake exit door with a pointer, both Spine skeletons, plus a LevelTrigger child. If Show_Door
 * is false at configurate, both skeletons and the trigger are disabled. The show event enables
 * them and plays "appears". When that finishes, it either swaps in the real "exit" object and
 * deactivates itself, or loops "statics". The hide event plays "disappear" and disables the
 * trigger. setState drives both skeletons together.
 */
using System;
using UnityEngine;
using Spine;

public class LevelFakeExit : LevelObject
{
    public const int EVENT_SHOW_EXIT = 0;
    public const int EVENT_HIDE_EXIT = 1;

    private LevelTrigger trigger;

    private SkeletonAnimation graphix;
    private SkeletonAnimation pointerx;

    public bool Show_Door = false;
    /// <summary>
    /// When set, the object named "exit" is hidden at configurate and shown once the appear
    /// animation finishes.
    /// </summary>
    public bool show_exit_door = false;


    private GameObject exit;
    // ---------------------
    public LevelFakeExit()
    {

    }

    // configurate
    public override void configurate()
    {
        base.configurate();
        //setup graphix
        // trigger
        graphix = transform.FindChild("graphics").GetComponent <SkeletonAnimation>();
        pointerx = transform.FindChild("pointer").GetComponent<SkeletonAnimation>();
        trigger = transform.FindChild("Trigger").GetComponent<LevelTrigger>();

        if(!Show_Door)
        {
            graphix.enabled = false;
            pointerx.enabled = false;
            trigger.gameObject.SetActive(false);
        }

        if(show_exit_door)
        {
            // GameObject.Find only returns active objects, so "exit" must be active when this
            // runs.
            exit = GameObject.Find("exit");
            exit.SetActive(false);
        }
    }

    // add events ot notofication center
    public override void addEventsToNotificationCenter()
    {
        base.addEventsToNotificationCenter();

        if (levelItem.ownEventsEnable[EVENT_SHOW_EXIT])
        {
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_SHOW_EXIT], showExit);
        }

        if (levelItem.ownEventsEnable[EVENT_HIDE_EXIT])
        {
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_HIDE_EXIT], hideExit);
        }
    }

    // remove events
    protected override void removeEventsFromNotificationCenter()
    {
        base.removeEventsFromNotificationCenter();

        if (levelItem.ownEventsEnable[EVENT_SHOW_EXIT])
        {
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_SHOW_EXIT], showExit);
        }

        if (levelItem.ownEventsEnable[EVENT_HIDE_EXIT])
        {
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_HIDE_EXIT], hideExit);
        }
    }

    private void hideExit(System.Object sender_in)
    {
        Show_Door = false;
        PlaySound("GhostExit_Hiding");
        // Not looped, so the disappear animation stops on its last frame.
        setState("disappear",false);
        trigger.gameObject.SetActive(false);


    }

    private void showExit(System.Object sender_in)
    {
        if(graphix.enabled == false)
        {
            graphix.enabled = true;
            pointerx.enabled = true;
        }
        
        Show_Door = true;
        // Looped, and Complete fires at the end of each loop, so staticsAnim detaches itself on
        // the first one.
        setState("appears",true);
        graphix.state.Complete += staticsAnim;
        trigger.gameObject.SetActive(true);
    }

    private void staticsAnim(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        graphix.state.Complete -= staticsAnim;

        if(show_exit_door)
        {
            exit.SetActive(true);
            // This object switches itself off and the real exit takes its place.
            this.gameObject.SetActive(false);
        }
        else
        {
            setState("statics", true);
        }
         
    }

    // change state of final part
    public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        // Only the door's animation name is compared, so the pointer is expected to match it.
        if (graphix.AnimationName == name_in && !isHard)
            return;

        graphix.gameObject.SetActive(false);
        pointerx.gameObject.SetActive(false);

        // The pointer copies the door's flip, not its own.
        var isFlipX = graphix.skeleton.flipX;
        graphix.loop = isLoop_in;
        pointerx.loop = isLoop_in;
        graphix.AnimationName = name_in;
        pointerx.AnimationName = name_in;
        graphix.Reset();
        pointerx.Reset();
        graphix.skeleton.flipX = isFlipX;
        pointerx.skeleton.flipX = isFlipX;
        graphix.gameObject.SetActive(true);
        pointerx.gameObject.SetActive(true);
    }
}
