/*
 * Drives the intro, the main menu, settings and the progress panel through MenuScene, which loads
 * menu scenes and reads or writes the XML saves and prefs under the test's dataPath. Tests click
 * buttons, then check the loaded scene, dialog animator triggers, opened URLs, analytics events
 * and stored prefs. Several tests first seed a save, through MenuScene.setSave, to switch between
 * fresh-save and progress paths.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Cloud.Analytics;
using Xunit;

// Intro, main menu, settings and the reset-progress panel, driven by the player's clicks and keys.
public class MenuMainTests : GameTest
{
	/// <summary>
	/// Registers the menu scenes before every test so they can be loaded by name.
	/// </summary>
	public MenuMainTests () {
		MenuScene.registerAll ();
	}

	static UI_MainMenu menu () {
		return MenuScene.load<UI_MainMenu> ("main_menu");
	}

	/// <summary>
	/// Compares with the loaded scene's name; used as a runUntil condition.
	/// </summary>
	static bool at (string scene_in) {
		return Application.loadedLevelName == scene_in;
	}

	/// <summary>
	/// Reads one stored preference by name from the prefs under this test's dataPath.
	/// </summary>
	string pref (string name_in) {
		return MenuScene.pref (dataPath, name_in);
	}

	/// <summary>
	/// XPath counts from 1, so room[2] is the second room element; the tests treat its is_available
	/// as room 1's progress.
	/// </summary>
	string room1 () {
		return MenuScene.saved (dataPath, "//rooms/room[2]/@is_available").Value;
	}

	[Fact]
	public void introPicksTheLanguageAndAKeyOrItsEndLeadsThroughPreloadToTheMenu () {
		// With no language chosen yet, the intro takes it from the system language and stores
		// lang_is_choosed as "False".
		Application.systemLanguage = SystemLanguage.German;
		Engine.LoadScene (Scenes.INTRO);
		frames (2);
		Assert.Equal ("de", LanguageManager.Instance.language);
		Assert.Equal ("de", pref ("lang"));
		Assert.Equal ("False", pref ("lang_is_choosed"));
		// A key skips the intro; the "Restart Layer" object appears on the way through preload to
		// the main menu.
		Input.PressKey (KeyCode.Space);
		frames (2);
		Assert.NotNull (GameObject.Find ("Restart Layer"));
		runUntil (() => at ("main_menu"), 3f);
		Assert.Equal ("main_menu", GlobalScenesManager.instance.currentLevel);

		// A language the player chose wins over the system's; the intro's end leads on without a key.
		SavesManager.getI.setCurrentLang ("fr", true);
		Engine.LoadScene (Scenes.INTRO);
		frames (1);
		Assert.Equal ("fr", LanguageManager.Instance.language);
		runUntil (() => at ("main_menu"), 4f);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void playStartsAtOnceOnAFreshSaveElseAsksAndOnlyYesWipesTheSaves () {
		// On a fresh save Play goes straight to the rooms; after room 1 is made available, the
		// same click asks first.
		menu ().playBtn.SimulateClick ();
		runUntil (() => at ("choose_rooms"));
		MenuScene.setSave (1, 0, "is_available", "true");
		// Music is turned off before the wipe to check that a reset keeps preferences.
		SavesManager.getI.setMusic (false);

		var m = menu ();
		var dialog = m.uinewgame.GetComponent<Animator> ();
		m.playBtn.SimulateClick ();
		Assert.Equal ("show", dialog.lastTrigger);
		Assert.NotNull (GameObject.Find ("overlay"));
		// A frame passes before No, so the click reaches the shown dialog.
		frames (1);
		m.uinewgame.noButton.SimulateClick ();
		Assert.Equal ("hide", dialog.lastTrigger);
		runUntil (() => GameObject.Find ("overlay") == null, 2f);
		Assert.Equal ("true", room1 ());

		m.playBtn.SimulateClick ();
		// Only Yes wipes the saves: room 1 goes back to unavailable while the music preference
		// stays "False".
		m.uinewgame.yesButton.SimulateClick ();
		Assert.Equal ("false", room1 ());
		Assert.Equal ("False", pref ("music"));
		runUntil (() => at ("choose_rooms"));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void menuButtonsQuitOpenPagesAndCreditsAndContinueOnlyWithProgress () {
		var m = menu ();
		// With no progress, Continue is hidden, and the VK button is hidden in the default
		// language.
		Assert.False (m.continueBtn.gameObject.activeSelf);
		Assert.False (m.vkontakteButton.gameObject.activeSelf);
		m.ExitBtn.SimulateClick ();
		Assert.True (Application.quitRequested);

		UnityAnalytics.events.Clear ();
		m.facebookButton.SimulateClick ();
		m.twitterButton.SimulateClick ();
		// The site button opens its page without an analytics event, so only two events are
		// expected.
		GameObject.Find ("site_btn").GetComponent<tk2dUIItem> ().SimulateClick ();
		Assert.Equal (new[] { "Facebook_Button", "Twitter_Button" }, UnityAnalytics.events.Select (e => e.Key));
		Assert.Equal ("MainMenu", UnityAnalytics.events [0].Value ["Scene"]);
		Assert.Contains ("Facebook", Application.openedURLs [0]);
		Assert.Contains ("Twitter", Application.openedURLs [1]);
		// openedURLs keeps the order of the clicks: Facebook, Twitter, then the site.
		Assert.Equal ("http://www.game-publisher.example/", Application.openedURLs [2]);

		m.creditsBtn.SimulateClick ();
		runUntil (() => at ("Credits"));

		// Once room 1 is available, a newly loaded menu shows Continue, and Continue opens the
		// rooms.
		MenuScene.setSave (1, 0, "is_available", "true");
		m = menu ();
		Assert.True (m.continueBtn.gameObject.activeSelf);
		m.continueBtn.SimulateClick ();
		runUntil (() => at ("choose_rooms"));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void tappingTheMenuBobPlaysAnotherRandomAnimationEachTime () {
		var m = menu ();
		var tap = m.bob.transform.parent.GetComponent<tk2dUIItem> ();
		var sounds = SoundsManager.getI ().eventSounds.receivedEvents;
		// Each tap picks one of three animations and one of four sounds; the second tap waits for
		// "go" and must pick a different animation from the first.
		tap.SimulateDown ();
		var first = m.bob.AnimationName;
		Assert.Matches ("^clik_randomly_[123]$", first);
		Assert.Matches ("^Bob_Menu[1-4]$", sounds.Last ());
		runUntil (() => m.bob.AnimationName == "go", 2f);
		tap.SimulateDown ();
		Assert.Matches ("^clik_randomly_[123]$", m.bob.AnimationName);
		Assert.NotEqual (first, m.bob.AnimationName);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void settingsSwitchMusicSoundsLanguageAndResolutionAndKeepEachOthersChanges () {
		var m = menu ();
		var s = m.settings;
		m.settingsBtn.SimulateClick ();
		frames (1);
		Assert.Equal ("show_settings", s.GetComponent<Animator> ().lastTrigger);

		var screen = s.resolutionMenu;
		s.resolutionButton.SimulateClick ();
		frames (1);
		// The list starts at 1920 x 1080 with the right arrow hidden, so it cannot go higher; one
		// step left is 1600 x 900 and the next is 1366 x 768.
		Assert.Equal ("1920 x 1080", screen.resolutionText.text);
		Assert.False (screen.resolutionRightButton.gameObject.activeSelf);
		screen.resolutionLeftButton.SimulateClick ();
		// Windowed mode shows as fullScreen false once saved.
		screen.windowedBtn.SimulateClick ();
		screen.saveBtn.SimulateClick ();
		Assert.Equal ((1600, 900, false), (Screen.width, Screen.height, Screen.fullScreen));
		screen.closeBtn.SimulateClick ();

		var playlist = GameObject.Find ("PlaylistController").GetComponent<PlaylistController> ();
		var musicText = s.musicButton.transform.FindChild ("txt").GetComponent<tk2dTextMesh> ();
		Assert.Equal ("MUSIC ON", musicText.text);
		s.musicButton.SimulateClick ();
		Assert.True (playlist.isPaused);
		Assert.Equal ("MUSIC OFF", musicText.text);
		Assert.Equal ("icon_music_2_up", s.musicButton.transform.FindChild ("img").GetComponent<tk2dSprite> ().CurrentSprite.name);
		// Sounds are switched off here, so the language change below must add no sound event.
		s.soundsButton.SimulateClick ();
		var sounds = SoundsManager.getI ().eventSounds.receivedEvents;
		var heard = sounds.Count;

		s.langButton.SimulateClick ();
		frames (1);
		var uk = s.langMenu.langs.FindChild ("uk");
		uk.GetComponent<tk2dUIItem> ().SimulateClick ();
		Assert.True (uk.FindChild ("selected").gameObject.activeSelf);
		Assert.False (uk.collider.enabled);
		// Choosing Ukrainian retranslates the music label at once and also shows the VK button.
		Assert.Equal ("МУЗИКА ВИМК", musicText.text);
		Assert.Equal (heard, sounds.Count);
		Assert.True (m.vkontakteButton.gameObject.activeSelf);
		s.langMenu.backBtn.SimulateClick ();
		Assert.Equal ("uk_smal", s.langButton.transform.FindChild ("lang_img").GetComponent<tk2dSprite> ().CurrentSprite.name);

		// A later resolution change keeps the music, sounds and language written before it, and they kept it.
		s.resolutionButton.SimulateClick ();
		screen.resolutionLeftButton.SimulateClick ();
		screen.saveBtn.SimulateClick ();
		Assert.Equal (new[] { "False", "False", "uk", "True", "1366", "768", "True" },
			new[] { "music", "sounds", "lang", "lang_is_choosed", "resol_w", "resol_h", "windowed" }.Select (pref));
		s.closeButton.SimulateClick ();
		Assert.Equal ("hide_settings", s.GetComponent<Animator> ().lastTrigger);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void progressPanelWipesSavesOnlyAfterYesAndTogglesTheCloudLabel () {
		MenuScene.setSave (1, 0, "is_available", "true");
		// Room 1 is made available first so the reset has progress to wipe.
		var p = MenuScene.buildProgressMenu ();
		frames (1);
		p.resetBtn.SimulateClick ();
		// Reset only opens the confirmation; No closes it and keeps room 1 available.
		Assert.True (p.sureMenu.activeSelf);
		p.no_btn.SimulateClick ();
		Assert.False (p.sureMenu.activeSelf);
		Assert.Equal ("true", room1 ());
		p.resetBtn.SimulateClick ();
		p.yes_btn.SimulateClick ();
		Assert.False (p.sureMenu.activeSelf);
		Assert.Equal ("false", room1 ());

		var label = p.cloudBtn.transform.FindChild ("TextMesh").GetComponent<tk2dTextMesh> ();
		// Each click flips the cloud setting and its label, storing "True" on the first click.
		p.cloudBtn.SimulateClick ();
		Assert.Equal ("Cloud: ON", label.text);
		Assert.Equal ("True", pref ("cloud"));
		p.cloudBtn.SimulateClick ();
		Assert.Equal ("Cloud: OFF", label.text);
		Assert.Empty (Engine.Exceptions);
	}
}
