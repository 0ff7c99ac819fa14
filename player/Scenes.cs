/*
 * Builds the objects of the three startup scenes in code and registers one builder per scene name
 * through Engine.RegisterScene. The two add overloads make a named GameObject, optionally parent
 * it and attach components. The generic overload attaches T last and returns it, so buildMainMenu
 * can create a child and store it in a menu field in one line. buildMainMenu wires UI_MainMenu,
 * UI_NewSettings, UI_Settings and UI_NewGame to the children it creates.
 */
using System;
using UnityEngine;

/// <summary>
/// The few objects of each scene the start passes through, built as the scene files would hold them.
/// Registered with the engine stand-in, which builds them when the scene loads.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Program.run loads this scene first and then waits for the literal "main_menu", which
	/// registerAll also writes as a literal. Renaming a scene means changing each place its name is
	/// written.
	/// </summary>
	public const string INTRO = "intro";

	public static void registerAll () {
		Engine.RegisterScene (INTRO, buildIntro);
		Engine.RegisterScene ("preload_scene", buildPreload);
		Engine.RegisterScene ("main_menu", buildMainMenu);
	}

	/// <summary>
	/// The parent is set before any component is attached. An empty components_in leaves only the
	/// Transform, and a null parent_in leaves the object at the scene root.
	/// </summary>
	public static GameObject add (string name_in, Transform parent_in = null, params Type[] components_in) {
		var go = new GameObject (name_in);
		if (parent_in != null) {
			go.transform.parent = parent_in;
		}
		foreach (var type in components_in) {
			go.AddComponent (type);
		}
		return go;
	}

	/// <summary>
	/// T is attached after every type in components_in, so those components already exist on the
	/// object when T is added. The result is the T, not the GameObject.
	/// </summary>
	public static T add<T> (string name_in, Transform parent_in = null, params Type[] components_in) where T : Component {
		return add (name_in, parent_in, components_in).AddComponent<T> ();
	}

	public static void buildIntro () {
		add<UI_Intro> ("intro", null, typeof(SkeletonAnimation)).GetComponent<SkeletonAnimation> ().AnimationName = "animation";
	}

	public static void buildPreload () {
		add ("reload_layer");
		add<GamePreloader> ("preloader");
	}

	public static void buildMainMenu () {
		var menu = add<UI_MainMenu> ("main_menu");
		var t = menu.transform;
		// Program.menuStarted waits for this field's AnimationName to read "animation". This
		// builder never sets it, so reaching the menu rests on UI_MainMenu's own code starting
		// that animation.
		menu.anim = add<SkeletonAnimation> ("anim", t);
		var menuBob = add ("menu_bob", t, typeof(tk2dUIItem), typeof(LevelBobInMenu));
		// The bob animation hangs under menu_bob, which carries the tk2dUIItem and LevelBobInMenu,
		// rather than directly under the menu.
		menu.bob = add<SkeletonAnimation> ("bob", menuBob.transform);
		menu.continueBtn = add<tk2dUIItem> ("continue_btn", t);
		menu.playBtn = add<tk2dUIItem> ("play_btn", t);
		menu.settingsBtn = add<tk2dUIItem> ("settings_btn", t);
		menu.creditsBtn = add<tk2dUIItem> ("credits_btn", t);
		menu.ExitBtn = add<tk2dUIItem> ("exit_btn", t);
		menu.leadersBtn = add<tk2dUIItem> ("leaders_btn", t);
		menu.warbdobeBtn = add<tk2dUIItem> ("wardrobe_btn", t);
		menu.twitterButton = add<tk2dUIItem> ("twitter_btn", t);
		menu.facebookButton = add<tk2dUIItem> ("facebook_btn", t);
		menu.vkontakteButton = add<tk2dUIItem> ("vkontakte_btn", t);
		menu.overlay = add<tk2dSprite> ("overlay_sprite", t);

		menu.vkontakteButton.gameObject.AddComponent<VKButton> ();
		add<CustomURLButton> ("site_btn", t, typeof(tk2dUIItem)).customUrl = "http://www.game-publisher.example/";
		var news = add<UI_NewSettings> ("new_settings", t);
		news.back_one = add<tk2dSprite> ("back_one", t);
		news.back_two = add<tk2dSprite> ("back_two", t);
		news.continueBtn = menu.continueBtn;
		// The menu music's playlist, kept across scenes as Master Audio keeps it.
		if (GameObject.Find ("PlaylistController") == null) {
			UnityEngine.Object.DontDestroyOnLoad (GameMusicController_new.GetI ());
		}

		var settings = add<UI_Settings> ("settings", t, typeof(Animator));
		var st = settings.transform;
		settings.closeButton = add<tk2dUIItem> ("close_btn", st);
		settings.langButton = add<tk2dUIItem> ("lang_btn", st);
		add<tk2dSprite> ("lang_img", settings.langButton.transform);
		settings.resolutionButton = add<tk2dUIItem> ("resolution_btn", st);
		settings.musicButton = toggle ("music_btn", st, "MUSIC");
		settings.soundsButton = toggle ("sounds_btn", st, "SOUND");
		settings.langMenu = add<UI_LangMenu> ("lang_menu", st);
		settings.langMenu.backBtn = add<tk2dUIItem> ("back_btn", settings.langMenu.transform);
		settings.langMenu.langs = add ("langs", settings.langMenu.transform).transform;
		// Splitting on single spaces gives 22 codes. Each becomes a child of langs named by its
		// code, with a tk2dUIItem, a BoxCollider and an empty child named "selected".
		foreach (var code in "ar cs de en es fr he hr it ja ko-KR lt nl pl pt-BR ru sk sl sv tr uk zh-CHS".Split (' ')) {
			add ("selected", add (code, settings.langMenu.langs, typeof(tk2dUIItem), typeof(BoxCollider)).transform);
		}
		// lang_menu, then resolution_menu, then settings are switched off only after all their
		// children are attached.
		settings.langMenu.gameObject.SetActive (false);
		var screen = settings.resolutionMenu = add<UI_ScreenMenu> ("resolution_menu", st);
		screen.resolutionText = add<tk2dTextMesh> ("resolution_txt", screen.transform);
		screen.resolutionLeftButton = add<tk2dUIItem> ("left_btn", screen.transform);
		screen.resolutionRightButton = add<tk2dUIItem> ("right_btn", screen.transform);
		screen.windowedBtn = add<tk2dUIItem> ("windowed_btn", screen.transform, typeof(MeshRenderer));
		screen.saveBtn = add<tk2dUIItem> ("save_btn", screen.transform);
		screen.closeBtn = add<tk2dUIItem> ("close_btn", screen.transform);
		screen.gameObject.SetActive (false);
		settings.gameObject.SetActive (false);
		menu.settings = settings;

		var newGame = add<UI_NewGame> ("new_game", t, typeof(Animator));
		newGame.yesButton = add<tk2dUIItem> ("yes_btn", newGame.transform);
		newGame.noButton = add<tk2dUIItem> ("no_btn", newGame.transform);
		newGame.gameObject.SetActive (false);
		menu.uinewgame = newGame;
	}

	// A settings toggle: its label "txt" reads key_in plus ON/OFF, its icon is "img".
	static tk2dUIItem toggle (string name_in, Transform parent_in, string key_in) {
		var button = add<tk2dUIItem> (name_in, parent_in);
		// Localiz_2field is attached after the tk2dTextMesh on "txt", so the text mesh already
		// exists when Key is assigned.
		add<Localiz_2field> ("txt", button.transform, typeof(tk2dTextMesh)).Key = key_in;
		add<tk2dSprite> ("img", button.transform);
		return button;
	}
}
