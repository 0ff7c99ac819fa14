using System;
using System.Collections.Generic;
using UnityEngine;
using static Scenes;

// The smallest level scene (issue 10), as the level scenes hold it: the tk2dCamera with the HUD anchors, and
// level_template (Level, LevelParams, LevelEventsManager) holding UI (HUD, pause panel, complete panel) and
// level_container (Bob, the "enter" and "exit" doors). Registered under the level's path in levels_config.
public static class LevelScene
{
	// Names the scene data sets: Bob's own/send events, the HUD buttons' sends and UI_Button.eventWillSend.
	public const string REVERSE = "bob_to_reverse", FAST = "bob_to_fast", FALL = "bob_to_fall";
	public const string STOPPED = "bob_is_stopped", UNSTOPPED = "bob_is_unstopped";
	public const string STAR_TO_UI = "star_comes_to_ui", ALL_STARS = "all_stars_collected";

	// The objects of the last build (a reload builds new ones).
	public static GameObject template, ui;
	public static Transform container;
	public static BobController bob;
	public static LevelEnterExit enter, exit;
	public static UI_Button pauseButton, restartButton;
	public static BaseUIItem reverseButton, fastButton;
	public static UI_Pause pause;
	public static UI_LevelCompletePanel panel;

	public static string path (int chapter_in, int level_in) {
		return LevelsConfigManager.getI.getLevelConfig (chapter_in, level_in).Attributes["path"].Value;
	}

	// Registers the level under its path; extra_in adds the level's own objects to level_container on each load.
	public static string register (int chapter_in, int level_in, Action<Transform> extra_in = null) {
		var scene = path (chapter_in, level_in);
		Engine.RegisterScene (scene, () => build (extra_in));
		return scene;
	}

	// Enters the level as the levels menu does (chapter and level set, loadLevel through preload_scene) and runs
	// until its objects have started.
	public static void load (int chapter_in, int level_in, Action<Transform> extra_in = null) {
		Game.getI.currentChapter = chapter_in;
		Game.getI.currentLevel = level_in;
		var scene = register (chapter_in, level_in, extra_in);
		template = null;
		GlobalScenesManager.instance.loadLevel ();
		started (scene);
	}

	// Loads the level and runs until Bob, out of the entrance, has left its trigger and is free to walk.
	public static void play (int chapter_in, int level_in, Action<Transform> extra_in = null) {
		load (chapter_in, level_in, extra_in);
		Engine.RunUntil (() => bob.gameObject.activeSelf, 3f);
		Engine.Frame (0.02f);
		moveBob (-1.5f);
	}

	// Runs until the scene is built anew (a reload too) and its Start messages have run.
	public static void started (string scene_in) {
		var old = template;
		Engine.RunUntil (() => !ReferenceEquals (template, old) && Application.loadedLevelName == scene_in, 8f);
		Engine.Frame ();
	}

	public static void build (Action<Transform> extra_in = null) {
		var cam = add<tk2dCamera> ("tk2dCamera", null, typeof(Camera));
		cam.transform.position = new Vector3 (0f, 0f, -10f);
		anchor (cam.transform, "Anchor (LowerRight)", 9.6f, -6.4f);
		anchor (cam.transform, "Anchor (UpperRight)", 9.6f, 6.4f);
		anchor (cam.transform, "Anchor (UpperLeft)", -9.6f, 6.4f);
		anchor (cam.transform, "Anchor (MiddleCenter)", 0f, 0f);

		template = add ("level_template", null, typeof(Level), typeof(LevelParams), typeof(LevelEventsManager));
		ui = add ("UI", template.transform, typeof(UI_Level));
		buildHud (add ("gameplay_ui_container", ui.transform).transform);
		buildPause ();
		buildPanel ();

		// Bob comes out of "enter" facing left (isLeft) and walks left, to "exit".
		container = add ("level_container", template.transform).transform;
		enter = door ("enter", 0f, false, true);
		exit = door ("exit", -6f, true, false);
		bob = buildBob ();
		if (extra_in != null) {
			extra_in (container);
		}
	}

	static void anchor (Transform camera_in, string name_in, float x_in, float y_in) {
		add (name_in, camera_in).transform.localPosition = new Vector3 (x_in, y_in, 0f);
	}

	// A level object: its LevelItem (an events object when events are given; empty names are disabled) and the script.
	public static T item<T> (string name_in, Transform parent_in, string[] own_in = null, string[] send_in = null) where T : Component {
		var go = add (name_in, parent_in);
		var li = go.AddComponent<LevelItem> ();
		li.isEventsObject = own_in != null || send_in != null;
		li.ownEvents = pad (own_in);
		li.sendEvents = pad (send_in);
		li.ownEventsEnable = Array.ConvertAll (li.ownEvents, e => e != "");
		li.sendEventsEnable = Array.ConvertAll (li.sendEvents, e => e != "");
		return go.AddComponent<T> ();
	}

