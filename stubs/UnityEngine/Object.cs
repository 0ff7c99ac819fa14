// Stand-in for UnityEngine (not served by any registry): Object with Unity's "fake null", GameObject, assets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string m_name = "";
		internal bool destroyed, dying;

		public virtual string name { get => m_name; set => m_name = value; }
		/// <summary>
		/// Gives "Box (GameObject)" where Unity gives "Box (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() => name + " (" + GetType().Name + ")";
		/// <summary>
		/// Reference equality: a destroyed object does not equal null here, as it does in Unity.
		/// </summary>
		public override bool Equals(object o) => base.Equals(o);
		public override int GetHashCode() => base.GetHashCode();

		static bool Dead(Object o) => (object)o == null || o.destroyed;
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || Dead(a) && Dead(b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);

		public static void Destroy(Object obj) => Engine.Destroy(obj);
		public static void DestroyObject(Object obj) => Engine.Destroy(obj);
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			// Marks the root even for a child object, where Unity only warns and keeps nothing.
			if (g != null) g.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original) => Engine.Clone(original, false, default, default);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, true, position, rotation);

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (T t in FindAll<T>()) return t;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object => new List<T>(FindAll<T>()).ToArray();
		static IEnumerable<T> FindAll<T>() where T : Object
		{
			if (typeof(T) == typeof(GameObject))
			{
				foreach (GameObject g in Engine.objects.ToArray()) if (g.activeInHierarchy) yield return g as T;
			}
			else foreach (T t in Engine.LiveComponents<T>()) yield return t;
		}

		internal Object ShallowCopy() => (Object)MemberwiseClone();
	}

	public class TextAsset : Object
	{
		public string text { get; }
		internal TextAsset(string text) { this.text = text; }
	}

	public partial class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true, isAsset, keepOnLoad;
		public Transform transform { get; }
		public GameObject gameObject => this;

		public GameObject(string name)
		{
			this.name = name;
			isAsset = Engine.assetDepth > 0;
			transform = new Transform();
			Attach(transform);
			if (!isAsset) Engine.objects.Add(this);
		}

		public bool activeSelf => activeFlag;
		public bool activeInHierarchy => activeFlag && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (activeFlag == value) return;
			activeFlag = value;
			Engine.Sync(this, true);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb && !isAsset) Engine.behaviours.Add(mb);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null) AddComponent(r.type);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour mb) mb.SyncState();
			return c;
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t) return t;
			return default;
		}
		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default;
			T found = GetComponent<T>();
			if (found != null) return found;
			foreach (Transform child in transform.children)
			{
				found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return default;
		}

		public static GameObject Find(string name)
		{
			// Compares whole names, so a path such as "A/B" is not walked as it is in Unity.
			foreach (GameObject g in Engine.objects) if (g.name == name && g.activeInHierarchy) return g;
			return null;
		}
		// No object is tagged here.
		public static GameObject[] FindGameObjectsWithTag(string tag) => new GameObject[0];
	}
}
