/*
 * Plays the unlocker's in and out animations on inside, with isShowed making repeated show or hide
 * calls do nothing; inside starts inactive and hide leaves it active.
 */
using UnityEngine;

public class UI_ChooseRooms_Unlocker : MonoBehaviour {
    public Animator inside;
    
    //---

    private bool isShowed = false;

	void Start()
    {
        inside.gameObject.SetActive(false);
    }

    public void show()
    {
        if (isShowed)
        {
            return;
        }

        isShowed = true;

        inside.gameObject.SetActive(true);
        
        inside.Play("ChooseRooms_Unlocker_Animation");
    }

    public void hide()
    {
        if (!isShowed)
        {
            return;
        }

        isShowed = false;

        inside.Play("ChooseRooms_Unlocker_Animation_out");
    }
}
