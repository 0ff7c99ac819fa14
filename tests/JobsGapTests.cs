/*
 * Builds scenes through the shared GameTest and MenuScene helpers, drives them with simulated
 * clicks, keys, mouse moves and posted notifications, and asserts on scene objects, saved XML
 * files, analytics events and Steam achievements. State such as the analytics event list and the
 * settings is reached through static members, so the constructor resets what later assertions
 * count. Each test ends by asserting that Engine.Exceptions is empty, so a scene that logged an
 * exception fails the test even when every other check passed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.Cloud.Analytics;
using Xunit;
using static LevelScene;

// Rules of the meta-game and level jobs no other test reaches: the intro's screen mode, the rooms' way back and Bob,
// the locked bonus levels' hover, the VK button, a special start, Esc in the pause panel, the counts a restart writes,
// hidden and disabled stars, and the complete panel's achievements, analytics and puzzle window.
public class JobsGapTests : GameTest
{
	/// <summary>
	/// xUnit builds a new instance for each test, so this runs before every test; the clear matters
	/// because the VK test below calls Single on the event list and would fail on events left by an
	/// earlier test.
	/// </summary>
	public JobsGapTests () {
		MenuScene.registerAll ();
		UnityAnalytics.events.Clear ();
	}

	/// <summary>
	/// Compares with the loaded scene's name; used as a runUntil condition to wait out a scene
	/// change.
	/// </summary>
	static bool at (string scene_in) {
		return Application.loadedLevelName == scene_in;
	}

	[Fact]
	public void introSetsTheSavedScreenModeAndWindow () {
		// The settings are written before the intro loads, because the intro is what applies them;
		// isWindowed true must show up as fullScreen false.
		SettingsManager.getI.resolutionWidth = "1280";
		SettingsManager.getI.resolutionHeight = "720";
		SettingsManager.getI.isWindowed = true;
		Engine.LoadScene (Scenes.INTRO);
		frames (2);
		Assert.Equal ((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void vkButtonShowsForRussianAndReportsItsClick () {
		SavesManager.getI.setCurrentLang ("ru", true);
		var m = MenuScene.load<UI_MainMenu> ("main_menu");
		// MenuMainTests checks this button is hidden in the default language, so showing it here
		// depends on the "ru" set above.
		Assert.True (m.vkontakteButton.gameObject.activeSelf);
		m.vkontakteButton.SimulateClick ();
		// Single fails on zero or on several events, so the click must report exactly one event,
		// and its Scene value must be "MainMenu".
		Assert.Equal (("VK_Button", "MainMenu"), (UnityAnalytics.events.Single ().Key, UnityAnalytics.events [0].Value ["Scene"]));
		Assert.Contains ("_VK.php", Application.openedURLs.Single ());
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void roomsBobWearsTheSkinAndTheMenuButtonLeadsBack () {
		SavesManager.getI.setCurrentSkin ("easy");
		var r = MenuScene.load<UI_ChooseRooms> ("choose_rooms");
		// The head sprite's path carries the skin name, so "easy" in it shows that the rooms' Bob
		// wears the saved skin.
		Assert.Equal ("parts/bob/skin/head/head_easy_1", ShopScene.head (r.bob));
		var showed = 0;
		// Subscribing before the click lets the counter see the single show that the way back to
		// the main menu must trigger.
		Object.FindObjectOfType<RestartLayer> ().onShowed_evnt += l => showed++;
		r.toMainMenuButton.SimulateClick ();
		runUntil (() => at ("main_menu"));
		Assert.Equal (1, showed);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void hoveringTheLockedBonusButtonSwapsItsTexts () {
		Game.getI.currentChapter = 1;
		var l = MenuScene.load<UI_ChooseLevels> ("choose_levels");
		// The scene's parts of the button: its collider, its fading sprite and the hidden text under it.
		var button = l.unlockLevelsButton.gameObject;
		tk2dSprite sprite = null;
		UI_ShowHide text = null;
		// Each added part is placed on the button itself, except the text, which goes on a child
		// named "text" with its own tk2dSprite so its alpha can be read separately.
		Engine.Build (() => {
			button.AddComponent<BoxCollider> ();
			sprite = button.AddComponent<tk2dSprite> ();
			button.AddComponent<UI_ShowHide> ();
			text = Scenes.add<UI_ShowHide> ("UI_CustomLocalizationText", Scenes.add ("text", button.transform).transform, typeof(tk2dSprite));
			// The text starts hidden, so the first assertion can only pass if hovering shows it.
			text.IsHide = true;
			button.transform.position = new Vector3 (30f, 0f, 0f);
		});
		frames ();
		// Maps the button's world x of 30 to pixels at Screen.height / 10 per unit from the screen
		// centre; with a 1920 x 1080 screen that is 960 + 30 * 108 = 4200 on x and 540 on y.
		Input.SetMousePosition (new Vector3 (Screen.width / 2f + 30f * Screen.height / 10f, Screen.height / 2f, 0f));
		frames (12);
		// After 12 frames of hover the sprite has faded to alpha 0 and the text has come up to 1;
		// moving the mouse to the corner below swaps them back.
		Assert.Equal ((0f, 1f), (sprite.color.a, text.GetComponent<tk2dSprite> ().color.a));
		Input.SetMousePosition (Vector3.zero);
		frames (12);
		Assert.Equal ((1f, 0f), (sprite.color.a, text.GetComponent<tk2dSprite> ().color.a));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void specialStartAnimationBlocksBobUntilItEnds () {
		load (1, 2, c => {
			// The callback edits the level template before Bob starts, so he plays the special
			// start instead of coming out of the door.
			template.GetComponent<LevelParams> ().bobBeginOnEnter = false;
			bob.specialStartAnim = "appearance";
		});
		Assert.Equal ("appearance", bob.bob.AnimationName);
		Assert.True (bob.isBlocked);
		// A click while blocked must not interrupt the start animation.
		click (bob.transform.FindChild ("touch_zone"));
		Assert.Equal ("appearance", bob.bob.AnimationName);
		runUntil (() => !bob.isBlocked, 1.5f);
		Assert.Equal ("go", bob.bob.AnimationName);
		Assert.DoesNotContain ("Bob_BedDown", ShopScene.sounds ());
		// The bed sound comes only after Bob has been unblocked, so it is absent first and then
		// waited for.
		runUntil (() => ShopScene.sounds ().Contains ("Bob_BedDown"), 2.5f);
		Assert.Empty (Engine.Exceptions);
	}

	/// <summary>
	/// Releasing between presses makes each call one separate press; two presses in a row without a
	/// release would read as one held key.
	/// </summary>
	static void esc () {
		Input.PressKey (KeyCode.Escape);
		frames ();
		Input.ReleaseKey (KeyCode.Escape);
		frames ();
	}

	[Fact]
	public void escInThePausePanelClosesIt () {
		// The first Esc opens the pause panel and the second closes it, restoring time scale 1 and
		// sending the sound unpause event.
		play (1, 1);
		esc ();
		Assert.True (pause.gameObject.activeSelf);
		esc ();
		Assert.False (pause.gameObject.activeSelf);
		Assert.Equal (1f, Time.timeScale);
		Assert.Contains ("allsounds_unpause", ShopScene.sounds ());
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void restartWritesTheAchievementCountsKeptInMemory () {
		play (1, 1);
		AchievementsManager.instance.ToCountToAchievements ("Ghosts_30_Times");
		// The exact attribute run that achievements.xml should hold once the one counted ghost is
		// written.
		const string COUNTED = "name=\"Ghosts_30_Times\" complete=\"false\" validation=\"false\" count=\"1\"";
		// Counting alone leaves the file unchanged; only the restart below writes the count kept
		// in memory.
		Assert.DoesNotContain (COUNTED, File.ReadAllText (file ("achievements.xml")));
		click (restartButton);
		started (path (1, 1));
		Assert.Contains (COUNTED, File.ReadAllText (file ("achievements.xml")));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void hiddenStarShowsOnItsEventAnOffStarCannotBeTakenAndTheThirdStarTellsTheHud () {
		LevelCollectableStar hidden = null;
		play (1, 2, c => {
			collectable<LevelCollectableStar> (c, "star", -3f, 2f, "star_collected", STAR_TO_UI);
			collectable<LevelCollectableStar> (c, "star2", -2f, 2f, "star_collected", STAR_TO_UI);
			hidden = collectable<LevelCollectableStar> (c, "hidden_star", -4f, 2f, "star_collected", STAR_TO_UI);
			hidden.isInvisible = true;
			var li = hidden.GetComponent<LevelItem> ();
			// Five event slots, of which only the first two are enabled: "show_star" shows the
			// star and "star_off" turns it off.
			li.ownEvents = new[] { "show_star", "star_off", "", "", "" };
			li.ownEventsEnable = new[] { true, true, false, false, false };
		});
		var all = listen (ALL_STARS);
		Assert.False (hidden.gameObject.activeSelf);
		NotificationCenter.getI.postNotification ("show_star");
		Assert.True (hidden.gameObject.activeSelf);
		NotificationCenter.getI.postNotification ("star_off");
		// Clicking the star while it is off leaves the level's star count at 0.
		click (hidden);
		Assert.Equal (0, LevelParams.getInstance ().getNumOfStars ());
		NotificationCenter.getI.postNotification ("show_star");
		foreach (var name in new[] { "star", "star2", "hidden_star" }) {
			click (GameObject.Find (name).transform);
		}
		Assert.Equal (3, LevelParams.getInstance ().getNumOfStars ());
		runUntil (() => Object.FindObjectOfType<UI_LevelStars> ().numOfFoundedStars == 3, 2f);
		// ALL_STARS is posted once, when the third star is taken, not once per star.
		Assert.Single (all);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void completePanelUnlocksLevelStarsAndPuzzleAchievementsReportsTheLevelAndOpensItsPuzzleWindow () {
		SteamAPI.initSucceeds = true;
		var saves = SavesManager.getI;
		// Chapters 1 and 2 get 3 stars in levels 1 to 24, and chapter 1 gets puzzles in levels 1
		// to 12 only.
		for (var n = 1; n <= 24; n++) {
			saves.getLevelSaves (1, n).Attributes ["stars"].Value = "3";
			saves.getLevelSaves (2, n).Attributes ["stars"].Value = "3";
			saves.getLevelSaves (1, n).Attributes ["puzzle_taked"].Value = n <= 12 ? "true" : "false";
		}
		// With chapter 2's level 25 and the three stars collected below, the total is 72 + 72 + 3
		// + 3 = 150, which the Collect_150_Stars achievement and the reported TotalStars both rely
		// on.
		saves.getLevelSaves (2, 25).Attributes ["stars"].Value = "3";
		load (1, 25);
		for (var i = 0; i < 3; i++) {
			NotificationCenter.getI.postNotification ("star_collected", null);
		}
		NotificationCenter.getI.postNotification ("level_completed", null);
		runUntil (() => panel.replayButton.gameObject.activeInHierarchy, 4f);
		// A SortedSet orders the keys alphabetically, so the comparison does not depend on the
		// order in which the achievements were unlocked.
		Assert.Equal (new[] { "Chapter_1_Complete", "Collect_150_Stars", "Puzzle_Chapter_1_Complete" }, new SortedSet<string> (SteamUserStats.achievements.Keys));
		// A fresh AchievementsManager still reports the chapter as complete.
		Assert.True (new AchievementsManager ().localAchievementComplete ("Chapter_1_Complete"));
		var events = UnityAnalytics.events.ToDictionary (e => e.Key, e => e.Value);
		Assert.Equal ("Chapter1", events ["Puzzle_Complete"] ["ChapterNumber"]);
		var level = events ["LevelComplete"];
		// The values are expected in the order of the keys on the next line.
		Assert.Equal (new object[] { "Level_25_1", "Stars_3", "NA", 150, "default" },
			new[] { "LevelName", "StarsCompleted", "PuzzleCollected", "TotalStars", "Outfit" }.Select (k => level [k]));

		// While the puzzle window is open the replay button is hidden, and closing the window
		// brings it back.
		panel.puzzleButton.SimulateClick ();
		Assert.True (panel.puzzleWindow.activeSelf);
		Assert.False (panel.replayButton.gameObject.activeInHierarchy);
		panel.puzzleHideButton.SimulateClick ();
		Assert.False (panel.puzzleWindow.activeSelf);
		Assert.True (panel.replayButton.gameObject.activeInHierarchy);
		Assert.Empty (Engine.Exceptions);
	}
}
