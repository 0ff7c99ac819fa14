/*
 * Shows a localized label plus a second word on a tk2dTextMesh, resetting font and text whenever
 * LanguageManager raises its change event. Start loads the font data prefab from Resources,
 * renders once and subscribes, and UpdateText reloads the prefab and renders on demand. For the
 * SOUND and MUSIC keys the second word is the localized ON or OFF, chosen from the saved settings
 * in SavesManager. OnDestroy removes the subscription.
 */
using UnityEngine;

public class Localiz_2field : MonoBehaviour {

	tk2dTextMesh textField;
	public string Key;
	private string txt1, txt2;
	GameObject tdata;


	void Start () {
		// tdata has to be loaded before switchLang runs, because switchLang reads fontsData from
		// it.
		tdata = Resources.Load ("fonts/Langs Data No Stroke") as GameObject;
		switchLang(LanguageManager.Instance);
		LanguageManager.Instance.OnChangeLanguage += switchLang;
	}

	public void UpdateText()
	{
		tdata = Resources.Load("fonts/Langs Data No Stroke") as GameObject;
		switchLang(LanguageManager.Instance);
		
	}
	
	void switchLang(LanguageManager lm){
		textField = gameObject.GetComponent<tk2dTextMesh>() ;
		// The language code picks an index into the prefab's fontsData array; any code other than
		// these four uses index 22.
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

        else{
				textField.font = tdata.GetComponent<LocalizationMultiTypeText>().fontsData.GetValue(22) as tk2dFontData ;
		}
		// Commit is called after the font change and again after the text change so the mesh picks
		// up each one.
		textField.Commit ();
		// Stored strings hold a literal backslash-n, which becomes a real line break here.
		txt1 = LanguageManager.Instance.GetTextValue (Key).Replace ("\\n", "\n");
		if(Key == "SOUND"){
			bool soundsOn = SavesManager.getI.getSounds() ;
			Debug.Log(soundsOn);
			if ( soundsOn) {
				txt2 = LanguageManager.Instance.GetTextValue ("ON").Replace ("\\n", "\n");
			}
			else{
				txt2 = LanguageManager.Instance.GetTextValue ("OFF").Replace ("\\n", "\n");
			}
		}
		if(Key == "MUSIC"){
			bool musicOn = SavesManager.getI.getMusic() ;
			if ( musicOn) {
				txt2 = LanguageManager.Instance.GetTextValue ("ON").Replace ("\\n", "\n");
			}
			else{
				txt2 = LanguageManager.Instance.GetTextValue ("OFF").Replace ("\\n", "\n");
			}
		}

		textField.text = txt1 + " " + txt2;
        // For "he" the second word goes first; other languages put the key's text first, with a
        // space between. For keys other than SOUND and MUSIC, txt2 keeps its last value, null at
        // first, which concatenates as empty and leaves a trailing space.
        if (LanguageManager.Instance.language == "he")
        {
            textField.text = txt2 + " " + txt1;
        }
        else
        {
            textField.text = txt1 + " " + txt2;
        }

		textField.Commit ();

	

	}

	void OnDestroy()
	{
		LanguageManager.Instance.OnChangeLanguage -= switchLang;
		if(GameObject.Find("LanguageManager") != null)
		GameObject.Find ("LanguageManager").GetComponent<LanguageManager> ().OnChangeLanguage -= switchLang;
	}
	
}
