using System;
using UnityEngine;

/// <summary>
/// The few objects of each scene the start passes through, built as the scene files would hold them.
/// Registered with the engine stand-in, which builds them when the scene loads.
/// </summary>
public static class Scenes
{
	public const string INTRO = "intro";

	public static void registerAll () {
		Engine.RegisterScene (INTRO, buildIntro);
		Engine.RegisterScene ("preload_scene", buildPreload);
		Engine.RegisterScene ("main_menu", buildMainMenu);
	}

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
		menu.anim = add<SkeletonAnimation> ("anim", t);
		var menuBob = add ("menu_bob", t, typeof(tk2dUIItem), typeof(LevelBobInMenu));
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

		var settings = add<UI_Settings> ("settings", t, typeof(Animator));
		settings.gameObject.SetActive (false);
		menu.settings = settings;

		var newGame = add<UI_NewGame> ("new_game", t, typeof(Animator));
		newGame.yesButton = add<tk2dUIItem> ("yes_btn", newGame.transform);
		newGame.noButton = add<tk2dUIItem> ("no_btn", newGame.transform);
		newGame.gameObject.SetActive (false);
		menu.uinewgame = newGame;
	}
}
