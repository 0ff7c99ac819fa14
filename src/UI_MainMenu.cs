/*
 * Runs the main menu screen. On Awake it picks and applies the interface language and gets a
 * restart layer, and in Start it wires every button and popup event to a handler. Each scene
 * change goes through that restart layer: a handler subscribes to its shown event and calls show,
 * and the matching callback unsubscribes before loading the rooms menu or the Credits level. The
 * settings panel, the new-game prompt and the shop follow one pattern: opening adds the dimming
 * overlay and pauses both Spine animations, and closing removes the overlay and resumes them. The
 * snail skeleton's head and cover attachments follow the saved skin, which is applied in Start and
 * again after the shop closes.
 */
using Spine;
using UnityEngine;

public class UI_MainMenu : MonoBehaviour
{
		/// <summary>
		/// anim is the looping menu animation and bob is the snail skeleton; showOverlay disables
		/// both while a popup is open and hideOverlay enables them again.
		/// </summary>
		public SkeletonAnimation anim;
		public SkeletonAnimation bob;
		public tk2dUIItem continueBtn;
		public tk2dUIItem playBtn;
		public tk2dUIItem settingsBtn;
		public tk2dUIItem creditsBtn;
		public tk2dUIItem ExitBtn;
		public tk2dSprite overlay;
		public tk2dUIItem leadersBtn;
		public UI_Settings settings;
		public tk2dUIItem warbdobeBtn;
		public UI_NewGame uinewgame;
		public tk2dUIItem twitterButton;
		public tk2dUIItem facebookButton;
		public tk2dUIItem vkontakteButton;
    bool isOverlay;
    /// <summary>
    /// Assigned in Awake, so it already exists when any handler wired in Start calls show on it.
    /// </summary>
    RestartLayer restartLayer;


    private void Awake()
    {
        // Awake runs before Start, so the language is set before any button is wired.
        checkLang();
        hideRestartLayer();
    }


    /// <summary>
    /// A language the user chose and saved wins. Otherwise the OS language name is mapped to a
    /// code, and any name without a case falls to en. For example, Chinese, ChineseSimplified and
    /// ChineseTraditional all give zh-CHS, Korean gives ko-KR, and Finnish gives en.
    /// </summary>
    private void checkLang()
    {
        var tmp_lang = "en";
        if (SavesManager.getI.getLangIsChoosedByUser() == false)
        {
            var language = Application.systemLanguage.ToString();
            
            switch (language)
            {
                case "Russian":
                    language = "ru";
                    break;
                case "Spanish":
                    language = "es";
                    break;
                case "German":
                    language = "de";
                    break;
                case "French":
                    language = "fr";
                    break;
                case "Portuguese":
                    language = "pt-BR";
                    break;
                case "Chinese":
                    language = "zh-CHS";
                    break;
                case "ChineseSimplified":
                    language = "zh-CHS";
                    break;
                case "ChineseTraditional":
                    language = "zh-CHS";
                    break;
                case "Italian":
                    language = "it";
                    break;
                case "Dutch":
                    language = "nl";
                    break;
                case "Polish":
                    language = "pl";
                    break;
                case "Swedish":
                    language = "sv";
                    break;
                case "Czech":
                    language = "cs";
                    break;
                case "Ukrainian":
                    language = "uk";
                    break;
                case "SerboCroatian":
                    language = "hr";
                    break;
                case "Turkish":
                    language = "tr";
                    break;
                case "Slovak":
                    language = "sk";
                    break;
                case "Arabic":
                    language = "ar";
                    break;
                case "Japanese":
                    language = "ja";
                    break;
                case "Lithuanian":
                    language = "lt";
                    break;
                case "Hebrew":
                    language = "he";
                    break;
                case "Korean":
                    language = "ko-KR";
                    break;
                case "Slovenian":
                    language = "sl";
                    break;
                default:
                    language = "en";
                    break;
            }
            tmp_lang = language;
        }
        else
        {
            tmp_lang = SavesManager.getI.getCurrentLang();
        }
        try
        {
            // The false argument is passed through unchanged. Any exception from storing the
            // language is swallowed, so the language change below still happens.
            SavesManager.getI.setCurrentLang(tmp_lang, false);
        }
        catch{}
        // Applied whether or not the save above threw.
        LanguageManager.Instance.ChangeLanguage(tmp_lang);
    }


