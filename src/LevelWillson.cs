/*
 * Releases Willson from the frog. When the "willson_above_frog" notification arrives, it resets
 * its rotation, plays the freedom sound, makes the frog run its fall behaviour and then destroys
 * itself. The callback is registered and removed through the base class's notification hooks.
 */
using UnityEngine;
using System;

public class LevelWillson : LevelObject {
    LevelFrog frog;

    public override void configurate()
    {
        base.configurate();
        // Needs an object named "frog" with LevelFrog in the scene when configurate runs.
        frog = GameObject.Find("frog").GetComponent<LevelFrog>();

    }

    public override void addEventsToNotificationCenter()
    {
        base.addEventsToNotificationCenter();

        NotificationCenter.getI.addCallback("willson_above_frog", fall_willson);
    }

    protected override void removeEventsFromNotificationCenter()
    {
        base.removeEventsFromNotificationCenter();

        NotificationCenter.getI.removeCallback("willson_above_frog", fall_willson);
    }

    void fall_willson(UnityEngine.Object arg)
    {
        gameObject.transform.Rotate(Vector3.zero); // Поворот объекта
        // Clears any tilt so Willson is upright when released.
        gameObject.transform.localRotation = Quaternion.identity;
		PlaySound("animal3_freedom");//воиодим звук воиллсона на свободу
        frog.fall_willson();//вызывается функция падения с лягушки
        // Unsubscribes before Destroy so the notification cannot reach a destroyed object.
        removeEventsFromNotificationCenter();
        Destroy(gameObject);//объект уничтожается вместе с соединяющей скоба.

    }
}
