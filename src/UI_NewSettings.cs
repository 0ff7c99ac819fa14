/*
 * In Start, picks the background from whether room 1 is available: if it is, back_two and the
 * continue button show; otherwise back_one shows and continue is hidden.
 */
using UnityEngine;

public class UI_NewSettings : MonoBehaviour 
{

    public tk2dSprite back_one;
    public tk2dSprite back_two;
    public tk2dUIItem continueBtn;

	// Use this for initialization
	void Start () {
        if (SavesManager.getI.getAvailableRoom(1))
        {
            back_one.gameObject.SetActive(false);
            back_two.gameObject.SetActive(true);
            continueBtn.gameObject.SetActive(true);
        }
        else
        {
            back_one.gameObject.SetActive(true);
            back_two.gameObject.SetActive(false);
            continueBtn.gameObject.SetActive(false);
        }

	}
	
	
}
