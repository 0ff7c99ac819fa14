// Stand-in for UnityEngine (not served by any registry): components, behaviours and scripts with their lifecycle.
using System.Collections;

namespace UnityEngine
{
	public partial class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public MeshRenderer renderer => go.GetComponent<MeshRenderer>();
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;
		public bool enabled
		{
			get => m_enabled;
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				(this as MonoBehaviour)?.SyncState();
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, on, started;

		// Calls Awake once the object is first active, then OnEnable/OnDisable as enabled-and-active changes.
		internal void SyncState()
		{
			if (Engine.building > 0 || go == null || go.isAsset || destroyed) return;
			if (!awoken && go.activeInHierarchy)
			{
				awoken = true;
				Engine.Call(this, "Awake");
			}
			bool want = awoken && enabled && go.activeInHierarchy && !destroyed && !dying;
			if (want == on) return;
			on = want;
			Engine.Call(this, want ? "OnEnable" : "OnDisable");
		}

		public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
		public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => ReferenceEquals(i.target, this) && i.method == methodName);

		public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
		public void StartCoroutine(string methodName) => Engine.StartCoroutine(this, methodName, false, null);
		public void StartCoroutine(string methodName, object value) => Engine.StartCoroutine(this, methodName, true, value);
		public void StopCoroutine(string methodName) => Engine.StopCoroutines(c => ReferenceEquals(c.owner, this) && c.name == methodName);
		public void StopAllCoroutines() => Engine.StopCoroutines(c => ReferenceEquals(c.owner, this));
	}

	public class MeshRenderer : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class Animator : Behaviour
	{
		public string lastTrigger, lastState;
		/// <summary>
		/// Only the last trigger and state names are kept; no state machine runs, unlike Unity's
		/// Animator.
		/// </summary>
		public void SetTrigger(string name) { lastTrigger = name; }
		public void Play(string stateName) { lastState = stateName; }
	}

	// Nothing reads the particle settings back.
	public class ParticleSystem : Component
	{
		public bool loop;
		public float emissionRate;
		/// <summary>
		/// Empty here, whereas Unity stops the system emitting.
		/// </summary>
		public void Stop() { }
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	internal sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal string name;
		internal IEnumerator routine;
		internal double resumeAt;
		internal int lastFrame = -1;
		internal bool done;
	}
}
