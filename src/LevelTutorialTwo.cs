/*
 * Ends the shop tutorial level. When Bob's sensor enters this trigger, Bob is frozen and the shop
 * opens with an overlay. When the shop closes, the overlay is removed, and after one second the
 * shop-tutorial and level-completed notifications are posted.
 */
using UnityEngine;

public class LevelTutorialTwo : MonoBehaviour {
    ColliderExtension trigger;

    void Start() {
        trigger = GetComponent<ColliderExtension>();
        trigger.onColliderEnter_evnt += onTriggerEnter;
    }

    void onTriggerEnter(Collider2D collider_in) {
        Debug.Log(collider_in.name);
        if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob") {
            // Unsubscribed on the first matching entry, so the shop opens only once.
            trigger.onColliderEnter_evnt -= onTriggerEnter;
            collider_in.transform.parent.GetComponent<BobController>().rigidbody2D.isKinematic = true;

            UI_Shop.add(true, true, null, string.Empty).toClose_evnt += onShopClosed;

            UI_Overlay.add();
        }
    }

    void onShopClosed(UI_Shop shop_in) {


        UI_Overlay.remove();
        // Invoke looks the method up by name, so renaming completeLevel would silently stop level
        // completion.
        Invoke("completeLevel", 1);
    }

    void completeLevel() {
        NotificationCenter.getI.postNotification("Show_Shop_Tutorial", this);
        NotificationCenter.getI.postNotification("level_completed", this);//условие для перехода на следующий уровень
    }
}
