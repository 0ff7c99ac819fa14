/*
 * Opens the Inspector-set customUrl through Application.OpenURL whenever the attached tk2d UI item
 * is pressed down.
 */
using UnityEngine;

public class CustomURLButton : MonoBehaviour {

	public string customUrl;

	// Use this for initialization
	void Start () {
		GetComponent<tk2dUIItem>().OnDown+=gotoUrl;
	}

	void gotoUrl(){
		Application.OpenURL(customUrl);
	}

}
