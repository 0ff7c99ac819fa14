/*
 * Registers builders for the rooms, levels, credits and comics scenes with the engine, so loading
 * one of those names builds that object tree. It also gives tests helpers around them: building
 * the progress panel that no scene holds, loading a scene and returning its component after one
 * frame, editing saves, and reading prefs.xml and saves.xml back from disk. registerAll has to
 * run, as the test constructors do, before any of these scenes is loaded.
 */
using System;
using System.Xml;
using UnityEngine;
using static Scenes;

// The menu scenes past the main menu (choose_rooms, choose_levels, Credits, Comics), built as their scene files hold them.
public static class MenuScene
{
	/// <summary>
	/// Each builder is handed to the engine as a delegate rather than built here.
	/// </summary>
	public static void registerAll () {
		Engine.RegisterScene ("choose_rooms", buildRooms);
		Engine.RegisterScene ("choose_levels", buildLevels);
		Engine.RegisterScene ("Credits", buildCredits);
		Engine.RegisterScene ("Comics", () => add<ComicsMusicController> ("comics"));
	}

	/// <summary>
	/// Five rooms are built. The first is named "room_0_learning" and only the last (index 4) is
	/// flagged ComingSoon. Each unlock animation is queued as "unlock" but starts hidden.
	/// </summary>
	static void buildRooms () {
		var rooms = add<UI_ChooseRooms> ("choose_rooms");
		var t = rooms.transform;
		rooms.roomsContainer = add ("rooms", t).transform;
		rooms.totalStarsTxt = add<tk2dTextMesh> ("total_txt", t);
		rooms.starIconForToatal = add ("star_icon", t).transform;
		rooms.toMainMenuButton = add<tk2dUIItem> ("main_menu_btn", t);
		rooms.toShopButton = add<tk2dUIItem> ("shop_btn", t);
		rooms.bob = add<SkeletonAnimation> ("bob", t);
		rooms.rooms = new Transform[5];
		for (var i = 0; i < 5; i++) {
			var room = add<UI_ChooseRooms_Room> (i == 0 ? "room_0_learning" : "room_" + i, rooms.roomsContainer, typeof(tk2dUIItem));
			foreach (var text in new[] { "name_txt", "stars_txt", "puzzles_txt", "stars_locked" }) {
				add<tk2dTextMesh> (text, room.transform);
			}
			add<tk2dSprite> ("back", room.transform);
			room.unlockAnim = add<SkeletonAnimation> ("unlock_anim", room.transform);
			room.unlockAnim._animationName = "unlock";
			room.unlockAnim.gameObject.SetActive (false);
			room.ComingSoon = i == 4;
			rooms.rooms [i] = room.transform;
		}
	}

	/// <summary>
	/// Thirty level items are built. Indices 0–24 fill Levels and 25–29 fill bonusLevels; for
	/// example, i = 27 is named "level_28" and lands in bonusLevels[2].
	/// </summary>
	static void buildLevels () {
		var menu = add<UI_ChooseLevels> ("choose_levels");
		var t = menu.transform;
		menu.roomDecor = add ("room_decor", t);
		for (var i = 1; i <= 4; i++) {
			add ("room_decor_" + i, menu.roomDecor.transform);
		}
		menu.lockedLevels = add ("locked_levels", t);
		menu.lockLayer = add ("lock_layer", t);
		menu.unlockLevelsButton = add<tk2dUIItem> ("unlock_btn", t);
		menu.totalStarsText = add<tk2dTextMesh> ("stars_txt", t);
		menu.totalPuzzlesText = add<tk2dTextMesh> ("puzzles_txt", t);
		menu.toRoomsMenuButton = add<tk2dUIItem> ("rooms_btn", t);
		menu.Levels = new UI_ChooseLevelsItem[25];
		menu.bonusLevels = new UI_ChooseLevelsItem[5];
		for (var i = 0; i < 30; i++) {
			var item = add<UI_ChooseLevelsItem> ("level_" + (i + 1), t, typeof(tk2dSprite), typeof(tk2dUIItem), typeof(BoxCollider));
			item.levelNumTxt = add<tk2dTextMesh> ("num_txt", item.transform);
			item.stars = add<tk2dSprite> ("stars", item.transform);
			item.puzzle = add<tk2dSprite> ("puzzle", item.transform);
			if (i < 25) {
				menu.Levels [i] = item;
			} else {
				menu.bonusLevels [i - 25] = item;
			}
		}
	}

