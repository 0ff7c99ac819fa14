/*
 * Drives the credits, choose-rooms, choose-levels and comics scenes loaded through MenuScene,
 * after seeding saves with MenuScene.setSave. Tests click rooms, levels and panel buttons, then
 * check texts and sprite names read through two small helpers, the scene that loads, the current
 * chapter and level kept in Game, and the music events sent by the comics. Locked rooms and levels
 * must leave the player on the same screen.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Cloud.Analytics;
using Xunit;

// Credits, choose a room, choose a level and the comics, driven by the player's clicks.
public class MenuScreensTests : GameTest
{
	/// <summary>
	/// Registers the menu scenes before every test so they can be loaded by name.
	/// </summary>
	public MenuScreensTests () {
		MenuScene.registerAll ();
	}

	static bool at (string scene_in) {
		return Application.loadedLevelName == scene_in;
	}

	/// <summary>
	/// Reads the text of a named child's tk2dTextMesh.
	/// </summary>
	static string text (Transform parent_in, string child_in) {
		return parent_in.FindChild (child_in).GetComponent<tk2dTextMesh> ().text;
	}

	/// <summary>
	/// Returns the name of the component's current tk2dSprite frame, as the tests compare sprite
	/// names.
	/// </summary>
	static string sprite (Component sprite_in) {
		return sprite_in.GetComponent<tk2dSprite> ().CurrentSprite.name;
	}

	[Fact]
	public void creditsOpenAndCloseTheirPanelsAndBackLoadsTheMainMenu () {
		var c = MenuScene.load<UI_Credits> ("Credits");
		// The same open and close checks run for both credits panels: show with an overlay, then
		// hide, waiting for the overlay to go away.
		foreach (var (button, panel, close) in new (tk2dUIItem, Component, tk2dUIItem)[] {
			(c.testersBtn, c.testers, c.testers.closeButton), (c.localizatorsBtn, c.localizators, c.localizators.closeButton) }) {
			button.SimulateClick ();
			Assert.True (panel.gameObject.activeSelf);
			Assert.Equal ("show", panel.GetComponent<Animator> ().lastTrigger);
			Assert.NotNull (GameObject.Find ("overlay"));
			frames (1);
			close.SimulateClick ();
			Assert.Equal ("hide", panel.GetComponent<Animator> ().lastTrigger);
			runUntil (() => GameObject.Find ("overlay") == null, 2f);
		}
		c.backButton.SimulateClick ();
		runUntil (() => at ("main_menu"));
		// Leaving the credits sets the current level to "none".
		Assert.Equal ("none", GlobalScenesManager.instance.currentLevel);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void roomsShowProgressUnlockOnceAndExplainLockedOnes () {
		MenuScene.setSave (1, 0, "is_available", "true");
		MenuScene.setSave (1, 2, "stars", "3", "puzzle_taked", "new");
		var r = MenuScene.load<UI_ChooseRooms> ("choose_rooms");
		// The one seeded level's 3 stars appear in the total, in room 1's stars and with its new
		// puzzle in room 1's puzzle count.
		Assert.Equal ("3/273", r.totalStarsTxt.text);
		var room1 = r.rooms [1];
		Assert.Equal (("3/90", "1/12", "plashka_room_1"), (text (room1, "stars_txt"), text (room1, "puzzles_txt"), sprite (room1.FindChild ("back"))));
		Assert.True (room1.FindChild ("unlock_anim").gameObject.activeSelf);
		// Showing the unlock animation stores unlock_anim_showed, so it plays only once per room.
		Assert.Equal ("true", MenuScene.saved (dataPath, "//rooms/room[2]/@unlock_anim_showed").Value);
		runUntil (() => !room1.FindChild ("unlock_anim").gameObject.activeSelf, 2f);
		Assert.True (room1.FindChild ("stars_txt").gameObject.activeSelf);
		// A locked room shows the closed back and its required star count, which the locked
		// message below repeats.
		Assert.Equal (("plashka_room_2_close", "60"), (sprite (r.rooms [2].FindChild ("back")), text (r.rooms [2], "stars_locked")));
		Assert.Equal ("plashka_winter_story_coming_on", sprite (r.rooms [4].FindChild ("back")));

		r.rooms [2].GetComponent<tk2dUIItem> ().SimulateClick ();
		var message = Object.FindObjectOfType<UI_LockedMessage> ();
		Assert.True (message.lockedChapter.activeSelf);
		Assert.Equal ("60", text (message.transform, "locked_chapter/first_need/num_text"));
		message.okBtn.SimulateClick ();
		runUntil (() => GameObject.Find ("Locked Message Container") == null, 1f);

		UnityAnalytics.events.Clear ();
		// The coming-soon room opens its own message, reports Chapter4_Coming and stays on this
		// scene.
		r.rooms [4].GetComponent<tk2dUIItem> ().SimulateClick ();
		Assert.True (Object.FindObjectOfType<UI_LockedMessage> ().lockedComingChapter.activeSelf);
		Assert.Equal ("Chapter4_Coming", UnityAnalytics.events.Single ().Key);
		Assert.Equal ("choose_rooms", Application.loadedLevelName);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void anOpenRoomOpensItsLevelsAndTheTutorialRoomItsFirstLevel () {
		// unlock_anim_showed is set so the room opens without its unlock animation.
		MenuScene.setSave (1, 0, "is_available", "true", "unlock_anim_showed", "true");
		MenuScene.load<UI_ChooseRooms> ("choose_rooms").rooms [1].GetComponent<tk2dUIItem> ().SimulateClick ();
		runUntil (() => at ("choose_levels"));
		Assert.Equal ("1", MenuScene.saved (dataPath, "//prefs/current_chapter").InnerText);

		// The tutorial room, rooms[0], skips the levels screen and starts chapter 0's first level.
		MenuScene.load<UI_ChooseRooms> ("choose_rooms").rooms [0].GetComponent<tk2dUIItem> ().SimulateClick ();
		runUntil (() => at ("Level_01_0"));
		Assert.Equal ((0, 1), (Game.getI.currentChapter, Game.getI.currentLevel));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void levelsShowTheChapterAndOpenOnlyAvailableOnes () {
		Game.getI.currentChapter = 1;
		MenuScene.setSave (1, 2, "is_available", "true", "stars", "3", "puzzle_taked", "true");
		MenuScene.setSave (1, 26, "is_available", "true");
		var l = MenuScene.load<UI_ChooseLevels> ("choose_levels");
		Assert.Equal (("3/90", "1/12"), (l.totalStarsText.text, l.totalPuzzlesText.text));
		Assert.Equal ("room_decor_1", l.roomDecor.transform.GetChild (0).name);
		Assert.Equal (1, l.roomDecor.transform.childCount);
		var two = l.Levels [1];
		// Level 2's three stars and taken puzzle select the open plate, the three-star sprite and
		// the "yes" puzzle sprite.
		Assert.Equal (("pl_lev_open_r1", "star_fo_pl_lev_3", "puzzle_fo_pl_lev_yes"), (sprite (two), sprite (two.stars), sprite (two.puzzle)));
		Assert.Equal (("pl_lev_open_r1", "26"), (sprite (l.bonusLevels [0]), l.bonusLevels [0].levelNumTxt.text));
		Assert.False (l.lockLayer.activeSelf);
		var locked = l.Levels [2];
		Assert.Equal ("pl_lev_close_r1", sprite (locked));
		Assert.False (locked.stars.gameObject.activeSelf);
		locked.GetComponent<tk2dUIItem> ().SimulateClick ();
		// 90 frames pass without leaving the screen, showing that a locked level does not load.
		frames (90);
		Assert.Equal ("choose_levels", Application.loadedLevelName);

		two.GetComponent<tk2dUIItem> ().SimulateClick ();
		runUntil (() => at ("Level_02_1"));
		Assert.Equal ((2, "Level_02_1"), (Game.getI.currentLevel, GlobalScenesManager.instance.currentLevel));

		// The first level opens the comics instead of its level scene, with current level 1.
		MenuScene.load<UI_ChooseLevels> ("choose_levels").Levels [0].GetComponent<tk2dUIItem> ().SimulateClick ();
		runUntil (() => at ("Comics"));
		Assert.Equal (1, Game.getI.currentLevel);

		MenuScene.load<UI_ChooseLevels> ("choose_levels").toRoomsMenuButton.SimulateClick ();
		runUntil (() => at ("choose_rooms"));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void comicsPlayTheChapterIntroOrOutroOnlyWithMusicOn () {
		MenuScene.load<UI_MainMenu> ("main_menu");
		var music = GameObject.Find ("PlaylistController").GetComponent<EventSounds> ().receivedEvents;
		Game.getI.currentChapter = 2;
		// Chapter 2 plays its intro before level 1 and its outro before level 25.
		foreach (var (level, song) in new[] { (1, "intro2"), (25, "outro2") }) {
			Game.getI.currentLevel = level;
			MenuScene.load<ComicsMusicController> ("Comics");
			Assert.Equal (song, music.Last ());
		}
		SavesManager.getI.setMusic (false);
		Game.getI.currentLevel = 1;
		var heard = music.Count;
		// With music off, loading the comics adds no music event.
		MenuScene.load<ComicsMusicController> ("Comics");
		Assert.Equal (heard, music.Count);
		Assert.Empty (Engine.Exceptions);
	}
}
