/*
 * Runs a settings panel for saves. Back raises toClose_evnt. Reset opens a confirmation: yes
 * removes all saves, and no just closes it. The cloud button toggles cloud saving and relabels
 * itself.
 */
using UnityEngine;

public class UI_GameProgressMenu : MonoBehaviour 
{
	public event System.Action<UI_GameProgressMenu> toClose_evnt;

	public tk2dUIItem backBtn;
	public tk2dUIItem resetBtn;
	public tk2dUIItem cloudBtn;
	public GameObject sureMenu;
	public tk2dUIItem yes_btn;
	public tk2dUIItem no_btn;

	[HideInInspector]
	public bool isEnabled;

	void Start()
	{
		backBtn.OnUp += close;
		resetBtn.OnUp += onRefreshSavesButtonPressed;
		yes_btn.OnUp += onYesPressed;
		no_btn.OnUp += onNoPressed;
		cloudBtn.OnUp += onCloudButtonClick;
	}

	void close()
	{
		// isEnabled is set by the owner; while it is false, back does nothing.
		if(!isEnabled)
		{
			return;
		}

		if(toClose_evnt != null)
		{
			toClose_evnt(this);
		}
	}

	void onRefreshSavesButtonPressed()
	{
		sureMenu.gameObject.SetActive(true);
	}

	void onYesPressed()
	{
		SavesManager.getI.removeSaves();

		sureMenu.gameObject.SetActive(false);
	}

	void onNoPressed()
	{
		sureMenu.gameObject.SetActive(false);
	}

	void onCloudButtonClick()
	{
		SavesManager.getI.setCloud(!SavesManager.getI.getCloud());
		// The label is the localized "CLOUD" followed by "ON" or "OFF", read after the toggle so
		// it shows the new state.
		cloudBtn.transform.FindChild("TextMesh").GetComponent<tk2dTextMesh>().text = LanguageManager.Instance.GetTextValue( "CLOUD" ) + ": " + LanguageManager.Instance.GetTextValue( SavesManager.getI.getCloud() ? "ON" : "OFF" );
		cloudBtn.transform.FindChild("TextMesh").GetComponent<tk2dTextMesh>().Commit();
	}
}