	static string[] pad (string[] events_in) {
		var all = new[] { "", "", "", "", "" };
		if (events_in != null) {
			Array.Copy (events_in, all, events_in.Length);
		}
		return all;
	}

	// A UI_Button posting eventWillSend on release.
	public static UI_Button button (string name_in, Transform parent_in, string event_in) {
		var b = add<UI_Button> (name_in, parent_in, typeof(tk2dUIItem), typeof(BoxCollider), typeof(tk2dSprite));
		b.eventWillSend = event_in;
		return b;
	}

	// The clickable collectable as a level holds it: tk2dUIItem on a BoxCollider, "graphics" and the hidden "anims"
	// (its "take" plays when shown).
	public static T collectable<T> (Transform parent_in, string name_in, float x_in, float y_in, params string[] send_in) where T : Component {
		var c = item<T> (name_in, parent_in, null, send_in);
		c.gameObject.AddComponent<BoxCollider> ();
		c.gameObject.AddComponent<tk2dUIItem> ();
		add<tk2dSprite> ("graphics", c.transform);
		var anims = add<SkeletonAnimation> ("anims", c.transform);
		anims._animationName = "take";
		anims.gameObject.SetActive (false);
		c.transform.position = new Vector3 (x_in, y_in, 0f);
		return c;
	}

	static BaseUIItem hudButton (string name_in, Transform parent_in, string send_in) {
		var b = item<BaseUIItem> (name_in, parent_in, null, new[] { send_in });
		b.gameObject.AddComponent<tk2dUIItem> ();
		b.gameObject.AddComponent<UI_TouchClickZone> ();
		b.isReturnButton = true;
		add<tk2dSprite> ("graphics", b.transform);
		return b;
	}

	static void buildHud (Transform hud_in) {
		var bottom = add ("bottom_right_buttons", hud_in).transform;
		reverseButton = hudButton ("reverse_button", bottom, REVERSE);
		fastButton = hudButton ("fast_button", bottom, FAST);
		var top = add ("top_right_buttons", hud_in).transform;
		pauseButton = button ("pause_button", top, "pause_button_pressed");
		restartButton = button ("restart_button", top, "reload_level_request");
		var stars = item<UI_LevelStars> ("level_stars", hud_in, new[] { STAR_TO_UI }, new[] { ALL_STARS });
		add<SkeletonAnimation> ("graphics", stars.transform);
		add<SkeletonAnimation> ("puzzle", stars.transform);
		add<tk2dSprite> ("back", stars.transform);
		add<UI_LevelNumAnim> ("level_num", hud_in, typeof(tk2dTextMesh));
	}

	static tk2dUIItem toggle (string name_in, Transform parent_in, string key_in) {
		var b = add<tk2dUIItem> (name_in, parent_in, typeof(BoxCollider));
		add<Localiz_2field> ("text", b.transform, typeof(tk2dTextMesh)).Key = key_in;
		add<tk2dSprite> ("ico", b.transform);
		return b;
	}

	static void buildPause () {
		var go = add ("level_pause_ui", ui.transform);
		go.SetActive (false);
		pause = go.AddComponent<UI_Pause> ();
		pause.levelNumTxt = add<tk2dTextMesh> ("level_num", go.transform);
		pause.inside = add ("inside", go.transform);
		pause.shopButton = add<tk2dUIItem> ("shop_button", pause.inside.transform, typeof(BoxCollider));
		pause.musicButton = toggle ("music_button", pause.inside.transform, "MUSIC");
		pause.soundsButton = toggle ("sounds_button", pause.inside.transform, "SOUND");
		button ("resume_button", pause.inside.transform, "to_close_pause_menu");
	}

