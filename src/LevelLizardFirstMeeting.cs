/*
 * Shows the second hint from the second restart on. The first time bob's sensor enters
 * hint2_trigger, Show_Hint2 is posted once and the handler unsubscribes.
 */
using UnityEngine;

public class LevelLizardFirstMeeting : MonoBehaviour
{
    private bool activehint;
    private LevelTrigger appearsTrigger;

    void Start()
    {
        if (SavesManager.getI.numRestart >= 2)
        {
            activehint = true;
            appearsTrigger = GameObject.Find("hint2_trigger").GetComponent<LevelTrigger>();
            appearsTrigger.onColliderEnter_evnt += appears;
        }
    }

    private void appears(Collider2D collider_in)
    {
        if (!activehint)
            return;

        if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob")
        {
            appearsTrigger.onColliderEnter_evnt -= appears;
            NotificationCenter.getI.postNotification("Show_Hint2", this);
        }
    }
}
