/*
 * Blocks an area with a box collider until a configured level event arrives; then a sound plays,
 * the sprite fades to transparent and the collider is removed. configurate must run first, because
 * it finds the sprite and sizes the collider from it. addEventsToNotificationCenter then links the
 * event to hide, which starts the hideProcess coroutine that lowers alpha once per frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelDarkness : LevelObject
{
    public const int EVENT_TO_SHOW = 0;

    public const int EVENT_ON_HIDDEN = 0;

    private BoxCollider lockCollider;
    private tk2dSlicedSprite graphix;

    /// <summary>
    /// Alpha removed per second: at 1, a fully opaque sprite takes about one second to vanish.
    /// </summary>
    public float hideSpeed = 1f;
    public LevelDarkness()
    {

    }

    // configurate object
    public override void configurate()
    {
        base.configurate();
        lockCollider = GetComponent<BoxCollider>();
        graphix = transform.FindChild("graphics").GetComponent<tk2dSlicedSprite>();

        // Needs graphix already found, since the collider is centred and sized from the sprite.
        correctCollider();
    }

    // add events from LevelItem to Notification Center
    public override void addEventsToNotificationCenter()
    {
        base.addEventsToNotificationCenter();

        if (levelItem.ownEventsEnable[EVENT_TO_SHOW])
        {         
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_SHOW], hide);
        }
    }

    // remove events
    protected override void removeEventsFromNotificationCenter()
    {
        base.removeEventsFromNotificationCenter();

        if (levelItem.ownEventsEnable[EVENT_TO_SHOW])
        {
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_SHOW], hide);
        }
    }

    private void correctCollider()
    {
        lockCollider.center = graphix.transform.localPosition;
        // Sprite dimensions are divided by 100 and shrunk by 0.3 on each axis; dimensions 500 x
        // 300 give a collider of 4.7 x 2.7 x 1.
        lockCollider.size = new Vector3((graphix.dimensions.x / 100f) - 0.3f, 
                                        (graphix.dimensions.y / 100f) - 0.3f,
                                        1f);
    }

    private void hide(System.Object sender_in)
    {
        PlaySound("Lamp_On");

        // Started by name; each call starts a separate fade loop.
        StartCoroutine("hideProcess");
    }
    
    private IEnumerator hideProcess()
    {
        while (true)
        {
            // At hideSpeed 1 and 60 frames per second, alpha drops by about 0.0167 per frame.
            graphix.color = new Color(255f, 255f, 255f, graphix.color.a - (hideSpeed * Time.deltaTime));

            if (graphix.color.a <= 0f)
            {
                // The last subtraction can overshoot below zero, so alpha is pinned to exactly 0
                // before leaving the loop.
                graphix.color = new Color(255f, 255f, 255f, 0f);
                break;
            }

            yield return Time.deltaTime;
        }

        // Only the collider component is destroyed; the transparent sprite stays in the scene.
        DestroyObject(lockCollider);
    }     
}
