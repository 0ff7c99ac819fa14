/*
 * Shows only the child whose name equals the current language code and hides all other children.
 * It does this at Awake and again on each LanguageManager change event.
 */
using UnityEngine;


public class UI_CustomLocalizationText : MonoBehaviour {
	
	void Awake() {
		switchLang(LanguageManager.Instance);
		LanguageManager.Instance.OnChangeLanguage += switchLang;
	
	}
	
	void switchLang(LanguageManager lm){
		hideLangs();
		// Each language code needs a child with that exact name for this lookup.
		transform.FindChild(LanguageManager.Instance.language).gameObject.SetActive(true);
	}
	
	void hideLangs()
	{
		for (int i = 0; i < transform.childCount; i ++)
		{
			transform.GetChild(i).gameObject.SetActive(false);
		}
	}
	
	void OnDestroy()
	{
		if(GameObject.Find("LanguageManager") != null)
			GameObject.Find ("LanguageManager").GetComponent<LanguageManager> ().OnChangeLanguage -= switchLang;
	}
}
