/*
 * Shows a tk2d text mesh for ShowTime seconds, then fades its alpha out by HideSpeed per second
 * and destroys the whole GameObject once alpha reaches zero.
 */
using UnityEngine;
using System.Collections;

public class FadeOutTextMesh : MonoBehaviour
{
    private tk2dTextMesh hintText;

    public float ShowTime = 2.5f;
    public float HideSpeed = 2f;

    //---------------------------------------

    void Start()
    {
        hintText = GetComponent<tk2dTextMesh>();

        Invoke("toFade", ShowTime);
    }

    private void toFade()
    {
        StartCoroutine("fadeOutTextAnim");
    }

    private IEnumerator fadeOutTextAnim()
    {
        // Alpha restarts at 1, so with HideSpeed 2 the fade lasts about half a second.
        hintText.color = new Color(hintText.color.r, hintText.color.g, hintText.color.b, 1);
        hintText.Commit();

        while (true)
        {
            hintText.color = new Color(hintText.color.r, hintText.color.g, hintText.color.b, hintText.color.a - HideSpeed*Time.deltaTime);
            hintText.Commit();

            yield return Time.deltaTime;

            if (hintText.color.a <= 0)
                break;
        }

        Destroy(gameObject);
    }
}
