/*
 * Checks which scene each navigation notification or GlobalScenesManager call ends on, and how
 * they set chapter, level and flags. Most loads pass through preload_scene first, and viaPreload
 * asserts that stop before one frame lets the final scene load. A second test checks that
 * LevelEventsManager holds back notifications listed with a delay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Scene navigation of GlobalScenesManager and NotificationCenter's delayed posts.
public class ServicesNavigationTests : GameTest
{
	// Every load through GlobalScenesManager asks for preload_scene, whose GamePreloader then loads currentLevel.
	static string viaPreload (Action navigate_in) {
		navigate_in ();
		Assert.Equal ("preload_scene", Application.loadedLevelName);
		frames ();
		return Application.loadedLevelName;
	}

	[Fact]
	public void navigationRulesPickSceneLevelAndChapter () {
		var scenes = GlobalScenesManager.instance;
		var game = Game.getI;
		var center = NotificationCenter.getI;
		// With the game paused, "to_levels_menu" restores timeScale to 1. From chapter 0 it goes
		// to the rooms.
		Time.timeScale = 0f;
		Assert.Equal ("choose_rooms", viaPreload (() => center.postNotification ("to_levels_menu")));
		Assert.Equal ((1f, 0), (Time.timeScale, game.currentChapter));
		// In chapter 0, "to_next_level" also goes to the rooms, but switches to chapter 1, level
		// 0. The next call then opens Level_01_1.
		Assert.Equal ("choose_rooms", viaPreload (() => center.postNotification ("to_next_level")));
		Assert.Equal ((1, 0), (game.currentChapter, game.currentLevel));
		Assert.Equal ("Level_01_1", viaPreload (() => center.postNotification ("to_next_level")));
		game.currentChapter = 2;
		game.currentLevel = 7;
		// From level 7 of chapter 2, the next level is 8, and its scene name is Level_08_2.
		Assert.Equal ("Level_08_2", viaPreload (() => center.postNotification ("to_next_level")));
		Assert.Equal (8, game.currentLevel);
		Assert.Equal ("Level_08_2", viaPreload (() => center.postNotification ("reload_level")));
		Assert.True (scenes.isReloaded);
		game.currentLevel = 30;
		// From level 30 the next step is the levels menu. From level 25 it goes straight to Comics
		// without preload_scene, and the level number stays 25.
		Assert.Equal ("choose_levels", viaPreload (() => center.postNotification ("to_next_level")));
		game.currentLevel = 25;
		center.postNotification ("to_next_level");
		Assert.Equal (("Comics", 25), (Application.loadedLevelName, game.currentLevel));
		// The shop loads directly and remembers choose_levels as the scene to return to.
		scenes.toShopMenu (null);
		Assert.Equal (("Shop", "choose_levels"), (Application.loadedLevelName, scenes.currentLevel));
		Assert.Equal ("Level_25_2", viaPreload (() => scenes.loadLevel (true)));
		Assert.True (scenes.isBlack);
		Assert.Equal ("Credits", viaPreload (() => scenes.loadLevelWithName ("Credits")));
		// Chapter 0 goes to the rooms, switching to chapter 1 once room 1 is open.
		game.currentChapter = 0;
		SavesManager.getI.saveLevelResults (0, 4, 3, false);
		Assert.Equal ("choose_rooms", viaPreload (() => center.postNotification ("to_levels_menu")));
		Assert.Equal (1, game.currentChapter);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void notificationWaitsForItsLevelDelay () {
		Engine.Build (() => {
			var events = Scenes.add<LevelEventsManager> ("level_events");
			// open_door is delayed 0.5 s, and close_door, not listed, is delivered at once.
			events.delayNamesList = new[] { "open_door" };
			events.delayList = new[] { 0.5f };
		});
		var heard = new List<string> ();
		NotificationCenter.getI.addCallback ("open_door", sender_in => heard.Add ("open_door by " + sender_in.name));
		NotificationCenter.getI.addCallback ("close_door", sender_in => heard.Add ("close_door"));
		NotificationCenter.getI.postNotification ("close_door");
		Assert.Equal (new[] { "close_door" }, heard);
		NotificationCenter.getI.postNotification ("open_door", new GameObject ("lever"));
		// open_door has not arrived at 0.45 s but has by 0.55 s, with its original sender. No
		// DelayedNotification object is left behind.
		Engine.Run (0.45f);
		Assert.Single (heard);
		Engine.Run (0.1f);
		Assert.Equal (new[] { "close_door", "open_door by lever" }, heard);
		Assert.Null (UnityEngine.Object.FindObjectOfType<DelayedNotification> ());
		Assert.Empty (Engine.Exceptions);
	}
}
