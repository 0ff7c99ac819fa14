/*
 * Plays the sound event named in namesound through SoundsManager, `times` seconds after the object
 * starts, which is 0.2 seconds by default.
 */
using UnityEngine;

public class PlaySoundAtTime : MonoBehaviour
{


    public string namesound = null;
    public float times = 0.2f;

    // Use this for initialization
    void Start()
    {
        // The delay starts at Start, so an object enabled later plays its sound later.
        Invoke("PlaySound", times);
    }



    void PlaySound()
    {
        SoundsManager.getI().callAction(namesound);
    }
}
