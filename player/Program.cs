using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: does Unity's part for the game's scripts. It points persistent data at a folder, registers
/// the scenes it passes through, loads the first one and runs frames until the main menu is up.
/// </summary>
public static class Program
{
	public static int Main (string[] args) {
		var dataPath = args.Length > 0 ? args [0] : Path.Combine (Directory.GetCurrentDirectory (), "persistent");
		Environment.SetEnvironmentVariable ("UNITY_PERSISTENT_DATA_PATH", Path.GetFullPath (dataPath));
		Console.WriteLine ("persistent data: " + Application.persistentDataPath);

		return run () ? 0 : 1;
	}

	// Loads the first scene and runs frames until main_menu has run its Start; prints each scene loaded.
	public static bool run (float maxSeconds = 30f) {
		Scenes.registerAll ();
		var lastScene = "";
		Engine.LoadScene (Scenes.INTRO);
		var reached = Engine.RunUntil (() => {
			if (Application.loadedLevelName != lastScene) {
				lastScene = Application.loadedLevelName;
				Console.WriteLine ("scene: " + lastScene);
			}
			return lastScene == "main_menu" && Time.frameCount > 0 && UnityEngine.Object.FindObjectOfType<UI_MainMenu> () != null && menuStarted ();
		}, maxSeconds);
		Console.WriteLine (reached ? "main menu is up" : "main menu not reached");
		return reached;
	}

	static bool menuStarted () {
		return UnityEngine.Object.FindObjectOfType<UI_MainMenu> ().anim.AnimationName == "animation";
	}
}
