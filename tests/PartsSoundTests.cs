/*
 * Follows PlaylistController's current track across scene loads, and checks that sound actions and
 * language changes follow the saved preferences. toScene triggers a load, waits until the named
 * scene is up, then records the controller's track at arrival before letting the scene's objects
 * run two frames. The playlist field always holds the controller found by the latest toScene, and
 * the tests read it afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PartsSoundTests : GameTest
{
	PlaylistController playlist;

	// Loads a scene through preload_scene; returns the track playing when it arrives, then lets its objects start.
	string toScene (string scene_in, System.Action load_in) {
		load_in ();
		runUntil (() => Application.loadedLevelName == scene_in);
		playlist = Object.FindObjectOfType<PlaylistController> ();
		// A scene with no PlaylistController gives a null track instead of throwing.
		var song = playlist == null ? null : playlist.currentSong;
		frames (2);
		return song;
	}

	// Main menu with its music controller, the levels menu, then a level of chapter 1: the tracks heard on the way.
	List<string> playToFirstLevel () {
		// Only main_menu is built with a playlist controller. The two registered levels are
		// chapter 1 and chapter 2 versions of level 1.
		Engine.RegisterScene ("main_menu", () => PartsScene.playlist ());
		LevelScene.register (1, 1);
		LevelScene.register (2, 1);
		toScene ("main_menu", () => GlobalScenesManager.instance.toMainMenu (null));
		// currentChapter and currentLevel are set before each load because the level scene name is
		// built from them (Level_01_1).
		var songs = new List<string> { playlist.currentSong };
		Game.getI.currentChapter = 1;
		songs.Add (toScene ("choose_levels", () => GlobalScenesManager.instance.toLevelsMenu (null)));
		Game.getI.currentLevel = 1;
		// The chapter's track starts from preload_scene (will_change_scene), before the level is up.
		songs.Add (toScene ("Level_01_1", () => GlobalScenesManager.instance.loadLevel ()));
		return songs;
	}

	[Fact]
	public void musicSwitchesFromMenuTrackToChapterTracks () {
		var songs = playToFirstLevel ();
		// Back to a menu, the menu track comes back from preload_scene too.
		songs.Add (toScene ("choose_levels", () => NotificationCenter.getI.postNotification ("to_levels_menu")));
		// Chapter 2's track is already playing when Level_01_2 arrives, and it is still playing
		// after the scene's first frames.
		Game.getI.currentChapter = 2;
		songs.Add (toScene ("Level_01_2", () => GlobalScenesManager.instance.loadLevel ()));
		songs.Add (playlist.currentSong);
		Assert.Equal (new[] { "main_menu", "main_menu", "chapter_1", "main_menu", "chapter_2", "chapter_2" }, songs);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void noMusicPlaysWhenMusicIsOff () {
		SavesManager.getI.setMusic (false);
		// With music off, the track is null at each of the three arrivals. The only event the
		// controller's EventSounds got was "fadeout".
		Assert.Equal (new string[] { null, null, null }, playToFirstLevel ());
		Assert.Null (playlist.currentSong);
		Assert.Equal (new[] { "fadeout" }, playlist.GetComponent<EventSounds> ().receivedEvents);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void soundActionIsDroppedWhenSoundsAreOff () {
		var sounds = SoundsManager.getI ();
		// The first action is heard. Once sounds are off, the next one never reaches eventSounds.
		sounds.callAction ("i_tap");
		SavesManager.getI.setSounds (false);
		sounds.callAction ("Star1_Take");
		Assert.Equal (new[] { "i_tap" }, sounds.eventSounds.receivedEvents);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void changingLanguageReachesEveryListeningText () {
		UI_LangMenu menu = null;
		LocalizationText on = null;
		Localiz_2field music = null;
		UI_CustomLocalizationText title = null;
		SkeletonAnimation flag = null;
		Engine.Build (() => {
			menu = Scenes.add<UI_LangMenu> ("lang_menu");
			menu.backBtn = Scenes.add<tk2dUIItem> ("back_btn", menu.transform);
			menu.langs = Scenes.add ("langs", menu.transform).transform;
			title = Scenes.add<UI_CustomLocalizationText> ("title");
			foreach (var code in new[] { "en", "ru" }) {
				// Each language button has a "selected" child, and the title has one child per
				// language code. The clicked language should show only its own children.
				Scenes.add ("selected", Scenes.add (code, menu.langs, typeof(tk2dUIItem), typeof(BoxCollider)).transform);
				Scenes.add (code, title.transform);
			}
			on = Scenes.add<LocalizationText> ("on_txt", null, typeof(tk2dTextMesh));
			on.localizationKey = "ON";
			music = Scenes.add<Localiz_2field> ("music_txt", null, typeof(tk2dTextMesh));
			music.Key = "MUSIC";
			flag = Scenes.add<SkeletonAnimation> ("flag", null, typeof(UI_localozatedSkeleton));
		});
		frames ();
		Assert.Equal ("ON", on.GetComponent<tk2dTextMesh> ().text);

		// Clicking "ru" saves the language, then updates every kind of listener: LocalizationText,
		// the two-field text, the custom title's children, the flag's skin and the menu's selected
		// marks.
		menu.langs.Find ("ru").GetComponent<tk2dUIItem> ().SimulateClick ();
		Assert.Equal ("ru", SavesManager.getI.getCurrentLang ());
		Assert.Equal ("ВКЛ", on.GetComponent<tk2dTextMesh> ().text);
		Assert.Equal ("МУЗЫКА ВКЛ", music.GetComponent<tk2dTextMesh> ().text);
		Assert.True (title.transform.Find ("ru").gameObject.activeSelf);
		Assert.False (title.transform.Find ("en").gameObject.activeSelf);
		Assert.Equal ("ru", flag.initialSkinName);
		Assert.True (menu.langs.Find ("ru/selected").gameObject.activeSelf);
		Assert.False (menu.langs.Find ("en/selected").gameObject.activeSelf);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void languageButtonStepsThroughTheLanguagesAndWraps () {
		tk2dUIItem button = null;
		Engine.Build (() => button = Scenes.add<tk2dUIItem> ("lang_button", null, typeof(BaseUIButton)));
		frames ();
		var langs = LanguageManager.Instance.AvailableLanguages;
		LanguageManager.Instance.ChangeLanguage ("en");
		button.SimulateClick ();
		// Each click moves to the next entry of AvailableLanguages. This line needs "en" not to be
		// the last entry.
		Assert.Equal (langs [langs.IndexOf ("en") + 1], LanguageManager.Instance.language);
		LanguageManager.Instance.ChangeLanguage (langs [langs.Count - 1]);
		// From the last language a click wraps to the first.
		button.SimulateClick ();
		Assert.Equal (langs [0], LanguageManager.Instance.language);
		Assert.Empty (Engine.Exceptions);
	}
}
