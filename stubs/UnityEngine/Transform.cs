// Stand-in for UnityEngine (not served by any registry): Transform, a parent/child tree of local position, rotation, scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;
		Vector3? eulerHint;

		internal Transform() { }

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Quaternion localRotation { get => lr; set { lr = value; eulerHint = null; } }
		// Like Unity, reads back the angles last written (normalised to [0, 360)) while the rotation is unchanged.
		public Vector3 localEulerAngles
		{
			get => eulerHint ?? lr.eulerAngles;
			set
			{
				lr = Quaternion.Euler(value);
				eulerHint = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z));
			}
		}
		static float Wrap(float a) { a %= 360f; return a < 0f ? a + 360f : a; }

		public Vector3 position
		{
			get => parentT == null ? lp : parentT.TransformPoint(lp);
			set => lp = parentT == null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentT == null ? lr : parentT.rotation * lr;
			set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		public Vector3 eulerAngles => parentT == null ? localEulerAngles : rotation.eulerAngles;
		/// <summary>
		/// Multiplies scales axis by axis and ignores rotations, so under rotated, non-uniformly
		/// scaled parents it can differ from Unity's lossyScale.
		/// </summary>
		public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 w = lp + lr * Vector3.Scale(ls, p);
			return parentT == null ? w : parentT.TransformPoint(w);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentT != null) p = parentT.InverseTransformPoint(p);
			Vector3 q = Quaternion.Inverse(lr) * (p - lp);
			return new Vector3(Div(q.x, ls.x), Div(q.y, ls.y), Div(q.z, ls.z));
		}
		static float Div(float a, float b) => b == 0f ? 0f : a / b;

		public Transform root => parentT == null ? this : parentT.root;

		// Setting it keeps the world position, rotation and scale.
		public Transform parent { get => parentT; set => SetParent(value); }
		void SetParent(Transform p)
		{
			if ((object)p != null && p.destroyed) p = null;
			if (ReferenceEquals(p, parentT)) return;
			for (Transform t = p; t != null; t = t.parentT) if (ReferenceEquals(t, this)) return;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			position = wp;
			Quaternion nr = p == null ? wr : Quaternion.Inverse(p.rotation) * wr;
			if (System.Math.Abs(nr.x - lr.x) + System.Math.Abs(nr.y - lr.y) + System.Math.Abs(nr.z - lr.z) + System.Math.Abs(nr.w - lr.w) > 1e-6f) localRotation = nr;
			Vector3 ps = p == null ? Vector3.one : p.lossyScale;
			ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			Engine.Sync(gameObject, true);
		}
		internal void AddChildRaw(Transform child)
		{
			child.parentT = this;
			children.Add(child);
		}
		internal void CopyLocal(Transform t)
		{
			lp = t.lp;
			lr = t.lr;
			ls = t.ls;
			eulerHint = t.eulerHint;
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public Transform FindChild(string name) => Find(name);
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if ((object)t == null) return null;
			}
			return t;
		}
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public void Rotate(Vector3 eulerAngles) => localRotation = lr * Quaternion.Euler(eulerAngles);
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
		public void Rotate(Vector3 axis, float angle) => localRotation = lr * Quaternion.AngleAxis(angle, axis);
	}
}
