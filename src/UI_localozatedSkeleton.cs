/*
 * Keeps the Spine skeleton's initial skin named after the current language and resets the skeleton
 * when the language changes.
 */
using UnityEngine;
using Spine;

public class UI_localozatedSkeleton : MonoBehaviour
{
		void OnEnable ()
		{
		}
	
		void Start ()
		{
				LanguageManager.Instance.OnChangeLanguage += switchLang;
				switchLang (null);
		
		}
	
		void switchLang (LanguageManager lm)
		{
				// Reset runs only when the skin name actually differs.
				if (GetComponent<SkeletonAnimation> ().initialSkinName != LanguageManager.Instance.language) {
						GetComponent<SkeletonAnimation> ().initialSkinName = LanguageManager.Instance.language;
						GetComponent<SkeletonAnimation> ().Reset ();
				}
		}

		void OnDestroy ()
		{
				// Unsubscribes only while a LanguageManager object is still in the scene.
				if (GameObject.Find ("LanguageManager")!=null)
						LanguageManager.Instance.OnChangeLanguage -= switchLang;
		}
}
