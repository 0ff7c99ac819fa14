/*
 * Hides the graphics child when the named notification is first posted. The callback is removed on
 * that call and again on destroy; an empty EventName means nothing is registered.
 */
using System;
using UnityEngine;

public class LevelHideToAlphaSpineAnim : MonoBehaviour
{
    public String EventName = String.Empty;
    private float moveSpeed;
    private float alphaSpeed;
    private float textAlphaSpeed;
    private SkeletonAnimation graphics;
    
    void Start()
    {
        if (EventName != String.Empty)
            NotificationCenter.getI.addCallback(EventName, HideGraphics);
    }

    void HideGraphics(UnityEngine.Object sender_in)
    {
        NotificationCenter.getI.removeCallback(EventName, HideGraphics);
        // Only the child is deactivated, so this component keeps running.
        gameObject.transform.FindChild("graphics").gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
       if(EventName != String.Empty)
           NotificationCenter.getI.removeCallback(EventName, HideGraphics);
    }
}
