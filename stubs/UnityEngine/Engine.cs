// Stand-in for UnityEngine (not served by any registry): the host side of the engine - frames, time, scenes,
// script messages found by reflection, Invoke, coroutines, deferred Destroy and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Time
	{
		internal static double now;
		internal static float frameDelta;
		internal static bool inFixedStep;
		public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
		/// <summary>
		/// Fixed at 0.02 with no setter, whereas Unity lets the fixed step be changed; 0.02 is
		/// Unity's default.
		/// </summary>
		public static float fixedDeltaTime => 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
	}

	public static class Engine
	{
		internal sealed class Invocation { internal MonoBehaviour target; internal string method; internal double due; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> pendingDestroys = new List<Object>();
		static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static int building, assetDepth;
		static bool inFrame;
		static string pendingLoad;
		static double fixedTime;

		// Exceptions thrown by scripts during messages, Invoke and coroutines (logged and swallowed, as Unity does).
		public static readonly List<Exception> Exceptions = new List<Exception>();

		public static void RegisterScene(string name, Action build)
		{
			int i = scenes.FindIndex(s => s.name == name);
			if (i >= 0) scenes[i] = (name, build); else scenes.Add((name, build));
		}

		public static void LoadScene(string name) => RequestLoad(name);

		// Runs build with Awake/OnEnable held back, then sends them to every active object (as a scene load does).
		public static void Build(Action build)
		{
			building++;
			try { build(); }
			catch (Exception e) { Report(e); }
			finally { building--; }
			if (building > 0) return;
			foreach (GameObject g in objects.ToArray()) if ((object)g.transform.parentT == null) Sync(g, true);
			LoadPending();
		}

		public static void Frame(float dt = 1f / 60f)
		{
			inFrame = true;
			try
			{
				Input.BeginFrame();
				Time.frameCount++;
				Time.frameDelta = dt * Time.timeScale;
				Time.now += Time.frameDelta;
				MonoBehaviour[] list = behaviours.ToArray();
				foreach (MonoBehaviour b in list) if (b.on && !b.started) StartNow(b);
				while (fixedTime + Time.fixedDeltaTime <= Time.now + 1e-7)
				{
					fixedTime += Time.fixedDeltaTime;
					Time.inFixedStep = true;
					try { PhysicsWorld.FixedStep(Time.fixedDeltaTime); }
					catch (Exception e) { Report(e); }
					finally { Time.inFixedStep = false; }
				}
				// One enabled during the Update pass gets its first Update next frame, as in Unity.
				foreach (MonoBehaviour b in Array.FindAll(list, b => b.on))
				{
					if (!b.on) continue;
					if (!b.started) StartNow(b);
					if (b.on) Call(b, "Update");
				}
				RunInvokes();
				RunCoroutines();
				foreach (Object o in pendingDestroys.ToArray())
				{
					pendingDestroys.Remove(o);
					DestroyNow(o);
				}
			}
			finally { inFrame = false; }
			LoadPending();
		}

		public static void Run(float seconds)
		{
			for (double t = 0; t < seconds - 1e-6; t += 1f / 60f) Frame();
		}

		public static bool RunUntil(Func<bool> cond, float maxSeconds)
		{
			for (double t = 0; ; t += 1f / 60f)
			{
				if (cond()) return true;
				if (t >= maxSeconds - 1e-6) return false;
				Frame();
			}
		}

		// Destroys every object (calling OnDestroy) and clears scenes, timers, input and records; the Resources cache stays.
		public static void Reset()
		{
			pendingLoad = null;
			building = 0;
			inFrame = false;
			// Repeated, since an OnDestroy may make a new object (e.g. a manager reached through its Instance).
			for (int pass = 0; pass < 3; pass++)
				foreach (GameObject g in objects.ToArray()) if ((object)g.transform.parentT == null) DestroyNow(g);
			objects.Clear();
			behaviours.Clear();
			invokes.Clear();
			coroutines.Clear();
			pendingDestroys.Clear();
			scenes.Clear();
			Time.now = fixedTime = 0;
			Time.frameDelta = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			Input.Reset();
			Screen.Reset();
			Application.Reset();
			PhysicsWorld.Reset();
			Random.Reset();
			Exceptions.Clear();
		}

		internal static IEnumerable<T> LiveComponents<T>()
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.activeInHierarchy)
					foreach (Component c in g.components.ToArray())
						if (c is T t && !c.destroyed) yield return t;
		}

		internal static void SendMessageTo(GameObject go, string method, object arg)
		{
			if (go == null || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed)
				{
					MethodInfo m = FindMethod(mb.GetType(), method, 1);
					if (m != null) Invoke(mb, m, new[] { arg });
				}
		}

		internal static void Report(Exception e)
		{
			if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
			Exceptions.Add(e);
			Debug.LogError(e);
		}

		// Instance method of the runtime class or a base class, any access, with the given parameter count.
		static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			if (methods.TryGetValue((type, name, parameters), out MethodInfo found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(flags))
					if (m.Name == name && m.GetParameters().Length == parameters && !m.ContainsGenericParameters) { found = m; break; }
			return methods[(type, name, parameters)] = found;
		}

		static object Invoke(MonoBehaviour target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (Exception e) { Report(e); return null; }
		}

		internal static void Call(MonoBehaviour b, string message)
		{
			MethodInfo m = FindMethod(b.GetType(), message, 0);
			// Here any message method that returns an IEnumerator runs as a coroutine, Awake and
			// Update included, whereas Unity allows coroutines only for Start and certain event
			// messages.
			if (m != null && Invoke(b, m, null) is IEnumerator e && b.gameObject.activeInHierarchy) StartCoroutine(b, e, message);
		}

		static void StartNow(MonoBehaviour b)
		{
			b.started = true;
			Call(b, "Start");
		}

		internal static void Sync(GameObject go, bool deep)
		{
			if (go.isAsset || go.destroyed || building > 0) return;
			foreach (Component c in go.components.ToArray()) (c as MonoBehaviour)?.SyncState();
			if (!go.activeInHierarchy) StopCoroutines(c => ReferenceEquals(c.owner.go, go));
			if (deep) foreach (Transform t in go.transform.children.ToArray()) Sync(t.gameObject, true);
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float delay)
		{
			if (FindMethod(target.GetType(), method, 0) == null) Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + method + " couldn't be called.");
			else invokes.Add(new Invocation { target = target, method = method, due = Time.now + delay });
		}

		static void RunInvokes()
		{
			List<Invocation> due = invokes.FindAll(i => i.due <= Time.now + 1e-7);
			due.Sort((a, b) => a.due.CompareTo(b.due));
			foreach (Invocation i in due)
			{
				if (!invokes.Remove(i) || i.target.destroyed) continue;
				Invoke(i.target, FindMethod(i.target.GetType(), i.method, 0), null);
			}
		}

		internal static void StartCoroutine(MonoBehaviour owner, string method, bool withArg, object arg)
		{
			MethodInfo m = FindMethod(owner.GetType(), method, withArg ? 1 : 0) ?? FindMethod(owner.GetType(), method, withArg ? 0 : 1);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + method + "' couldn't be started!");
				return;
			}
			object[] args = m.GetParameters().Length == 1 ? new[] { arg } : null;
			if (!owner.gameObject.activeInHierarchy) StartCoroutine(owner, null, method);
			else if (Invoke(owner, m, args) is IEnumerator e) StartCoroutine(owner, e, method);
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return;
			}
			if (routine == null) return;
			var c = new Coroutine { owner = owner, routine = routine, name = name };
			coroutines.Add(c);
			Step(c);
		}

		static void Step(Coroutine c)
		{
			try
			{
				if (!c.routine.MoveNext()) { c.done = true; return; }
			}
			catch (Exception e) { Report(e); c.done = true; return; }
			c.lastFrame = Time.frameCount;
			// Only WaitForSeconds delays a coroutine here; any other yielded value, a nested
			// IEnumerator included, resumes it next frame, whereas Unity waits for a nested
			// routine to finish.
			c.resumeAt = c.routine.Current is WaitForSeconds w ? Time.now + w.seconds : double.NegativeInfinity;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed) { c.done = true; continue; }
				if (c.lastFrame != Time.frameCount && c.resumeAt <= Time.now + 1e-7) Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void StopCoroutines(Predicate<Coroutine> which)
		{
			foreach (Coroutine c in coroutines) if (which(c)) c.done = true;
		}

		// During a frame the object goes at the frame's end.
		internal static void Destroy(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			// Outside Frame the object goes at once, whereas Unity always defers Destroy until
			// after the current Update loop.
			if (!inFrame) DestroyNow(obj);
			else pendingDestroys.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed || obj.dying) return;
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
				return;
			}
			if (obj is Component c)
			{
				c.dying = true;
				if (c is MonoBehaviour mb) Finish(mb);
				c.go?.components.Remove(c);
				c.destroyed = true;
				return;
			}
			obj.dying = true;
			if (obj is GameObject g)
			{
				var all = new List<GameObject>();
				Collect(g, all);
				foreach (GameObject x in all)
					foreach (Component k in x.components.ToArray())
						if (k is MonoBehaviour mb && !mb.destroyed && mb.on) { mb.on = false; Call(mb, "OnDisable"); }
				foreach (GameObject x in all)
					foreach (Component k in x.components.ToArray())
						if (k is MonoBehaviour mb && !mb.destroyed) Finish(mb);
				foreach (GameObject x in all)
				{
					foreach (Component k in x.components) k.destroyed = true;
					x.destroyed = true;
					objects.Remove(x);
				}
				g.transform.parentT?.children.Remove(g.transform);
			}
			obj.destroyed = true;
		}

		static void Collect(GameObject g, List<GameObject> all)
		{
			all.Add(g);
			foreach (Transform t in g.transform.children) Collect(t.gameObject, all);
		}

		static void Finish(MonoBehaviour mb)
		{
			mb.dying = true;
			if (mb.on) { mb.on = false; Call(mb, "OnDisable"); }
			if (mb.awoken) Call(mb, "OnDestroy");
			behaviours.Remove(mb);
			invokes.RemoveAll(i => ReferenceEquals(i.target, mb));
			StopCoroutines(c => ReferenceEquals(c.owner, mb));
		}

		internal static string SceneName(int index) => index >= 0 && index < scenes.Count ? scenes[index].name : null;

		internal static void RequestLoad(string name)
		{
			if (name == null) { Debug.LogError("Scene couldn't be loaded: no such index."); return; }
			pendingLoad = name;
			if (!inFrame && building == 0) LoadPending();
		}

		static void LoadPending()
		{
			while (pendingLoad != null && !inFrame && building == 0)
			{
				string name = pendingLoad;
				pendingLoad = null;
				foreach (GameObject g in objects.ToArray())
					if ((object)g.transform.parentT == null && !g.keepOnLoad) DestroyNow(g);
				pendingDestroys.RemoveAll(o => o.destroyed);
				int index = scenes.FindIndex(s => s.name == name);
				Application.loadedLevelName = name;
				Application.loadedLevel = index;
				Build(index >= 0 ? scenes[index].build : () => { });
			}
		}

		// Instantiate: copies the hierarchy and every component field; references into the copied hierarchy point to the copies.
		internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.go;
			if ((object)src == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component, Component)>();
			GameObject root = CloneTree(src, map, pairs);
			foreach (var (from, to) in pairs) CopyFields(from, to, from.GetType(), map);
			root.name = src.name + "(Clone)";
			root.transform.localPosition = place ? position : src.transform.position;
			root.transform.localRotation = place ? rotation : src.transform.rotation;
			root.transform.localScale = src.transform.lossyScale;
			Sync(root, true);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var g = new GameObject(src.name);
			g.activeFlag = src.activeFlag;
			g.transform.CopyLocal(src.transform);
			map[src] = g;
			map[src.transform] = g.transform;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(copy);
				map[c] = copy;
				pairs.Add((c, copy));
			}
			foreach (Transform t in src.transform.children)
				if (!t.destroyed) g.transform.AddChildRaw(CloneTree(t.gameObject, map, pairs).transform);
			return g;
		}

		static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour)) continue;
				// Every instance field is copied, private ones too, unless marked [NonSerialized];
				// Unity's Instantiate copies only serialized fields, so a private field without
				// [SerializeField] would not carry over there.
				foreach (FieldInfo f in t.GetFields(flags))
					if (!f.IsDefined(typeof(NonSerializedAttribute), false) && CopyValue(f.GetValue(from), map, out object v)) f.SetValue(to, v);
			}
		}

		// Values, strings and outside Objects are kept, copied Objects re-pointed, arrays/List<T>/[Serializable] classes copied;
		// other references (delegates, dictionaries, runtime state) are left as the new component's constructor made them.
		static bool CopyValue(object v, Dictionary<object, object> map, out object result)
		{
			result = v;
			if (v == null || v is string || v.GetType().IsValueType) return true;
			if (v is Object o)
			{
				if (map.TryGetValue(o, out object m)) result = m;
				return true;
			}
			Type type = v.GetType();
			if (v is Array a && a.Rank == 1)
			{
				Array n = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) if (CopyValue(a.GetValue(i), map, out object e)) n.SetValue(e, i);
				result = n;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)v) list.Add(CopyValue(item, map, out object e) ? e : null);
				result = list;
				return true;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate) && type.Assembly != typeof(object).Assembly)
			{
				result = RuntimeHelpers.GetUninitializedObject(type);
				CopyFields(v, result, type, map);
				return true;
			}
			return false;
		}
	}
}