    /// <summary>
    /// Sets the music and sound buttons under settings/inside to their on or off sprite and button
    /// name from the saved flags; each line walks the child path again from this transform.
    /// </summary>
    private void switchMusicSkin()
    {
        if (SavesManager.getI.getMusic() == false)
        {
            transform.FindChild("settings").transform.FindChild("inside").transform.FindChild("music_btn").GetComponent<tk2dSprite>().SetSprite("btn_music_off_up");
            transform.FindChild("settings").transform.FindChild("inside").transform.FindChild("music_btn").GetComponent<UI_Button>().buttonName = "btn_music_off";
        }
        else
        {
            transform.FindChild("settings").transform.FindChild("inside").transform.FindChild("music_btn").GetComponent<tk2dSprite>().SetSprite("btn_music_on_up");
            transform.FindChild("settings").transform.FindChild("inside").transform.FindChild("music_btn").GetComponent<UI_Button>().buttonName = "btn_music_on";
        }
        if (SavesManager.getI.getSounds() == false)
        {
            transform.FindChild("settings").transform.FindChild("inside").transform.FindChild("sounds_btn").GetComponent<tk2dSprite>().SetSprite("btn_sound_off_up");
            transform.FindChild("settings").transform.FindChild("inside").transform.FindChild("sounds_btn").GetComponent<UI_Button>().buttonName = "btn_sound_off";
        }
        else
        {
            transform.FindChild("settings").transform.FindChild("inside").transform.FindChild("sounds_btn").GetComponent<tk2dSprite>().SetSprite("btn_sound_on_up");
            transform.FindChild("settings").transform.FindChild("inside").transform.FindChild("sounds_btn").GetComponent<UI_Button>().buttonName = "btn_sound_on";
        }
    }



    // Use this for initialization
    void Start () {
        playBtn.OnUp += onPlayButtonPressed;
        settingsBtn.OnUp += showSettings;
        settings.toClose_evnt += hideSettings;
        warbdobeBtn.OnUp += onShopBtnClicked;
        leadersBtn.OnUp += showAchievementsUI;
        creditsBtn.OnUp += onCreditsClicked;
        continueBtn.OnUp += onContinueButtonPressed;
        ExitBtn.OnUp += onExitButtonPressed;
        uinewgame.toYes_evnt += onYesPlayButtonPressed;
        uinewgame.toNo_evnt += onNoPlayButtonPressed;
        facebookButton.OnUp += onFBButtonClicked;
        twitterButton.OnUp += onTwitterButtonClicked;
        vkontakteButton.OnUp += onVkontakteButtonClicked;
        // Setting the name starts the menu animation; onAnimEnd restarts it each time it
        // completes.
        anim.AnimationName = "animation";
        anim.state.Complete += onAnimEnd;
        // Applies the saved skin before the snail is first drawn.
        checkBobSkin();
    }


    private void hideRestartLayer()
    {
        // RestartLayer.add(true, false) supplies the layer that every scene change below reuses.
        restartLayer = RestartLayer.add(true, false);
    }


    /// <summary>
    /// Restarts the menu animation through Reset each time it completes. It then attaches itself to
    /// Complete on whatever anim.state holds after the reset, so the cycle keeps going.
    /// </summary>
    private void onAnimEnd(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        anim.Reset();
        anim.state.Complete += onAnimEnd;
    }


    /// <summary>
    /// Continue goes to the rooms menu without touching the saves.
    /// </summary>
    private void onContinueButtonPressed()
    {
        restartLayer.onShowed_evnt += restartLayerShowed;
        restartLayer.show();
    }


    private void onPlayButtonPressed()
    {
        // True opens the new-game prompt, whose yes answer wipes the saves; false skips the prompt
        // and goes straight to the rooms menu.
        if (SavesManager.getI.getAvailableRoom(1)) // if room known
        {
            // Lets the prompt's buttons raise their events; either answer clears it again.
            uinewgame.isEnabled = true;
            showOverlay();
            uinewgame.gameObject.SetActive(true);
            // The prompt's Animator needs a trigger named show.
            uinewgame.GetComponent<Animator>().SetTrigger("show");
        }
        else // to first room
        {
            restartLayer.onShowed_evnt += restartLayerShowed;
            restartLayer.show();
        }
    }

    private void onExitButtonPressed()
    {
        // Application.Quit has no effect when running in the Unity editor.
        Application.Quit();
    }


    void restartLayerShowed(RestartLayer layer_in)
    {
        // Unsubscribes before navigating, so the callback runs once for each show; each opening
        // handler subscribes it again.
        restartLayer.onShowed_evnt -= restartLayerShowed;
        GlobalScenesManager.instance.toRoomsMenu(this);
    }


    /// <summary>
    /// Disables both skeleton components, plays the window-appear sound and adds the shared
    /// overlay. UI_Overlay.add does nothing if an overlay already exists, so nested popups still
    /// produce one overlay.
    /// </summary>
    void showOverlay()
    {
        anim.enabled = false;
        bob.enabled = false;
        SoundsManager.getI().callAction("i_upper-window-appear");
        UI_Overlay.add();
    }

    /// <summary>
    /// Mirrors showOverlay: UI_Overlay.remove fades the overlay out and destroys it, and then the
    /// animations resume.
    /// </summary>
    void hideOverlay()
    {
        SoundsManager.getI().callAction("i_upper-window-disappear");
        UI_Overlay.remove();

        anim.enabled = true;
        bob.enabled = true;
    }

    void showSettings()
    {
        // UI_Settings.close ignores presses while this flag is false, so it must be set before the
        // panel is usable.
        settings.isEnabled = true;
        showOverlay();
        settings.gameObject.SetActive(true);
        settings.GetComponent<Animator>().SetTrigger("show_settings");
    }

