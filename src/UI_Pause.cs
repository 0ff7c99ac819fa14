/*
 * Runs the pause panel. It shows the current chapter and level, forwards its shop button to the
 * parent UI_Level, and toggles the saved music and sound flags, redrawing the button labels and
 * icons after each change. Escape only posts the to_close_pause_menu notification; closing is left
 * to whoever listens.
 */
using UnityEngine;

public class UI_Pause : MonoBehaviour
{
		public tk2dTextMesh levelNumTxt;
		public GameObject inside;
    public tk2dUIItem shopButton;
    public tk2dUIItem musicButton;
    public tk2dUIItem soundsButton;



    void Start()
    {
        shopButton.OnUp += showShop;
        musicButton.OnUp += switchMusic;
        soundsButton.OnUp += switchSounds;
        updateGraphicsAndText();
    }

    void showShop()
    {
		// Needs a UI_Level component on the parent transform.
		transform.parent.GetComponent<UI_Level> ().toShop();
    }

    void shopHidden(UI_Shop shop)
    {
        shop.toClose_evnt -= shopHidden;
        Invoke("showInside", 0.5f);
    }

    void hideInside()
    {
        inside.SetActive(false);
    }

    void showInside()
    {
        inside.SetActive(true);
    }

	void updateGraphicsButtonsSoundAndMusic (){
	}

    void switchMusic()
    {
        bool tmp_mus = !SavesManager.getI.getMusic();
		// Playback is switched only when an object named PlaylistController exists; the saved flag
		// is flipped in both cases.
		if (GameObject.Find ("PlaylistController")) {
			GameMusicController_new.GetI().switchMusicState(tmp_mus);
		} else {
			Debug.Log("Нет PlaylistController из Главного Меню");
		}
	    


	    SavesManager.getI.setMusic(tmp_mus);
        updateGraphicsAndText();
    }

    void switchSounds()
    {
        bool tmp_sounds = !SavesManager.getI.getSounds();

        SavesManager.getI.setSounds(tmp_sounds);
        updateGraphicsAndText();
    }

    void updateGraphicsAndText()
    {
         musicButton.transform.FindChild("text").gameObject.GetComponent<Localiz_2field>().UpdateText();
        // An off flag selects the _2 icon variant; the labels refresh through Localiz_2field on
        // the text child.
        string tmp_spr_music = SavesManager.getI.getMusic() == true ? "icon_music_up" : "icon_music_2_up";
        musicButton.transform.FindChild("ico").GetComponent<tk2dSprite>().SetSprite(tmp_spr_music);

        soundsButton.transform.FindChild("text").gameObject.GetComponent<Localiz_2field>().UpdateText();
        string tmp_spr_sound = SavesManager.getI.getSounds() == true ? "icon_sound_up" : "icon_sound_2_up";
        soundsButton.transform.FindChild("ico").GetComponent<tk2dSprite>().SetSprite(tmp_spr_sound);
    }

		void Update () {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
			NotificationCenter.getI.postNotification("to_close_pause_menu",this);
        }
    }
		void OnEnable(){
		// Runs on every enable, so reopening the pause shows the current chapter and level as
		// chapter-level, for example 2-7.
		levelNumTxt.text = Game.getI.currentChapter.ToString() +"-"+ Game.getI.currentLevel.ToString ();
		}
}
