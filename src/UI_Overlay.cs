/*
 * Manages a single shared dimming overlay, found by the GameObject name overlay. add loads the
 * prefab and fades it in only when no overlay exists, and remove fades out an existing one. Both
 * fades run one coroutine: isOverlay tells it the direction when it starts and records the state
 * reached when it ends. A finished fade-out disables the collider and destroys the object.
 */
using System;
using System.Collections;
using UnityEngine;

public class UI_Overlay : MonoBehaviour
{
    bool isOverlay;
    tk2dSprite overlay;


    public static void add()
    {
        if (GameObject.Find("overlay") == null)
        {
            UnityEngine.Object tmp_obj = Resources.Load("prefabs/UI/overlay");
            GameObject tmp_go = Instantiate(tmp_obj) as GameObject;
            tmp_go.name = "overlay";
            tmp_go.transform.position = tk2dCamera.Instance.transform.position + new Vector3(0, 0, 71f);
            tmp_go.GetComponent<UI_Overlay>().show();
        }
    }
    public static void remove()
    {
        Debug.Log("remove");
        if (GameObject.Find("overlay") != null)
        {
            GameObject.Find("overlay").GetComponent<UI_Overlay>().hide();
        }
    }
    public void show()
    {
        isOverlay = false;
        overlay = GetComponent<tk2dSprite>();
        GetComponent<BoxCollider>().enabled = true;
        // Stopping by name first lets a new fade take over from one still running, so the two
        // never step alpha at the same time.
        StopCoroutine("OverlayAnimation");
        StartCoroutine("OverlayAnimation");
    }
    public void hide()
    {
        isOverlay = true;
        overlay = GetComponent<tk2dSprite>();
        StopCoroutine("OverlayAnimation");
        StartCoroutine("OverlayAnimation");
    }

    IEnumerator OverlayAnimation()
    {
        float targetAlpha;
        float alphaFactor;
        if (isOverlay)
        {
            targetAlpha = 0;
            alphaFactor = -0.03f;
        }
        else
        {
            // A fade-in always starts from alpha 0; a fade-out starts from the current alpha.
            overlay.color = new Color(255f, 255f, 255f, 0);
            targetAlpha = 1;
            alphaFactor = 0.03f;
        }

        while (true)
        {
            overlay.color += new Color(0, 0, 0, alphaFactor);
            // At 0.03 per frame, a fade-in from 0 passes 1 after 34 steps (about 1.02), and alpha
            // is then set exactly to the target. A fade-out stops once alpha is 0 or below.
            if ((overlay.color.a >= targetAlpha && targetAlpha > 0) || (overlay.color.a <= 0 && targetAlpha == 0))
            {
                overlay.color = new Color(255f, 255f, 255f, targetAlpha);
                break;
            }
            yield return Time.deltaTime;
        }
        if (isOverlay)
        {
            GetComponent<BoxCollider>().enabled = false;
            isOverlay = false;
            Destroy(gameObject);
        }
        else
        {
            isOverlay = true;
        }
    }
}
