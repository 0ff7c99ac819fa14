/*
 * Checks smaller game and UI behaviours: a timed sound, the level reverse button, the level number
 * text, camera-anchor placement, fades, the room unlocker, the shop pointer, the level complete
 * screen, a test button and two demo controllers. Each fact builds what it needs, advances frames
 * or time and then checks visible state, such as animation names, positions, sprite alpha or
 * names, and active flags. The level complete fact uses two Engine.Build calls. The first sets up
 * level parameters so that posted star and puzzle events are counted before the screen exists to
 * read them.
 */
using UnityEngine;
using Xunit;
using static Objects1Scene;
using static Objects2Scene;
using static Objects3Scene;

public class Objects3RestTests : GameTest
{
	[Fact]
	public void playSoundAtTimePlaysItsSoundOnceAfterTheDelay () {
		Engine.Build (() => {
			soundObjects ();
			var p = Scenes.add<PlaySoundAtTime> ("bell");
			p.namesound = "Bell_Ring";
			// With a 0.5-second delay, the sound is absent at 0.4 seconds and has played exactly
			// once by 1.4.
			p.times = 0.5f;
		});
		Engine.Run (0.4f);
		Assert.Empty (sounds);
		Engine.Run (1f);
		Assert.Equal (new[] { "Bell_Ring" }, sounds);
	}

