/*
 * Runs the settings panel: it wires the close, language, resolution, music and sound buttons.
 * Close is reported through toClose_evnt only while the owner has set isEnabled. When the language
 * submenu reports its close, the flag image and button labels are redrawn in the chosen language.
 * The music and sound toggles flip the saved flags and redraw their icons, and music playback
 * switches at once.
 */
using System;
using UnityEngine;


	public class UI_Settings : MonoBehaviour 
    {
		public tk2dUIItem closeButton;
		public tk2dUIItem langButton;
		public tk2dUIItem resolutionButton;
		public tk2dUIItem musicButton;
		public tk2dUIItem soundsButton;
        public UI_LangMenu langMenu;
		public UI_ScreenMenu resolutionMenu;
		[HideInInspector]public bool isEnabled;

        public event System.Action<UI_Settings> toClose_evnt;
		public event System.Action<UI_Settings> toLangMenu_evnt;
		public event System.Action<UI_Settings> toCredits_evnt;

		void Start () {
			closeButton.OnUp += close;
			langButton.OnUp += showLangMenu;
			resolutionButton.OnUp += showResolutionMenu;
			musicButton.OnUp += switchMusic;
			soundsButton.OnUp += switchSounds;
			langMenu.toClose_evnt += hideLangMenu;
			refresh ();
			updateGraphicsButtonsSoundAndMusic ();
		}
		void close()
		{
			if (isEnabled == false)
				return;
            if (toClose_evnt != null)
                toClose_evnt(this);
		}
    	void showLangMenu()
		{
			langMenu.gameObject.SetActive (true);
			// The submenu's own flag must be set before its close event can come back to
			// hideLangMenu.
			langMenu.isEnabled = true;
		}
		void hideLangMenu(UI_LangMenu langMenu_in)
		{
			langMenu.isEnabled = false;
			// Uses LanguageManager.Instance.language plus _smal as the flag sprite, so de gives
			// de_smal.
			refresh ();
			updateGraphicsButtonsSoundAndMusic ();
		}
		void switchMusic()
		{
			bool tmp_mus = SavesManager.getI.getMusic ();
			tmp_mus = !tmp_mus;
			// Playback switches first, then the flag is saved, and the icon reads back the saved
			// value.
			GameMusicController_new.GetI().switchMusicState(tmp_mus);
			SavesManager.getI.setMusic (tmp_mus);
			updateGraphicsButtonsSoundAndMusic ();
		}
		void switchSounds()
		{
			bool tmp_sounds = SavesManager.getI.getSounds ();
			tmp_sounds = !tmp_sounds;
			SavesManager.getI.setSounds (tmp_sounds);
			updateGraphicsButtonsSoundAndMusic ();
		}

		void updateGraphicsButtonsSoundAndMusic (){
			Debug.Log("update graphics mus/sfx");
			// This panel's button children are named txt and img, while the pause panel uses text
			// and ico.
			musicButton.transform.FindChild ("txt").gameObject.GetComponent<Localiz_2field> ().UpdateText();
			string tmp_spr_music = SavesManager.getI.getMusic() == true ? "icon_music_up" : "icon_music_2_up";
			musicButton.transform.FindChild("img").GetComponent<tk2dSprite>().SetSprite(tmp_spr_music);


			soundsButton.transform.FindChild ("txt").gameObject.GetComponent<Localiz_2field> ().UpdateText();
			string tmp_spr_sound = SavesManager.getI.getSounds() == true ? "icon_sound_up" : "icon_sound_2_up";
			soundsButton.transform.FindChild("img").GetComponent<tk2dSprite>().SetSprite(tmp_spr_sound);
		}
		void refresh()
		{
			langButton.transform.FindChild ("lang_img").GetComponent<tk2dSprite> ().SetSprite (LanguageManager.Instance.language + "_smal");
		}

		void showResolutionMenu()
		{
			// Only activates the resolution menu; no enable flag or close event for it is wired
			// here.
			resolutionMenu.gameObject.SetActive (true);
		}
	}
