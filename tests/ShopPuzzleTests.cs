/*
 * Tests the chapter puzzle screen, opened through GlobalScenesManager into the "Puzzle" scene. One
 * test seeds chapter 1's level saves with taken and new pieces, then checks the pieces, the
 * sounds, the saves, the whole-picture animation, a second opening, the shop overlay and the back
 * button. The other test opens the puzzle from a running level and checks that closing it and
 * restarting reloads that level. The constructor registers the shop scenes, and the GameTest base
 * gives each test fresh saves and singletons.
 */
using UnityEngine;
using Xunit;
using static ShopScene;

// The chapter's puzzle picture screen: pieces taken before, new ones fading in, the whole picture, its buttons.
public class ShopPuzzleTests : GameTest
{
	public ShopPuzzleTests () {
		ShopScene.registerAll ();
	}

	/// <summary>
	/// Runs until "Puzzle" is loaded, then one more frame so its Start messages have run before the
	/// UI_Puzzle is looked up.
	/// </summary>
	static UI_Puzzle open () {
		GlobalScenesManager.instance.toPuzzleMenu (null);
		runUntil (() => Application.loadedLevelName == "Puzzle");
		frames ();
		return Object.FindObjectOfType<UI_Puzzle> ();
	}

	/// <summary>
	/// A piece is the "fr_N" child under "puzzle". A missing child makes Find return null, so
	/// GetComponent throws.
	/// </summary>
	static tk2dSprite piece (UI_Puzzle puzzle_in, int num_in) {
		return puzzle_in.transform.Find ("puzzle/fr_" + num_in).GetComponent<tk2dSprite> ();
	}

	[Fact]
	public void puzzleShowsTakenPiecesFadesInNewOnesPlaysTheWholePictureAndItsButtonsWork () {
		Game.getI.currentChapter = 1;
		// Piece n is seeded on level 2n. For n = 1..10 that is levels 2 to 20 marked "true", and
		// for n = 11 and 12 it is levels 22 and 24 marked "new".
		for (var n = 1; n <= 12; n++) {
			SavesManager.getI.getLevelSaves (1, 2 * n).Attributes ["puzzle_taked"].Value = n <= 10 ? "true" : "new";
		}
		var puzzle = open ();
		Assert.True (piece (puzzle, 10).gameObject.activeSelf);
		Assert.Equal ("fragment_10_r1", piece (puzzle, 10).CurrentSprite.name);
		Assert.False (piece (puzzle, 11).gameObject.activeSelf);
		// Opening writes the "new" piece on level 22 back as "true". The two new pieces give the
		// two "puzzle_appear" sounds.
		Assert.Equal ("true", saved (dataPath, "//rooms/room[2]/level[22]/@puzzle_taked"));
		Assert.Equal (2, sounds ().FindAll (s => s == "puzzle_appear").Count);
		var picture = puzzle.puzzleAnimations [0];
		runUntil (() => picture.gameObject.activeSelf, 2f);
		Assert.True (piece (puzzle, 12).color.a >= 1f);
		Assert.Equal ("transition_in_the_picture", picture.AnimationName);
		runUntil (() => picture.AnimationName == "obsession");
		Assert.Contains ("puzzle_complete", sounds ());
		// The saved "snd" flag is what keeps "puzzle_complete" from playing again when the
		// finished picture is reopened below.
		Assert.Equal ("True", saved (dataPath, "//puzzles/chapter[2]/@snd"));

		puzzle = open ();
		runUntil (() => puzzle.puzzleAnimations [0].AnimationName == "obsession");
		Assert.DoesNotContain ("puzzle_complete", sounds ());

		// The shop opens inside the puzzle's own "shop_overlay", with its parent at z -85.
		puzzle.transform.Find ("shop_btn").GetComponent<tk2dUIItem> ().SimulateClick ();
		Assert.True (puzzle.transform.Find ("shop_overlay").gameObject.activeSelf);
		Assert.Equal (-85f, shop ().transform.parent.position.z);
		frames ();
		shop ().closeButton.SimulateClick ();
		Assert.False (puzzle.transform.Find ("shop_overlay").gameObject.activeSelf);
		var closed = false;
		puzzle.onClose_evnt += p => closed = true;
		puzzle.transform.Find ("back_btn").GetComponent<tk2dUIItem> ().SimulateClick ();
		runUntil (() => Application.loadedLevelName == "choose_levels");
		Assert.True (closed);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void puzzleOpenedOverALevelClosesBackToItsRestart () {
		// Enters level 1-2, opens the puzzle from the level UI and backs out. The restart that
		// follows must rebuild the level as a reload and leave no puzzle behind.
		LevelScene.load (1, 2);
		frames ();
		Object.FindObjectOfType<UI_Level> ().toPuzzle ();
		runUntil (() => Object.FindObjectOfType<UI_Puzzle> () != null, 2f);
		frames ();
		Object.FindObjectOfType<UI_Puzzle> ().transform.Find ("back_btn").GetComponent<tk2dUIItem> ().SimulateClick ();
		runUntil (() => Object.FindObjectOfType<UI_Puzzle> () == null, 2f);
		LevelScene.click (LevelScene.restartButton);
		LevelScene.started (LevelScene.path (1, 2));
		Assert.True (GlobalScenesManager.instance.isReloaded);
		Assert.Null (Object.FindObjectOfType<UI_Puzzle> ());
		Assert.Empty (Engine.Exceptions);
	}
}