	[Fact]
	public void reverseButtonPlaysTheArrowTurnAndRestsOnTheNewSide () {
		SkeletonAnimation arrow = null;
		LevelScene.load (1, 2, c => {
			LevelScene.template.GetComponent<LevelParams> ().bobBeginOnEnter = false;
			arrow = spine ("arrow", LevelScene.reverseButton.transform);
			LevelScene.reverseButton.gameObject.AddComponent<UI_LevelReverseButton> ().arrow = arrow;
		});
		Assert.Equal ("left", arrow.AnimationName);
		LevelScene.click (LevelScene.reverseButton);
		Assert.Equal ("click_left_to_right", arrow.AnimationName);
		Engine.Run (1.1f);
		Assert.Equal ("right", arrow.AnimationName);
		// A click while Bob is blocked leaves the arrow on "right".
		LevelScene.bob.isBlocked = true;
		LevelScene.click (LevelScene.reverseButton);
		Assert.Equal ("right", arrow.AnimationName);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void levelNumberShowsChapterAndLevel () {
		Game.getI.currentChapter = 2;
		Game.getI.currentLevel = 5;
		tk2dTextMesh text = null;
		Engine.Build (() => text = Scenes.add<tk2dTextMesh> ("level_num", null, typeof(UI_LevelNumAnim)));
		frames ();
		// The text is the chapter and level joined by " - ".
		Assert.Equal ("2 - 5", text.text);
	}

	[Fact]
	public void correctUtilPutsTheObjectOnItsCameraAnchor () {
		Transform anchor = null;
		UI_CorrectUtil util = null;
		Engine.Build (() => {
			anchor = Scenes.add ("Anchor (LowerCenter)", tk2dCamera.Instance.transform).transform;
			anchor.position = new Vector3 (0f, -5f, 0f);
			util = Scenes.add<UI_CorrectUtil> ("hud_piece");
			util.transform.position = new Vector3 (3f, 3f, 7f);
		});
		frames ();
		// The object takes the anchor's x and y but keeps its own z of 7.
		Assert.Equal (new Vector3 (0f, -5f, 7f), util.transform.position);
		// Only after alwaysUpdate is set does the object follow later moves of the anchor.
		util.alwaysUpdate = true;
		anchor.position = new Vector3 (1f, -4f, 0f);
		frames ();
		Assert.Equal (new Vector3 (1f, -4f, 7f), util.transform.position);
	}

	[Fact]
	public void showHideFadesInAndOutAndTheOldFadeOutDestroys () {
		UI_ShowHide fade = null;
		Engine.Build (() => {
			fade = Scenes.add<UI_ShowHide> ("unlock_levels_btn", null, typeof(tk2dSprite), typeof(BoxCollider));
			fade.IsHide = true;
		});
		frames ();
		var sprite = fade.GetComponent<tk2dSprite> ();
		// With IsHide set, alpha starts below zero.
		Assert.True (sprite.color.a < 0f);
		fade.showNew ();
		// showNew and hideNew reach full or zero alpha within 12 frames; show is checked only
		// after 40 frames and also enables the BoxCollider.
		frames (12);
		Assert.Equal (1f, sprite.color.a);
		fade.hideNew ();
		frames (12);
		Assert.Equal (0f, sprite.color.a);
		fade.show ();
		frames (40);
		Assert.Equal (1f, sprite.color.a);
		Assert.True (fade.GetComponent<BoxCollider> ().enabled);
		fade.hide ();
		frames (40);
		// Unlike hideNew, hide ends by destroying the object.
		Assert.True (fade == null);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void roomUnlockerPlaysItsIntroAndOutroOnce () {
		UI_ChooseRooms_Unlocker unlocker = null;
		Engine.Build (() => {
			unlocker = Scenes.add<UI_ChooseRooms_Unlocker> ("unlock_room_btn");
			unlocker.inside = Scenes.add<Animator> ("inside", unlocker.transform);
		});
		frames ();
		Assert.False (unlocker.inside.gameObject.activeSelf);
		unlocker.hide ();
		// hide before any show plays no state.
		Assert.Null (unlocker.inside.lastState);
		unlocker.show ();
		Assert.True (unlocker.inside.gameObject.activeSelf);
		Assert.Equal ("ChooseRooms_Unlocker_Animation", unlocker.inside.lastState);
		unlocker.hide ();
		Assert.Equal ("ChooseRooms_Unlocker_Animation_out", unlocker.inside.lastState);
	}

	[Fact]
	public void shopPointerLightsTheDotOfTheSkinsPage () {
		UI_Shop shop = null;
		Engine.Build (() => {
			soundObjects ();
			shop = UI_Shop.add (false);
		});
		frames (3);
		var dots = shop.pointer.transform;
		Assert.Equal (2, dots.childCount);
		var dot = dots.GetChild (1);
		Assert.Equal ("tochka_on", dot.GetComponent<tk2dSprite> ().CurrentSprite.name);
		// The second dot is lit for the skins page, sits at (0, 0.36, -1) and carries room_num 0.
		Assert.Equal (new Vector3 (0f, 0.36f, -1f), dot.localPosition);
		Assert.Equal (0, dot.GetComponent<UI_ShopPointer> ().room_num);
		Assert.False (shop.pointer.point.activeSelf);
		shop.closeButton.SimulateClick ();
		Assert.False (shop.gameObject.activeSelf);
		// add returns the closed shop instance and reactivates it rather than making a new one.
		Assert.Same (shop, UI_Shop.add (false));
		Assert.True (shop.gameObject.activeSelf);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void levelCompleteScreenShowsTheEarnedStarsBobAndPuzzle () {
		Game.getI.currentChapter = 1;
		Game.getI.currentLevel = 4;
		Transform screen = null;
		Engine.Build (() => levelParams ());
		frames ();
		// Two stars and a puzzle are posted before the screen is built.
		post ("star_collected");
		post ("star_collected");
		post ("puzzle_collected");
		Engine.Build (() => {
			screen = Scenes.add ("level_complete").transform;
			spine ("ui_bob", screen);
			Scenes.add<tk2dSprite> ("puzzle_img", Scenes.add ("puzzle", screen).transform);
			for (var i = 1; i <= 3; i++) {
				spine ("star_" + i, screen);
			}
			Scenes.add<tk2dUIItem> ("twitter_button", screen);
			Scenes.add<tk2dUIItem> ("facebook_button", screen);
			screen.gameObject.AddComponent<UI_LevelComplete> ();
		});
		frames ();
		System.Func<int, bool> star = i => screen.FindChild ("star_" + i).gameObject.activeSelf;
		// Star 1 shows at once and star 2 after 0.6 seconds; star 3 stays hidden because only two
		// were collected.
		Assert.Equal (new[] { true, false, false }, new[] { star (1), star (2), star (3) });
		Engine.Run (0.6f);
		Assert.Equal (new[] { true, true, false }, new[] { star (1), star (2), star (3) });
		Assert.Equal ("bob_for_PLC_3", screen.FindChild ("ui_bob").GetComponent<SkeletonAnimation> ().AnimationName);
		Assert.Equal ("fragment_2_r1", screen.FindChild ("puzzle").FindChild ("puzzle_img").GetComponent<tk2dSprite> ().CurrentSprite.name);
		screen.FindChild ("twitter_button").press ();
		// The twitter button opens exactly one URL.
		Assert.Single (Application.openedURLs);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void testButtonOpensTheShopOnRelease () {
		tk2dUIItem button = null;
		Engine.Build (() => {
			soundObjects ();
			button = Scenes.add<tk2dUIItem> ("test_button", null, typeof(TestScript));
		});
		frames ();
		button.SimulateDown ();
		// Pressing down alone opens nothing; the shop appears a frame after release.
		Assert.Null (GameObject.Find ("Shop"));
		button.SimulateUp ();
		frames ();
		Assert.NotNull (GameObject.Find ("Shop"));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void demoButtonSpinsAsItsMessagesSay () {
		tk2dDemoButtonController demo = null;
		Engine.Build (() => demo = Scenes.add<tk2dDemoButtonController> ("demo_button"));
		demo.message ("SpinLeft");
		Engine.Run (1f);
		// One second of "SpinLeft" gives about 4 degrees about y, and "StopSpinning" holds it
		// there.
		Assert.Equal (4f, demo.transform.rotation.eulerAngles.y, 1);
		demo.message ("StopSpinning");
		Engine.Run (1f);
		Assert.Equal (4f, demo.transform.rotation.eulerAngles.y, 1);
	}

	[Fact]
	public void demoReloadLoadsTheOpenSceneAgain () {
		Engine.RegisterScene ("demo", () => Scenes.add<tk2dDemoReloadController> ("reload_button"));
		Engine.LoadScene ("demo");
		frames ();
		var first = Object.FindObjectOfType<tk2dDemoReloadController> ();
		first.message ("Reload");
		frames ();
		// The first controller must be destroyed and a fresh one found, with "demo" still the
		// loaded level.
		Assert.True (first == null);
		Assert.NotNull (Object.FindObjectOfType<tk2dDemoReloadController> ());
		Assert.Equal ("demo", Application.loadedLevelName);
	}
}
