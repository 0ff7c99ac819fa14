/*
 * Plays levels through the shared GameTest and LevelScene helpers: a level is loaded or played,
 * optionally with extra items built into its container by a callback, and then Bob, the HUD, the
 * doors and the complete panel are driven by clicks, keys and moves. Assertions read Bob's
 * animation and state, posted notifications, saved XML files and which level scene was started.
 * Tests often run into a restart or a next level and keep asserting there, so a level reload is
 * followed by a check of GlobalScenesManager.isReloaded.
 */
using System.IO;
using Steamworks;
using UnityEngine;
using Xunit;
using static LevelScene;

/// <summary>
/// Each test plays level scenes from a fresh test instance and ends by checking Engine.Exceptions.
/// </summary>
public class LevelPlayTests : GameTest
{
	/// <summary>
	/// Builds a trigger that sends FALL at x = -3; moveBob (-3f) in the tests walks Bob into it.
	/// </summary>
	static void fallTrigger (Transform container_in) {
		var t = item<LevelTrigger> ("fall_trigger", container_in, null, new[] { FALL });
		// The collider sits on a "trigger" child under a "colliders" child of the trigger, and
		// isTrigger is set so Bob passes into it instead of colliding.
		Scenes.add<BoxCollider2D> ("trigger", Scenes.add ("colliders", t.transform).transform, typeof(ColliderExtension)).isTrigger = true;
		t.transform.position = new Vector3 (-3f, 0f, 0f);
	}

	static void collectables (Transform container_in) {
		// Two stars at x -3 and -2 and a puzzle piece at x -4, all at height 2, each with the
		// events it posts when collected and when it reaches the HUD.
		collectable<LevelCollectableStar> (container_in, "star", -3f, 2f, "star_collected", STAR_TO_UI, "star_taken");
		collectable<LevelCollectableStar> (container_in, "star2", -2f, 2f, "star_collected", STAR_TO_UI, "star_taken");
		collectable<LevelCollectablePuzzle> (container_in, "puzzle_piece", -4f, 2f, "puzzle_collected", "puzzle_comes_to_ui");
	}

