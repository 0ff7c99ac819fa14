/*
 * Keeps this object active only while the language is ru or uk, rechecking on each language
 * change.
 */
using UnityEngine;

public class VKButton : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
				LanguageManager.Instance.OnChangeLanguage += langSwitched;
				// Called once so the initial state matches the current language.
				langSwitched (LanguageManager.Instance);
	}

	private void langSwitched (LanguageManager lm)
	{
		if (lm.language == "ru" || lm.language == "uk") {
			gameObject.SetActive(true);
		} else {
			gameObject.SetActive(false);
		}
	}

	void OnDestroy()
	{
			LanguageManager.Instance.OnChangeLanguage -= langSwitched;
	}
}