    /// <summary>
    /// Runs on the panel's close event. Clearing isEnabled first blocks repeated close presses
    /// while hide_settings plays. The panel's GameObject stays active.
    /// </summary>
    void hideSettings(UI_Settings settings_in)
    {
        settings.isEnabled = false;
        hideOverlay();
        settings.GetComponent<Animator>().SetTrigger("hide_settings");
    }

    /// <summary>
    /// Yes starts over. The layer is shown and the rooms menu loads from its shown callback.
    /// removeSaves is called after show returns.
    /// </summary>
    void onYesPlayButtonPressed(UI_NewGame newgame_in)
    {
        uinewgame.isEnabled = false;
        restartLayer.onShowed_evnt += restartLayerShowed;
        restartLayer.show();
        SavesManager.getI.removeSaves();
    }

    /// <summary>
    /// No closes the prompt and restores the menu; the saves are kept.
    /// </summary>
    void onNoPlayButtonPressed(UI_NewGame newgame_in)
    {
        uinewgame.isEnabled = false;
        hideOverlay();
        uinewgame.GetComponent<Animator>().SetTrigger("hide");
    }

    /// <summary>
    /// Each social button logs an analytics event tagged with the MainMenu scene and then opens its
    /// link in the browser.
    /// </summary>
    void onFBButtonClicked()
    {
        UnityAnalyticsIntegration.CustomStringEvent("Facebook_Button", "Scene", "MainMenu");
        Application.OpenURL("http://www.game-publisher.example/rdrct/appstore/snail_bob_2/AppStore_Snail_Bob_2_Facebook.php?utm_source=steam&utm_medium=snail_bob_2_steam&utm_term=facebook_button&utm_content=main_menu&utm_campaign=snail_bob_2_1_0_0");
    }
    void onTwitterButtonClicked()
    {
        UnityAnalyticsIntegration.CustomStringEvent("Twitter_Button", "Scene", "MainMenu");
        Application.OpenURL("http://www.game-publisher.example/rdrct/appstore/snail_bob_2/AppStore_Snail_Bob_2_Twitter.php?utm_source=steam&utm_medium=snail_bob_2_steam&utm_term=twitter_button&utm_content=main_menu&utm_campaign=snail_bob_2_1_0_0");
    }

    void onVkontakteButtonClicked()
    {
        UnityAnalyticsIntegration.CustomStringEvent("VK_Button", "Scene", "MainMenu");
        Application.OpenURL("http://www.game-publisher.example/rdrct/appstore/snail_bob_2/AppStore_Snail_Bob_2_VK.php?utm_source=steam&utm_medium=snail_bob_2_steam&utm_term=twitter_button&utm_content=main_menu&utm_campaign=snail_bob_2_1_0_0");
    }

    /// <summary>
    /// Opens the shop with an empty teaser name, then finds it by the GameObject name Shop to
    /// listen for its close. This needs the object created by add to be the one that Find returns.
    /// </summary>
    void onShopBtnClicked()
    {
        showOverlay();
        UI_Shop.add(true, false, teaser_name_in: "");
        GameObject.Find("Shop").GetComponent<UI_Shop>().toClose_evnt += onShopClosed;
    }

    /// <summary>
    /// Unsubscribes from the same Shop object, removes the overlay, and reapplies the saved skin in
    /// case it changed while the shop was open.
    /// </summary>
    void onShopClosed(UI_Shop shop)
    {
        GameObject.Find("Shop").GetComponent<UI_Shop>().toClose_evnt -= onShopClosed;
        hideOverlay();
        checkBobSkin();
    }

    /// <summary>
    /// Uses the same restart-layer pattern, but the callback loads the Credits level instead of the
    /// rooms menu.
    /// </summary>
    void onCreditsClicked()
    {
        restartLayer.onShowed_evnt += restartLayerShowedForCredits;
        restartLayer.show();
    }

    void restartLayerShowedForCredits(RestartLayer layer_in)
    {
        restartLayer.onShowed_evnt -= restartLayerShowedForCredits;
        // LoadLevel by name needs a scene called Credits in the build settings.
        Application.LoadLevel("Credits");
    }

    /// <summary>
    /// Maps the saved skin name to attachments on the head and cover slot data. default clears the
    /// head and uses the easy cover, and easy uses head_easy_1 with the easy cover. Any other name
    /// x becomes head_x and cover_x under the same folders. Reset then rebuilds the skeleton, so
    /// the changed setup attachments appear.
    /// </summary>
    void checkBobSkin()
    {
        string tmp_skin_name = SavesManager.getI.getCurrentSkin();
        if (tmp_skin_name == "default")
        {
            bob.skeleton.Data.FindSlot("head").AttachmentName = string.Empty;
            bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
        }
        else if (tmp_skin_name == "easy")
        {
            bob.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_easy_1";
            bob.skeleton.Data.FindSlot("cover").AttachmentName = "parts/bob/skin/cover/cover_easy";
        }
        else
        {
            bob.skeleton.Data.FindSlot("head").AttachmentName = "parts/bob/skin/head/head_"+tmp_skin_name;
            bob.skeleton.Data.FindSlot("cover").AttachmentName =    "parts/bob/skin/cover/cover_"+tmp_skin_name;
        }
        bob.Reset();
    }

    void showAchievementsUI()
    {
    }
}