	static void buildPanel () {
		var go = add ("level_complete_panel", ui.transform);
		go.SetActive (false);
		panel = go.AddComponent<UI_LevelCompletePanel> ();
		var t = go.transform;
		panel.backAnim = add<SkeletonAnimation> ("back", t);
		panel.bob = add<SkeletonAnimation> ("bob", t);
		panel.puzzle = add<SkeletonAnimation> ("puzzle", t);
		add ("button", panel.puzzle.transform).SetActive (false);
		panel.puzzle.gameObject.SetActive (false);
		panel.skin = add<SkeletonAnimation> ("skin", t);
		panel.skin.gameObject.SetActive (false);
		panel.shopBubble = add<SkeletonAnimation> ("shop_bubble", t);
		panel.shopBubble.gameObject.SetActive (false);
		for (var i = 1; i <= 3; i++) {
			add ("star_" + i, t, typeof(SkeletonAnimation)).SetActive (false);
		}
		panel.newMenuButtons = add ("new_menu_buttons", t);
		var buttons = add ("buttons", panel.newMenuButtons.transform).transform;
		panel.levelsMenuButton = navButton ("levels_menu_button", buttons, "to_levels_menu_request");
		panel.nextLevelButton = navButton ("next_level_button", buttons, "to_next_level_request");
		panel.replayButton = navButton ("replay_button", buttons, "reload_level_request");
		panel.newMenuButtons.SetActive (false);
		panel.shopButton = add<tk2dUIItem> ("shop_button", t, typeof(BoxCollider));
		panel.shopButton.gameObject.SetActive (false);
		panel.puzzleButton = add<tk2dUIItem> ("puzzle_button", buttons, typeof(BoxCollider));
		panel.puzzleWindow = add ("puzzle_window", t);
		panel.puzzleWindow.SetActive (false);
		panel.puzzleHideButton = add<tk2dUIItem> ("puzzle_hide_button", panel.puzzleWindow.transform, typeof(BoxCollider));
		add ("shop_container", t);
	}

	static tk2dUIItem navButton (string name_in, Transform parent_in, string event_in) {
		var b = button (name_in, parent_in, event_in);
		b.gameObject.SetActive (false);
		return b.GetComponent<tk2dUIItem> ();
	}

	// A door: "colliders" (the trigger first, the lock second), "graphics", "mask" and "plate".
	static LevelEnterExit door (string name_in, float x_in, bool isExit_in, bool isLeft_in) {
		var d = item<LevelEnterExit> (name_in, container);
		d.isExit = isExit_in;
		d.isLeft = isLeft_in;
		var colliders = add ("colliders", d.transform).transform;
		var trigger = add<BoxCollider2D> ("trigger", colliders, typeof(ColliderExtension));
		trigger.isTrigger = true;
		add ("lock", colliders).SetActive (false);
		add<SkeletonAnimation> ("graphics", d.transform);
		add ("mask", d.transform);
		add ("plate", d.transform);
		d.transform.position = new Vector3 (x_in, 0f, 0f);
		return d;
	}

	static BobController buildBob () {
		var b = item<BobController> ("bob", container, new[] { REVERSE, FAST, FALL }, new[] { STOPPED, UNSTOPPED });
		b.gameObject.AddComponent<Rigidbody2D> ();
		b.gameObject.AddComponent<CircleCollider2D> ().radius = 0.3f;
		b.gameObject.AddComponent<LevelBobFly> ();
		var t = b.transform;
		add<SkeletonAnimation> ("bob_skeleton_animation", t);
		var states = add ("physics_states", t).transform;
		foreach (var state in new[] { "main", "idle", "bubble", "fly" }) {
			add<Rigidbody2D> (state, states);
		}
		add ("touch_zone", t, typeof(tk2dUIItem), typeof(UI_TouchClickZone), typeof(BoxCollider));
		var sensor = add<BoxCollider2D> ("sensor", t, typeof(ColliderExtension));
		sensor.isTrigger = true;
		sensor.size = new Vector2 (0.8f, 0.8f);
		return b;
	}

	// Puts Bob at x (his sensor with him) and lets a fixed step report what the sensor now overlaps.
	public static void moveBob (float x_in) {
		bob.transform.position = new Vector3 (x_in, bob.transform.position.y, bob.transform.position.z);
		Engine.Frame (0.02f);
	}

	// Puts Bob's sensor into the exit's trigger; runs until he has walked in and the door has closed behind him.
	public static void walkOut () {
		moveBob (exit.transform.position.x + 0.8f);
		Engine.RunUntil (() => !bob.gameObject.activeSelf, 2f);
		Engine.Run (0.5f);
	}

	// Runs until the panel's button is shown and has started, then clicks it.
	public static void clickWhenShown (tk2dUIItem button_in) {
		Engine.RunUntil (() => button_in.gameObject.activeInHierarchy, 4f);
		Engine.Frame ();
		button_in.SimulateClick ();
	}

	public static void click (Component c_in) {
		c_in.GetComponent<tk2dUIItem> ().SimulateClick ();
	}

	// Everything posted under the name from now on, in order.
	public static List<UnityEngine.Object> listen (string name_in) {
		var got = new List<UnityEngine.Object> ();
		NotificationCenter.getI.addCallback (name_in, s => got.Add (s));
		return got;
	}
}
