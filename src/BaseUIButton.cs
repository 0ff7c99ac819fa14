/*
 * Cycles the game's language forward through LanguageManager's available list each time the
 * attached tk2d UI item is pressed down.
 */
using UnityEngine;

public class BaseUIButton : MonoBehaviour {


	// Use this for initialization
	void Start () {
		gameObject.GetComponent<tk2dUIItem>().OnDown += onButtonPressed;
	}

	void onButtonPressed(){
		changeLang ();
	}

	void changeLang(){
		// With three languages, index 2 wraps to 0; a language not in the list gives IndexOf -1,
		// which the increment turns into 0.
		int index = LanguageManager.Instance.AvailableLanguages.IndexOf (LanguageManager.Instance.language);
		
		
		if (index == LanguageManager.Instance.AvailableLanguages.Count - 1) {
			index = 0;
		} else {
			index++;
		}	
		
		Debug.Log (LanguageManager.Instance.AvailableLanguages [index].ToString ());
		LanguageManager.Instance.ChangeLanguage (LanguageManager.Instance.AvailableLanguages [index].ToString ());
	}

	void testCallback(Object testOwner){
		Debug.Log("button callback");
	}
	
}
