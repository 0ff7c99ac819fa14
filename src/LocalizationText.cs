/*
 * Keeps a tk2dTextMesh showing the localized string for localizationKey, in a font picked for the
 * current language. Start loads the font data prefab, renders once and subscribes to
 * LanguageManager's change event. OnDestroy unsubscribes only when an object named LanguageManager
 * can still be found.
 */
using UnityEngine;

public class LocalizationText : MonoBehaviour {

	tk2dTextMesh textField;
	public string localizationKey;
	GameObject tdata;


	// Use this for initialization
	void Start () 
	{
		tdata = Resources.Load ("fonts/Langs Data No Stroke") as GameObject;
		switchLang(LanguageManager.Instance);
		LanguageManager.Instance.OnChangeLanguage += switchLang;
    }
	


	void switchLang(LanguageManager lm){
		textField = gameObject.GetComponent<tk2dTextMesh>();
		// The same language-to-index mapping into fontsData as Localiz_2field; codes other than
		// these four use index 22.
		if (LanguageManager.Instance.language == "ko-KR") {
			textField.font = tdata.GetComponent<LocalizationMultiTypeText>().fontsData.GetValue(19) as tk2dFontData;
		}
		else if(LanguageManager.Instance.language == "zh-CHS"){
			textField.font = tdata.GetComponent<LocalizationMultiTypeText>().fontsData.GetValue(17) as tk2dFontData;
		}
		else if(LanguageManager.Instance.language == "ja"){
			textField.font = tdata.GetComponent<LocalizationMultiTypeText>().fontsData.GetValue(18) as tk2dFontData;
		}
        else if (LanguageManager.Instance.language == "he")
        {
            textField.font = tdata.GetComponent<LocalizationMultiTypeText>().fontsData.GetValue(20) as tk2dFontData;
        }
        else {
			textField.font = tdata.GetComponent<LocalizationMultiTypeText>().fontsData.GetValue(22) as tk2dFontData;
		}
		textField.Commit();
		// Literal backslash-n sequences in the stored text become real line breaks.
		textField.text = LanguageManager.Instance.GetTextValue( localizationKey).Replace("\\n", "\n");
        textField.Commit();
    }

	void OnDestroy()
	{
		if(GameObject.Find("LanguageManager") != null)
		GameObject.Find ("LanguageManager").GetComponent<LanguageManager> ().OnChangeLanguage -= switchLang;
	}

}