	/// <summary>
	/// The testers and localizators panels each get a close button and start inactive.
	/// </summary>
	static void buildCredits () {
		var credits = add<UI_Credits> ("credits");
		var t = credits.transform;
		credits.backButton = add<tk2dUIItem> ("back_btn", t);
		credits.testersBtn = add<tk2dUIItem> ("testers_btn", t);
		credits.localizatorsBtn = add<tk2dUIItem> ("localizators_btn", t);
		credits.testers = add<UI_Testers> ("testers", t, typeof(Animator));
		credits.testers.closeButton = add<tk2dUIItem> ("close_btn", credits.testers.transform);
		credits.testers.gameObject.SetActive (false);
		credits.localizators = add<UI_Localizators> ("localizators", t, typeof(Animator));
		credits.localizators.closeButton = add<tk2dUIItem> ("close_btn", credits.localizators.transform);
		credits.localizators.gameObject.SetActive (false);
	}

	// The reset-progress panel no scene holds: back, reset with its yes/no confirmation, and the cloud toggle.
	public static UI_GameProgressMenu buildProgressMenu () {
		// The menu is assigned inside the Build callback and returned once Build has returned.
		UI_GameProgressMenu menu = null;
		Engine.Build (() => {
			menu = add<UI_GameProgressMenu> ("game_progress");
			var t = menu.transform;
			menu.backBtn = add<tk2dUIItem> ("back_btn", t);
			menu.resetBtn = add<tk2dUIItem> ("reset_btn", t);
			menu.cloudBtn = add<tk2dUIItem> ("cloud_btn", t);
			add<tk2dTextMesh> ("TextMesh", menu.cloudBtn.transform);
			menu.sureMenu = add ("sure_menu", t);
			menu.yes_btn = add<tk2dUIItem> ("yes_btn", menu.sureMenu.transform);
			menu.no_btn = add<tk2dUIItem> ("no_btn", menu.sureMenu.transform);
			menu.sureMenu.SetActive (false);
		});
		return menu;
	}

	// Loads a scene the way the engine does and runs one frame, so every Start has run.
	public static T load<T> (string scene_in) where T : Component {
		// After one frame every Start has run. FindObjectOfType returns null if no such component
		// was built.
		Engine.LoadScene (scene_in);
		Engine.Frame ();
		return UnityEngine.Object.FindObjectOfType<T> ();
	}

	// Sets attributes of a room (level 0) or of one of its levels in the saves and writes them.
	public static void setSave (int chapter_in, int level_in, params string[] attributes_in) {
		// Level 0 selects the room's node rather than a level's. The attributes come as name/value
		// pairs, so ("a", "1", "b", "2") sets a=1 and b=2. Each named attribute must already
		// exist, since the collection's indexer returns null for an unknown name.
		var node = level_in == 0 ? SavesManager.getI.getRoomSaves (chapter_in) : SavesManager.getI.getLevelSaves (chapter_in, level_in);
		for (var i = 0; i < attributes_in.Length; i += 2) {
			node.Attributes [attributes_in [i]].Value = attributes_in [i + 1];
		}
		// Writes the saves so that saved() can read the change from disk.
		SavesManager.getI.save ();
	}

	public static string pref (string dataPath_in, string name_in) {
		// The file is read fresh on each call, so it shows only what has been written, not
		// in-memory changes.
		var doc = new XmlDocument ();
		doc.Load (System.IO.Path.Combine (dataPath_in, "prefs.xml"));
		return doc.SelectSingleNode ("//prefs/" + name_in).InnerText;
	}

	public static XmlNode saved (string dataPath_in, string xpath_in) {
		// Loads saves.xml anew on each call and returns the first node matching the XPath, or null
		// when none matches.
		var doc = new XmlDocument ();
		doc.Load (System.IO.Path.Combine (dataPath_in, "saves.xml"));
		return doc.SelectSingleNode (xpath_in);
	}
}