	[Fact]
	public void enterShowsHudAndBobComesOutOfTheDoorWhichCloses () {
		load (1, 2);
		// The HUD shows the chapter and level as "1 - 2".
		Assert.Equal ("1 - 2", Object.FindObjectOfType<UI_LevelNumAnim> ().GetComponent<tk2dTextMesh> ().text);
		var stars = GameObject.Find ("level_stars").transform;
		Assert.Equal ("interface_top_left_star_&_puzzle", stars.FindChild ("back").GetComponent<tk2dSprite> ().CurrentSprite.name);
		Assert.True (stars.FindChild ("puzzle").gameObject.activeSelf);
		Assert.False (bob.gameObject.activeSelf);
		// Bob appears only after a delay, while the entrance door plays its opening.
		runUntil (() => bob.gameObject.activeSelf, 2.1f);
		Assert.Equal ("opens_for_bob", enter.graphix.AnimationName);
		Assert.True (bob.isBlocked);
		Assert.Equal (0.3f, bob.transform.position.x, 3);
		frames (2);
		moveBob (-1.5f);
		Assert.False (bob.isBlocked);
		// The door's z reaching 2 marks it as closed behind Bob; the restart below expects that z
		// from the start.
		runUntil (() => enter.transform.position.z == 2f, 0.6f);
		Assert.True (enter.lockCollider.activeSelf);
		Assert.Empty (Engine.Exceptions);

		// On a restart the level reloads with Bob already out, at -0.8, and the door already
		// locked.
		click (restartButton);
		started (path (1, 2));
		Assert.True (GlobalScenesManager.instance.isReloaded);
		Assert.True (bob.gameObject.activeSelf);
		Assert.Equal (-0.8f, bob.transform.position.x, 3);
		Assert.Equal ("locked", enter.graphix.AnimationName);
		Assert.Equal (2f, enter.transform.position.z);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void clickHidesAndUnhidesBobAndTheButtonsTurnAndSpeedHim () {
		play (1, 1);
		// The listeners are attached before the first click, so each one counts a single post.
		var stopped = listen (STOPPED);
		var unstopped = listen (UNSTOPPED);
		var zone = bob.transform.FindChild ("touch_zone").GetComponent<tk2dUIItem> ();
		// The first click hides Bob; the second click brings him back out and posts UNSTOPPED.
		zone.SimulateClick ();
		Assert.Equal ("hiding", bob.bob.AnimationName);
		Assert.Equal ("arrow", bob.touchItemUtil.cursorState);
		runUntil (() => bob.bob.AnimationName == "in_sink_statics", 2f);
		Assert.Single (stopped);
		Assert.Equal (0, bob.stopModificator);
		Assert.True (bob.physicsStatesContainer.FindChild ("idle").gameObject.activeSelf);
		zone.SimulateClick ();
		Assert.Equal ("climbs", bob.bob.AnimationName);
		runUntil (() => unstopped.Count == 1, 2f);
		Assert.Equal ("go", bob.bob.AnimationName);
		Assert.True (bob.physicsStatesContainer.FindChild ("main").gameObject.activeSelf);

		// The skeleton's FlipX is read before reversing, so the turn can be checked to flip it.
		var flip = bob.bob.skeleton.FlipX;
		click (reverseButton);
		Assert.Equal ("turn", bob.bob.AnimationName);
		runUntil (() => bob.bob.AnimationName == "rightabout", 2f);
		Assert.NotEqual (flip, bob.bob.skeleton.FlipX);
		runUntil (() => bob.bob.AnimationName == "go" && !bob.isBlocked, 2f);
		// After the turn forceMode is -1; the fast button toggles it to -2 and back to -1,
		// switching between "runs" and "go".
		Assert.Equal (-1, bob.forceMode);
		click (fastButton);
		Assert.Equal ("runs", bob.bob.AnimationName);
		Assert.Equal (-2, bob.forceMode);
		click (fastButton);
		Assert.Equal ("go", bob.bob.AnimationName);
		Assert.Equal (-1, bob.forceMode);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void escOrPauseButtonStopsTimeAndShowsThePanelWithToggles () {
		play (1, 1);
		// Pressing and releasing Esc with a frame after each step gives one full key press.
		Input.PressKey (KeyCode.Escape);
		frames ();
		Input.ReleaseKey (KeyCode.Escape);
		frames ();
		Assert.Equal (0f, Time.timeScale);
		Assert.True (pause.gameObject.activeSelf);
		Assert.Equal (new Vector3 (4.8f, 3.2f, -2f), pause.transform.localPosition);
		Assert.Equal ("1-1", pause.levelNumTxt.text);
		pause.musicButton.SimulateClick ();
		pause.soundsButton.SimulateClick ();
		Assert.Equal ("icon_music_2_up", pause.musicButton.transform.FindChild ("ico").GetComponent<tk2dSprite> ().CurrentSprite.name);
		Assert.Equal ("icon_sound_2_up", pause.soundsButton.transform.FindChild ("ico").GetComponent<tk2dSprite> ().CurrentSprite.name);
		// The toggles are written to prefs.xml at once, while the game is still paused.
		var prefs = File.ReadAllText (file ("prefs.xml"));
		Assert.Contains ("<music>False</music>", prefs);
		Assert.Contains ("<sounds>False</sounds>", prefs);
		click (GameObject.Find ("resume_button").GetComponent<UI_Button> ());
		Assert.Equal (1f, Time.timeScale);
		Assert.False (pause.gameObject.activeSelf);

		// The HUD pause button has the same effect as Esc.
		click (pauseButton);
		Assert.Equal (0f, Time.timeScale);
		Assert.True (pause.gameObject.activeSelf);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void fallOrFireFailsTheLevelWhichReloadsAndCountsTheRestart () {
		// The fall trigger at x = -3 makes this level fail as soon as Bob reaches it.
		play (1, 1, fallTrigger);
		var failed = listen ("levelFailed");
		moveBob (-3f);
		Assert.Equal ("falls", bob.bob.AnimationName);
		Assert.Single (failed);
		// 3.9 of running is not yet enough for the reload; started then waits for the level to
		// start again.
		Engine.Run (3.9f);
		Assert.False (GlobalScenesManager.instance.isReloaded);
		started (path (1, 1));
		Assert.True (GlobalScenesManager.instance.isReloaded);
		// Each failure adds one restart: 1 after the fall, 2 after the fire below.
		Assert.Equal (1, SavesManager.getI._numRestart);

		bob.fire ();
		Assert.Equal ("burns", bob.bob.AnimationName);
		started (path (1, 1));
		Assert.Equal (2, SavesManager.getI._numRestart);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void clickedStarAndPuzzleFlyToTheHudAndCount () {
		play (1, 2, collectables);
		var star = GameObject.Find ("star");
		// The star counts at once, but the HUD count changes only when its flight to the HUD ends.
		star.GetComponent<tk2dUIItem> ().SimulateClick ();
		Assert.Equal (1, LevelParams.getInstance ().getNumOfStars ());
		var stars = Object.FindObjectOfType<UI_LevelStars> ();
		runUntil (() => stars.numOfFoundedStars == 1, 2f);
		Assert.Equal ("star_1", stars.transform.FindChild ("graphics").GetComponent<SkeletonAnimation> ()._animationName);
		// The star lands 0.25 to the right of the HUD stars.
		Assert.Equal (stars.transform.position.x + 0.25f, star.transform.position.x, 3);
		// Unity's == reports a destroyed object as null, so this waits for the star to be
		// destroyed once it arrives.
		runUntil (() => star == null, 2f);

		var puzzle = GameObject.Find ("puzzle_piece");
		puzzle.GetComponent<tk2dUIItem> ().SimulateClick ();
		Assert.True (LevelParams.getInstance ().getIsPuzzleCollected ());
		var hudPuzzle = stars.transform.FindChild ("puzzle").GetComponent<SkeletonAnimation> ();
		runUntil (() => hudPuzzle._animationName == "puzzle_on", 2f);
		runUntil (() => puzzle == null, 2f);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void exitDoorCompletesSavesAndThePanelLeadsToTheNextLevel () {
		// Level 3 is registered so the next-level button has a scene to start.
		register (1, 3);
		play (1, 2, collectables);
		GameObject.Find ("star").GetComponent<tk2dUIItem> ().SimulateClick ();
		GameObject.Find ("star2").GetComponent<tk2dUIItem> ().SimulateClick ();
		GameObject.Find ("puzzle_piece").GetComponent<tk2dUIItem> ().SimulateClick ();
		var completed = listen ("level_completed");
		// 0.8 past the exit's x is deep enough for Bob to enter the exit door.
		moveBob (exit.transform.position.x + 0.8f);
		Assert.Equal ("opens_for_bob", exit.graphix.AnimationName);
		Assert.True (bob.isBobInExit);
		runUntil (() => completed.Count == 1, 2f);
		Assert.False (bob.gameObject.activeSelf);
		Assert.Equal (exit.transform.position.x, bob.transform.position.x, 3);
		Assert.True (panel.gameObject.activeSelf);
		Assert.False (GameObject.Find ("UI").transform.FindChild ("gameplay_ui_container").gameObject.activeSelf);
		var saved = SavesManager.getI.getLevelSaves (1, 2);
		// Two stars and a new puzzle are saved for level 2, level 3 is made available, and
		// saves.xml is written.
		Assert.Equal ("2", saved.Attributes["stars"].Value);
		Assert.Equal ("new", saved.Attributes["puzzle_taked"].Value);
		Assert.Equal ("true", SavesManager.getI.getLevelSaves (1, 3).Attributes["is_available"].Value);
		Assert.Contains ("stars=\"2\"", File.ReadAllText (file ("saves.xml")));

		var star1 = panel.transform.FindChild ("star_1").gameObject;
		var star2 = panel.transform.FindChild ("star_2").gameObject;
		// The panel shows its stars one at a time: star_1 first, star_2 within a further 0.55, and
		// star_3 stays hidden for a two-star result.
		runUntil (() => star1.activeSelf, 1.5f);
		Assert.False (star2.activeSelf);
		runUntil (() => star2.activeSelf, 0.55f);
		Assert.False (panel.transform.FindChild ("star_3").gameObject.activeSelf);
		clickWhenShown (panel.nextLevelButton);
		// The panel's puzzle skin names the room and piece, "room1_1".
		Assert.Equal ("room1_1", panel.puzzle.initialSkinName);
		started (path (1, 3));
		Assert.Equal (3, Game.getI.currentLevel);
		// Going on to the next level is not a reload.
		Assert.False (GlobalScenesManager.instance.isReloaded);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void panelReplaysOrGoesToTheLevelsMenuAndTutorialLevelsGoStraightOn () {
		play (1, 2);
		walkOut ();
		// Replay reloads the same level, and Bob must be moved out again before the second
		// walkOut.
		clickWhenShown (panel.replayButton);
		started (path (1, 2));
		Assert.True (GlobalScenesManager.instance.isReloaded);
		frames (2);
		moveBob (-1.5f);
		walkOut ();
		clickWhenShown (panel.levelsMenuButton);
		runUntil (() => Application.loadedLevelName == "choose_levels", 3f);
		// Neither replaying nor leaving to the levels menu counts as a restart.
		Assert.Equal (0, SavesManager.getI._numRestart);

		register (0, 2);
		play (0, 1);
		// Tutorial levels of chapter 0 hide the star HUD, and walking out starts the next level
		// without the panel.
		Assert.False (GameObject.Find ("UI").transform.FindChild ("gameplay_ui_container").FindChild ("level_stars").gameObject.activeSelf);
		walkOut ();
		started (path (0, 2));
		Assert.Equal (2, Game.getI.currentLevel);
		// The tutorial level is saved with 0 stars.
		Assert.Contains ("stars=\"0\"", File.ReadAllText (file ("saves.xml")));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void achievementsMetInPlayAreWrittenButUnlocksNeedSteam () {
		// Steam init fails, so achievements met in play must reach achievements.xml only as not
		// complete, and none are unlocked.
		SteamAPI.initSucceeds = false;
		var unlocked = SteamUserStats.achievements.Count;
		SavesManager.getI.setCurrentSkin ("bomg");
		play (1, 25, fallTrigger);
		var zone = bob.transform.FindChild ("touch_zone").GetComponent<tk2dUIItem> ();
		// Hiding Bob and letting him come back out is done on level 25 with the "bomg" skin, the
		// conditions under which Snake_Bob is counted in achievements.xml.
		zone.SimulateClick ();
		runUntil (() => !bob.isBlocked, 2f);
		zone.SimulateClick ();
		runUntil (() => !bob.isStopped && !bob.isBlocked, 2f);
		walkOut ();
		runUntil (() => panel.replayButton.gameObject.activeInHierarchy, 3f);
		var xml = File.ReadAllText (file ("achievements.xml"));
		Assert.Contains ("name=\"Chapter_1_Complete\" complete=\"false\"", xml);
		Assert.Contains ("name=\"Snake_Bob\" complete=\"false\"", xml);
		Assert.Equal (unlocked, SteamUserStats.achievements.Count);

		clickWhenShown (panel.replayButton);
		started (path (1, 25));
		frames (2);
		// After the replay, a fall through the trigger at -3 completes Fall_1_Times in the file.
		moveBob (-3f);
		Assert.Contains ("name=\"Fall_1_Times\" complete=\"true\"", File.ReadAllText (file ("achievements.xml")));
		Assert.Empty (Engine.Exceptions);
	}
}
