using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// Tests share the game's static singletons and the engine, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh persistent data folder, a reset engine and new game singletons.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string dataPath;

	protected GameTest () {
		dataPath = Path.Combine (Path.GetTempPath (), "game-tests", Guid.NewGuid ().ToString ("N"));
		Environment.SetEnvironmentVariable ("UNITY_PERSISTENT_DATA_PATH", dataPath);
		Engine.Reset ();
		// Steam is signed out unless a test's own call says otherwise.
		Steamworks.SteamAPI.initSucceeds = false;
		Steamworks.SteamUserStats.achievements.Clear ();
		// The bus first: GlobalScenesManager registers its callbacks on it when made. Static setup runs
		// before, so its first instance does not register on the new bus too.
		var types = new[] { typeof(NotificationCenter), typeof(SavesManager), typeof(Game), typeof(AchievementsManager),
			typeof(LevelsConfigManager), typeof(SettingsManager), typeof(SkinsManager), typeof(GlobalScenesManager) };
		foreach (var type in types) {
			RuntimeHelpers.RunClassConstructor (type.TypeHandle);
		}
		foreach (var type in types) {
			renew (type);
		}
		Scenes.registerAll ();
	}

	// Replaces the class's static instance, as a new run of the game would have it.
	static void renew (Type type_in) {
		foreach (var field in type_in.GetFields (BindingFlags.Static | BindingFlags.NonPublic)) {
			if (field.FieldType == type_in) {
				field.SetValue (null, Activator.CreateInstance (type_in));
			}
		}
	}

	public virtual void Dispose () {
		Engine.Reset ();
		try {
			Directory.Delete (dataPath, true);
		} catch (IOException) {
		}
	}

	protected static void frames (int count = 1) {
		for (var i = 0; i < count; i++) {
			Engine.Frame ();
		}
	}

	// Runs frames until the condition holds; fails the test after maxSeconds of game time.
	protected static void runUntil (Func<bool> condition_in, float maxSeconds_in = 10f) {
		Assert.True (Engine.RunUntil (condition_in, maxSeconds_in), "condition not met in " + maxSeconds_in + " s");
	}

	protected string file (string name_in) {
		return Path.Combine (dataPath, name_in);
	}
}
