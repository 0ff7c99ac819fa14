// Stand-in for UnityEngine (not served by any registry): Application, Screen, Input and Resources, with host-side setters.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; } = -1;
		public static bool isEditor => false;
		public static RuntimePlatform platform { get; set; } = DefaultPlatform();
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static bool quitRequested;
		public static readonly List<string> openedURLs = new List<string>();

		static RuntimePlatform DefaultPlatform() =>
			OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				// Unlike Unity, which builds this path from the company and product names, the
				// stub reads UNITY_PERSISTENT_DATA_PATH or falls back to a fixed folder under
				// local application data, and it creates the folder on every read.
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-standin");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void LoadLevel(string name) => Engine.RequestLoad(name);
		public static void LoadLevel(int index) => Engine.RequestLoad(Engine.SceneName(index));
		public static void LoadLevelAsync(string name) => LoadLevel(name);
		/// <summary>
		/// This only records the request, whereas Unity ends the player.
		/// </summary>
		public static void Quit() { quitRequested = true; }
		/// <summary>
		/// The URL is only recorded here, whereas Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { openedURLs.Add(url); }

		internal static void Reset()
		{
			loadedLevelName = "";
			loadedLevel = -1;
			platform = DefaultPlatform();
			systemLanguage = SystemLanguage.English;
			quitRequested = false;
			openedURLs.Clear();
		}
	}

	public static class Screen
	{
		static readonly Resolution[] modes =
		{
			new Resolution { width = 800, height = 600 }, new Resolution { width = 1024, height = 768 },
			new Resolution { width = 1280, height = 720 }, new Resolution { width = 1366, height = 768 },
			new Resolution { width = 1600, height = 900 }, new Resolution { width = 1920, height = 1080 },
		};
		public static Resolution[] resolutions => (Resolution[])modes.Clone();
		/// <summary>
		/// The stub always reports the largest of its six fixed modes, 1920 by 1080, whereas Unity
		/// reads the display.
		/// </summary>
		public static Resolution currentResolution => modes[modes.Length - 1];
		public static int width { get; private set; }
		public static int height { get; private set; }
		public static bool fullScreen { get; private set; }
		public static bool showCursor { get; set; }
		static Screen() { Reset(); }

		/// <summary>
		/// The new size shows at once in width and height, whereas Unity applies a resolution
		/// change only after the current frame.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		internal static void Reset() => SetResolution(currentResolution.width, currentResolution.height, true);
	}

	// The host queues presses and releases; they take effect at the start of the next frame, and Down/Up last that frame.
	public static class Input
	{
		static readonly HashSet<int> held = new HashSet<int>(), down = new HashSet<int>(), up = new HashSet<int>();
		static readonly List<(int code, bool press)> queued = new List<(int, bool)>();
		static int Mouse(int button) => -1 - button;

		public static Vector3 mousePosition { get; private set; }
		public static bool anyKeyDown => down.Count > 0;
		public static bool GetKeyDown(KeyCode key) => down.Contains((int)key);
		public static bool GetMouseButtonDown(int button) => down.Contains(Mouse(button));
		public static bool GetMouseButtonUp(int button) => up.Contains(Mouse(button));

		public static void SetMousePosition(Vector3 position) { mousePosition = position; }
		public static void PressKey(KeyCode key) { queued.Add(((int)key, true)); }
		public static void ReleaseKey(KeyCode key) { queued.Add(((int)key, false)); }
		public static void PressMouse(int button) { queued.Add((Mouse(button), true)); }
		public static void ReleaseMouse(int button) { queued.Add((Mouse(button), false)); }

		internal static void BeginFrame()
		{
			down.Clear();
			up.Clear();
			foreach (var (code, press) in queued)
				if (press ? held.Add(code) : held.Remove(code)) (press ? down : up).Add(code);
			queued.Clear();
		}

		internal static void Reset()
		{
			held.Clear();
			queued.Clear();
			down.Clear();
			up.Clear();
			mousePosition = Vector3.zero;
		}
	}

	// Text assets come from <app>/Resources/<path>.<ext>; other assets from [ResourcePath] builder methods, built once.
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, MethodInfo> builders = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
		static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();
		static bool gameLoaded;

		public static Object Load(string path)
		{
			if (cache.TryGetValue(path, out Object found) && found != null) return found;
			found = LoadText(path) ?? Build(path);
			if (found != null) cache[path] = found;
			return found;
		}
		public static Object Load(string path, Type type)
		{
			Object o = Load(path);
			return type.IsInstanceOfType(o) ? o : null;
		}
		public static T Load<T>(string path) where T : Object => Load(path) as T;

		static TextAsset LoadText(string path)
		{
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir))
			{
				string ext = Path.GetExtension(f);
				if (ext == ".cs" || ext == ".meta" || !string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase)) continue;
				return new TextAsset(File.ReadAllText(f)) { name = Path.GetFileNameWithoutExtension(f) };
			}
			return null;
		}

		static Object Build(string path)
		{
			if (!gameLoaded)
			{
				gameLoaded = true;
				try { Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (!scanned.Add(a) || a.IsDynamic) continue;
				string n = a.GetName().Name;
				if (n.StartsWith("System") || n.StartsWith("Microsoft") || n.StartsWith("xunit") || n == "mscorlib" || n == "netstandard") continue;
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
					if (t != null)
						foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							foreach (ResourcePath r in m.GetCustomAttributes<ResourcePath>()) builders[r.path] = m;
			}
			if (!builders.TryGetValue(path, out MethodInfo builder)) return null;
			Engine.assetDepth++;
			try { return builder.Invoke(null, null) as Object; }
			catch (Exception e) { Engine.Report(e); return null; }
			finally { Engine.assetDepth--; }
		}
	}
}
