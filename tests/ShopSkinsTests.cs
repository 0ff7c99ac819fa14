/*
 * Tests the skin shop opened from the main menu, the rooms menu, the pause menu and the
 * level-complete panel, plus its tutorial mode raised by a trigger in a tutorial level. Each test
 * prepares saves, drives clicks and frames, and checks what changes: the cell list and its order,
 * animator triggers, page positions, saves.xml attributes, and the head attachment of whichever
 * Bob the shop dresses. The constructor registers the menu and shop scenes that the openers load.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static ShopScene;

// The wardrobe from each of its openers, its tutorial mode, and the skins a completed level unlocks.
public class ShopSkinsTests : GameTest
{
	/// <summary>
	/// The head attachment expected on any Bob wearing the "easy" skin.
	/// </summary>
	const string EASY = "parts/bob/skin/head/head_easy_1";

	public ShopSkinsTests () {
		MenuScene.registerAll ();
		ShopScene.registerAll ();
	}

	/// <summary>
	/// Finds the skin by its name attribute in the skins config and unlocks it in the saves.
	/// </summary>
	static void unlock (string skin_in) {
		SavesManager.getI.unlockSkinByData (SavesManager.getI.getSkinsConfig ().SelectSingleNode ("skin[@name='" + skin_in + "']"));
	}

	/// <summary>
	/// Clicks a cell, then runs one frame so the shop can react.
	/// </summary>
	static void click (string cell_in) {
		cell (cell_in).GetComponent<tk2dUIItem> ().SimulateClick ();
		frames ();
	}

	/// <summary>
	/// The skins container's x shows the page: page 0 is at 0, page 1 at -5.6 and page 2 at -11.2.
	/// </summary>
	static float x () {
		return shop ().skinsContainer.transform.localPosition.x;
	}

	/// <summary>
	/// Page dots sit one child later under the pointer, so page 0 is child 1.
	/// </summary>
	static tk2dUIItem dot (int page_in) {
		return shop ().pointer.transform.GetChild (page_in + 1).GetComponent<tk2dUIItem> ();
	}

	[Fact]
	public void mainMenuShopListsSkinsExplainsLockedOnesDressesBobTurnsPagesAndCloses () {
		// With no extra skins the other tests see six cells, so the 18 asserted below are those
		// six plus the twelve added here.
		moreSkins (12);
		unlock ("knight");
		var menu = MenuScene.load<UI_MainMenu> ("main_menu");
		menu.warbdobeBtn.SimulateClick ();
		frames ();
		var s = shop ();
		Assert.Equal ("show", s.GetComponent<Animator> ().lastTrigger);
		Assert.False (menu.anim.enabled);
		// The unlocked knight is listed ahead of the locked bomg.
		Assert.Equal (new[] { "default", "easy", "knight", "bomg", "pirate", "hero", "extra_1" }, cells ().Take (7));
		Assert.Equal (18, cells ().Length);
		Assert.True (cell ("default").selectedLayer.activeSelf);
		Assert.True (cell ("bomg").lockedObj.activeSelf);
		Assert.Equal ("0/273", s.starsTxt.text);

		var about = s.aboutSkin;
		click ("bomg");
		Assert.Equal (new[] { "star_fo_open_panel", "30" }, new[] { about.itemIcon.CurrentSprite.name, about.numOfNeedItemsText.text });
		about.closeButton.SimulateClick ();
		Assert.False (about.gameObject.activeSelf);
		click ("pirate");
		Assert.Equal ("1", about.chaperNumText.text);
		about.closeButton.SimulateClick ();
		click ("hero");
		Assert.NotNull (about.description.transform.Find ("hero(Clone)"));
		about.closeButton.SimulateClick ();
		Assert.Equal ("default", saved (dataPath, "//skins/@current_skin"));

		// Clicking an unlocked cell saves the skin at once. The curtain closes, the head swaps,
		// and then the curtain reopens.
		click ("easy");
		Assert.Equal ("easy", saved (dataPath, "//skins/@current_skin"));
		Assert.True (cell ("easy").selectedLayer.activeSelf);
		Assert.Equal ("closed", s.curtain.AnimationName);
		runUntil (() => head (s.bob) == EASY);
		runUntil (() => s.curtain.AnimationName == "open");

		// Only the shown page's cells keep colliders. On page 1, child 6 (the first cell of that
		// page at six cells per page) is enabled while easy on page 0 is not. With 18 cells there
		// are three pages, so the right button is off on page 2.
		Assert.False (s.leftBtn.GetComponent<BoxCollider> ().enabled);
		s.rightBtn.SimulateClick ();
		runUntil (() => x () == -5.6f);
		Assert.True (s.skinsContainer.transform.GetChild (6).GetComponent<BoxCollider> ().enabled);
		Assert.False (cell ("easy").GetComponent<BoxCollider> ().enabled);
		dot (2).SimulateDown ();
		runUntil (() => x () == -2 * 5.6f);
		Assert.False (s.rightBtn.GetComponent<BoxCollider> ().enabled);
		// Dragging 200 pixels to the right, from x 900 to 1100, between down and up turns back one
		// page, from 2 to 1.
		Input.SetMousePosition (new Vector3 (900f, 500f));
		s.swipeCollider.SimulateDown ();
		Input.SetMousePosition (new Vector3 (1100f, 500f));
		frames ();
		s.swipeCollider.SimulateUp ();
		runUntil (() => x () == -5.6f);
		Assert.Equal ("tochka_on", dot (1).GetComponent<tk2dSprite> ().CurrentSprite.name);

		// Closing fires "hide", hands the menu its animator back and dresses the menu's Bob. The
		// cells are cleared once the shop has hidden.
		s.closeButton.SimulateClick ();
		Assert.Equal ("hide", s.GetComponent<Animator> ().lastTrigger);
		Assert.True (menu.anim.enabled);
		Assert.Equal (EASY, head (menu.bob));
		runUntil (() => cells ().Length == 0);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void roomsMenuShopOpensOverAnOverlayClosingDressesTheRoomsBobAndItIsReused () {
		// From the rooms menu the shop sits in an "overlay" object, 70 units in front of the
		// camera's z.
		var rooms = MenuScene.load<UI_ChooseRooms> ("choose_rooms");
		rooms.toShopButton.SimulateClick ();
		frames ();
		var s = shop ();
		Assert.NotNull (GameObject.Find ("overlay"));
		Assert.Equal (new Vector3 (0f, 0f, tk2dCamera.Instance.transform.position.z + 70f), s.transform.parent.position);
		click ("easy");
		s.closeButton.SimulateClick ();
		Assert.Equal (EASY, head (rooms.bob));
		// After closing, the overlay is gone and the cells are empty. Reopening reuses the same
		// shop instance and rebuilds its six cells.
		runUntil (() => GameObject.Find ("overlay") == null && cells ().Length == 0);
		rooms.toShopButton.SimulateClick ();
		Assert.Same (s, shop ());
		Assert.Equal (6, cells ().Length);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void pauseMenuShopIsItsOwnSceneAndClosingRestartsTheLevel () {
		// From the pause menu the shop is loaded as its own "Shop" scene without a "show" trigger.
		// Closing loads the level back, and it does not count as a reload.
		LevelScene.load (1, 3);
		var level = Application.loadedLevelName;
		LevelScene.click (LevelScene.pauseButton);
		frames ();
		LevelScene.pause.shopButton.SimulateClick ();
		runUntil (() => Application.loadedLevelName == "Shop");
		frames (2);
		var s = shop ();
		Assert.True (s.gameObject.activeInHierarchy);
		Assert.Null (s.GetComponent<Animator> ().lastTrigger);
		Assert.Equal (6, cells ().Length);
		s.closeButton.SimulateClick ();
		runUntil (() => Application.loadedLevelName == level);
		Assert.False (GlobalScenesManager.instance.isReloaded);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void tutorialShopShowsOnePageLocksAllButTwoAndClosesWhenEasyIsChosen () {
		unlock ("knight");
		var completed = LevelScene.listen ("level_completed");
		// Level 0-2 gets its door kept shut and a LevelTutorialTwo trigger at x 4.5. Moving Bob
		// there overlaps his sensor with it and opens the shop in tutorial mode at (4.8, 3.2).
		LevelScene.load (0, 2, c => {
			LevelScene.template.GetComponent<LevelParams> ().toOpenDoor = false;
			var trigger = Scenes.add<LevelTutorialTwo> ("shop_trigger", c, typeof(BoxCollider2D), typeof(ColliderExtension));
			trigger.GetComponent<BoxCollider2D> ().isTrigger = true;
			trigger.transform.position = new Vector3 (4.5f, 0f, 0f);
		});
		Engine.Run (0.6f);
		LevelScene.moveBob (4.5f);
		frames ();
		var s = shop ();
		Assert.True (s.isTutorialMode);
		Assert.Equal (new Vector3 (4.8f, 3.2f, tk2dCamera.Instance.transform.position.z + 70f), s.transform.parent.position);
		runUntil (() => GameObject.Find ("Shop Tutorial") != null);
		var hint = s.transform.Find ("Shop Tutorial/hint_select_skin");
		Assert.True (hint.Find ("arrow").gameObject.activeSelf);
		Assert.Equal (new[] { "default", "easy", "knight", "bomg", "pirate", "hero" }, cells ());
		Assert.True (cell ("knight").isLocked);
		// Tutorial mode shows one page, so the right button and dot 0 have no colliders.
		Assert.False (s.rightBtn.GetComponent<BoxCollider> ().enabled);
		Assert.False (dot (0).GetComponent<BoxCollider> ().enabled);
		// Neither the close button nor choosing default closes the tutorial shop; the trigger
		// stays "show".
		s.closeButton.SimulateClick ();
		click ("default");
		Assert.Equal ("show", s.GetComponent<Animator> ().lastTrigger);

		click ("easy");
		// Choosing easy destroys the hint, which Unity's == compares equal to null. Then the shop
		// hides and the level completes once.
		runUntil (() => hint == null);
		runUntil (() => s.GetComponent<Animator> ().lastTrigger == "hide", 1.5f);
		runUntil (() => completed.Count == 1, 1.5f);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void completedLevelUnlocksEarnedSkinsThePanelShowsTheNewOneAndItsShopDressesThePanelBob () {
		// Earlier chapter-1 results plus level 10 completed with three stars posted. The test
		// expects bomg and hero to become available while pirate stays locked.
		for (var n = 1; n <= 9; n++) {
			SavesManager.getI.saveLevelResults (1, n, 3, false);
		}
		LevelScene.load (1, 10);
		LevelScene.panel.shopBubble._animationName = "appearance";
		for (var i = 0; i < 3; i++) {
			NotificationCenter.getI.postNotification ("star_collected", null);
		}
		NotificationCenter.getI.postNotification ("level_completed", null);
		var panel = LevelScene.panel;
		// The panel first shows the newly earned skin (hero) with its appearance animation and
		// sound, then settles into "doll_for_PLC".
		runUntil (() => panel.skin.gameObject.activeSelf, 3f);
		Assert.Equal ("parts/bob/skin/head/head_hero", head (panel.skin));
		Assert.Equal ("doll_for_PLC_appearance", panel.skin.AnimationName);
		Assert.Contains ("win_screen_costume", sounds ());
		foreach (var (name, open) in new[] { ("bomg", "true"), ("hero", "true"), ("pirate", "false") }) {
			Assert.Equal (open, saved (dataPath, "//skin[@name='" + name + "']/@is_available"));
		}
		runUntil (() => panel.skin.AnimationName == "doll_for_PLC");
		Assert.Equal ("bob_enjoys_receiving_gifts", panel.bob.AnimationName);
		Assert.True (panel.shopBubble.gameObject.activeSelf);

		runUntil (() => panel.shopButton.gameObject.activeSelf);
		panel.shopButton.SimulateClick ();
		frames ();
		// Opened from the panel, the shop's parent sits inside the panel's "shop_container".
		// Earned skins now follow easy in the list.
		Assert.Same (panel.transform.Find ("shop_container"), shop ().transform.parent.parent);
		Assert.Equal (new[] { "default", "easy", "bomg", "hero" }, cells ().Take (4));
		click ("hero");
		shop ().closeButton.SimulateClick ();
		Assert.Equal ("parts/bob/skin/head/head_hero", head (panel.bob));
		Assert.Empty (Engine.Exceptions);
	}
}
