// Stand-in for UnityEngine (not served by any registry): each fixed step moves dynamic bodies by their velocity, pulls
// hinged objects to their connected bodies and sends the 2D trigger/collision messages for overlapping colliders
// (no forces, gravity or collision response).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class PhysicsWorld
	{
		sealed class PairComparer : IEqualityComparer<(Collider2D a, Collider2D b)>
		{
			public bool Equals((Collider2D a, Collider2D b) x, (Collider2D a, Collider2D b) y) =>
				ReferenceEquals(x.a, y.a) && ReferenceEquals(x.b, y.b) || ReferenceEquals(x.a, y.b) && ReferenceEquals(x.b, y.a);
			public int GetHashCode((Collider2D a, Collider2D b) p) => RuntimeHelpers.GetHashCode(p.a) ^ RuntimeHelpers.GetHashCode(p.b);
		}

		// Overlapping pairs of the last step, with the objects they belonged to.
		static Dictionary<(Collider2D a, Collider2D b), (GameObject ga, GameObject gb)> contacts = new(new PairComparer());

		internal static void Reset() => contacts.Clear();

		internal static List<Collider2D> Colliders2D() => Engine.LiveComponents<Collider2D>().Where(c => c.enabled).ToList();

		// FixedStep(0) only re-checks overlaps. A pair with a trigger gets OnTriggerEnter2D / Stay2D / Exit2D (also when a
		// collider goes away), otherwise OnCollisionEnter2D; both objects get the message with the other collider.
		internal static void FixedStep(float dt)
		{
			foreach (Rigidbody2D rb in Engine.LiveComponents<Rigidbody2D>().ToList())
				if (dt != 0f) rb.transform.position += new Vector3(rb.velocity.x * dt, rb.velocity.y * dt, 0f);
			// A hinge (both anchors at the origins) brings its object to the connected body, which keeps its place.
			foreach (HingeJoint2D j in Engine.LiveComponents<HingeJoint2D>().ToList())
			{
				if (!j.enabled || j.connectedBody == null) continue;
				Vector3 at = j.connectedBody.transform.position;
				j.transform.position = new Vector3(at.x, at.y, j.transform.position.z);
				j.connectedBody.transform.position = at;
			}
			List<Collider2D> live = Colliders2D();
			var now = new Dictionary<(Collider2D a, Collider2D b), (GameObject ga, GameObject gb)>(new PairComparer());
			var calls = new List<(GameObject go, string msg, object arg)>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider2D a = live[i], b = live[j];
					if (a.gameObject == b.gameObject || Body(a) != null && Body(a) == Body(b) || !Overlap(a, b)) continue;
					bool trigger = a.isTrigger || b.isTrigger, had = contacts.ContainsKey((a, b));
					now[(a, b)] = (a.gameObject, b.gameObject);
					if (had && !trigger) continue;
					string msg = had ? "OnTriggerStay2D" : trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D";
					calls.Add((a.gameObject, msg, trigger ? b : new Collision2D { collider = b }));
					calls.Add((b.gameObject, msg, trigger ? a : new Collision2D { collider = a }));
				}
			foreach (var kv in contacts)
				if (!now.ContainsKey(kv.Key) && (kv.Key.a.isTrigger || kv.Key.b.isTrigger))
				{
					calls.Add((kv.Value.ga, "OnTriggerExit2D", kv.Key.b));
					calls.Add((kv.Value.gb, "OnTriggerExit2D", kv.Key.a));
				}
			contacts = now;
			foreach (var (go, msg, arg) in calls) Engine.SendMessageTo(go, msg, arg);
		}

		// The body a collider belongs to: on its object or the nearest parent; colliders of one body never pair.
		static Rigidbody2D Body(Collider2D c)
		{
			for (Transform t = c.transform; t != null; t = t.parent)
				if (t.GetComponent<Rigidbody2D>() is Rigidbody2D rb) return rb;
			return null;
		}

		static bool Overlap(Collider2D a, Collider2D b)
		{
			if (b is CircleCollider2D && !(a is CircleCollider2D)) (a, b) = (b, a);
			Vector2 ca = a.Center, cb = b.Center, ha = a.Half, hb = b.Half;
			float dx = Math.Abs(ca.x - cb.x), dy = Math.Abs(ca.y - cb.y);
			if (!(a is CircleCollider2D)) return dx <= ha.x + hb.x && dy <= ha.y + hb.y;
			if (b is CircleCollider2D) return dx * dx + dy * dy <= (ha.x + hb.x) * (ha.x + hb.x);
			dx = Math.Max(dx - hb.x, 0f);
			dy = Math.Max(dy - hb.y, 0f);
			return dx * dx + dy * dy <= ha.x * ha.x;
		}

		internal static Vector3 Scale(Transform t)
		{
			Vector3 s = new Vector3(1f, 1f, 1f);
			for (; t != null; t = t.parent)
				s = new Vector3(s.x * Math.Abs(t.localScale.x), s.y * Math.Abs(t.localScale.y), s.z * Math.Abs(t.localScale.z));
			return s;
		}

		// Slab test of a ray (unit direction) against an axis-aligned box; t = distance to the entry point (0 inside).
		internal static bool Cast(float[] o, float[] d, float[] lo, float[] hi, float max, out float t)
		{
			float t0 = 0f, t1 = max;
			for (int i = 0; i < o.Length; i++)
			{
				if (d[i] == 0f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) t1 = -1f;
					continue;
				}
				float p = (lo[i] - o[i]) / d[i], q = (hi[i] - o[i]) / d[i];
				t0 = Math.Max(t0, Math.Min(p, q));
				t1 = Math.Min(t1, Math.Max(p, q));
			}
			t = t0;
			return t0 <= t1;
		}
	}
}
