/*
 * Runs the language chooser, where each child of langs is a button named by a language code. The
 * current language gets its "selected" mark and loses its collider so it can't be picked again.
 * OnEnable refreshes this each time the menu opens, and a click saves the choice, switches the
 * language and refreshes.
 */
using UnityEngine;

public class UI_LangMenu : MonoBehaviour 
{
	public event System.Action<UI_LangMenu> toClose_evnt;

	public tk2dUIItem backBtn;
	public Transform langs;

	[HideInInspector]
	public bool isEnabled;

	void Start()
	{
		backBtn.OnUp += close;

		for(int i = 0; i < langs.childCount; i++)
		{
			langs.GetChild(i).GetComponent<tk2dUIItem>().OnUpUIItem += onLangButtonClicked;
		}
	}

	void OnEnable()
	{
		restoreLangs();
	}

	void close()
	{
		if(!isEnabled)
		{
			return;
		}

		// The menu deactivates itself before telling the owner.
		this.gameObject.SetActive(false);

		if(toClose_evnt != null)
		{
			toClose_evnt(this);
		}
	}

	void restoreLangs()
	{
		// Clearing first re-enables every collider, so only the new current language stays
		// disabled.
		clearSelectedLangs();

		langs.FindChild(LanguageManager.Instance.language).FindChild("selected").gameObject.SetActive(true);

		langs.FindChild(LanguageManager.Instance.language).collider.enabled = false;
	}

	void clearSelectedLangs()
	{
		for(int i = 0; i < langs.childCount; i++)
		{
			langs.GetChild(i).FindChild("selected").gameObject.SetActive(false);

			langs.GetChild(i).collider.enabled = true;
		}
	}

	void onLangButtonClicked( tk2dUIItem clickedButton )
	{
		SavesManager.getI.setCurrentLang(clickedButton.name, true);
		
		SoundsManager.getI().callAction( "i_tap" );

		LanguageManager.Instance.ChangeLanguage( clickedButton.name );

		restoreLangs();
	}
}
