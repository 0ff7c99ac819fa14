/*
 * A fire hazard that switches on and off. A plain object starts hidden, then repeats fireOn,
 * fireTime seconds, fireOff, interval seconds, through Invoke. An events object is switched only
 * by notifications for on, off and toggle, and isOn sets its starting state. The damage trigger is
 * active only from the end of the appearance animation until fade starts. Touching Bob calls
 * fire() and cancels the timed cycle.
 */
using System;
using UnityEngine;
using Spine;

public class LevelFireInterval : LevelObject
{
    public const int EVENT_TO_SWITCH_ON = 0;
    public const int EVENT_TO_SWITCH_OFF = 1;
    public const int EVENT_TO_SWITCH = 2;

    public float delayBeforeStart = 0f;

    /// <summary>
    /// With delayBeforeStart 0, fireTime 5 and interval 5, fire appears at 0 s, fades at 5 s and
    /// appears again at 10 s.
    /// </summary>
    public float fireTime = 5f;
    public float interval = 5f;
    public bool isOn = true;

    ColliderExtension trigger;
    SkeletonAnimation graphix;
    // ------------------
    public LevelFireInterval()
    {

    }

    // configurate
    public override void configurate()
    {
        base.configurate();

        // init of sprite
        trigger = transform.FindChild("colliders").FindChild("trigger").GetComponent<ColliderExtension>();
        graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();

        trigger.onColliderEnter_evnt += onColliderEnter;

        // Stays off until fireIsOn runs at the end of the appearance animation.
        trigger.gameObject.SetActive(false);

        if (levelItem.isEventsObject)
        {
            if (isOn)
            {
                // An events object that starts on plays its appearance at once.
                fireOnByEvent(this);
            }
            else
            {
                graphix.renderer.enabled = false;
                graphix.enabled = false;
            }
        }
        else
        {
            graphix.renderer.enabled = false;
            graphix.enabled = false;

            Invoke("fireOn", delayBeforeStart);
        }
    }  

    // add events from LevelItem to Notification Center
    public override void addEventsToNotificationCenter()
    {
        base.addEventsToNotificationCenter();

        // Plain objects register nothing; their timers drive them.
        if (!levelItem.isEventsObject)
            return;

        if (levelItem.ownEventsEnable[EVENT_TO_SWITCH_ON])
        {
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_SWITCH_ON], fireOnByEvent);
        }

        if (levelItem.ownEventsEnable[EVENT_TO_SWITCH_OFF])
        {
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_SWITCH_OFF], fireOffByEvent);
        }

        if (levelItem.ownEventsEnable[EVENT_TO_SWITCH])
        {
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_SWITCH], switchFireByEvent);
        }
    }

    // remove events
    protected override void removeEventsFromNotificationCenter()
    {
        base.removeEventsFromNotificationCenter();

        if (!levelItem.isEventsObject)
            return;

        if (levelItem.ownEventsEnable[EVENT_TO_SWITCH_ON])
        {
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_SWITCH_ON], fireOnByEvent);
        }

        if (levelItem.ownEventsEnable[EVENT_TO_SWITCH_OFF])
        {
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_SWITCH_OFF], fireOffByEvent);
        }

        if (levelItem.ownEventsEnable[EVENT_TO_SWITCH])
        {
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_SWITCH], switchFireByEvent);
        }
    }


    private void onColliderEnter(Collider2D collider_in)
    {
        if (collider_in.name == "sensor" &&
            collider_in.transform.parent.name == "bob")
        {
            // Bob is hit once, and cancelling both timers stops the cycle wherever it stands.
            trigger.onColliderEnter_evnt -= onColliderEnter;

            collider_in.transform.parent.GetComponent<BobController>().fire();

            CancelInvoke("fireOn");
            CancelInvoke("fireOff");
        }
    }

    private void fireOnByEvent(System.Object sender_in)
    {
        fireOn();
    }

    private void fireOn()
    {
        isOn = true;

        // The appearance plays once; its Complete handler then switches to the looping fire and
        // enables the trigger.
        graphix.loop = false;
        graphix.AnimationName = "appearance";
        graphix.Reset();
        graphix.state.Complete += fireIsOn;

        graphix.renderer.enabled = true;
        graphix.enabled = true;

        if(!levelItem.isEventsObject)
        {
            // Only timed objects schedule their own switch-off.
            Invoke("fireOff", fireTime);
        }
    }

    private void fireIsOn(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        trigger.gameObject.SetActive(true);

        graphix.state.Complete -= fireIsOn;

        graphix.loop = true;
        graphix.AnimationName = "looped_fire";
    }

    private void fireOffByEvent(System.Object sender_in)
    {
        fireOff();
    }

    private void fireOff()
    {
        // An off during the appearance detaches fireIsOn, so the trigger does not come on
        // afterwards.
        graphix.state.Complete -= fireIsOn;

        isOn = false;

        graphix.loop = false;
        graphix.AnimationName = "fade";

        // The trigger is off as soon as the fade begins.
        trigger.gameObject.SetActive(false);

        if (!levelItem.isEventsObject)
        {
            Invoke("fireOn", interval);
        }
    }

    private void switchFireByEvent(System.Object sender)
    {
        // The toggle is decided by isOn, which fireOn and fireOff keep up to date.
        if(isOn)
        {
            fireOff();
        }
        else
        {
            fireOn();
        }
    }
}
