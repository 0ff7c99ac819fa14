// Stand-in for UnityEngine (not served by any registry): 2D bodies, colliders, joints and queries, without a physics engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		// Kinematic bodies still move by their velocity; becoming kinematic stops the body (the game holds objects so).
		bool kinematic;
		public bool isKinematic
		{
			get { return kinematic; }
			set { if (value && !kinematic) { velocity = Vector2.zero; angularVelocity = 0f; } kinematic = value; }
		}
		public bool fixedAngle { get; set; }
		public float mass { get; set; } = 1f;

		// A force acts for one fixed step; forces on kinematic bodies are ignored.
		public void AddForce(Vector2 force)
		{
			if (!isKinematic) velocity += force * (Time.fixedDeltaTime / mass);
		}
	}

	public class HingeJoint2D : Behaviour { public Rigidbody2D connectedBody { get; set; } }
	public class PhysicsMaterial2D : Object { }

	// World shape: centred on the transform's position, scaled by the parents' scales; rotation ignored.
	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public PhysicsMaterial2D sharedMaterial { get; set; }
		internal Vector2 Center => transform.position;
		internal virtual Vector2 Half => new Vector2(0f, 0f);
		internal virtual bool Contains(Vector2 p)
		{
			Vector2 c = Center, h = Half;
			return Math.Abs(p.x - c.x) <= h.x && Math.Abs(p.y - c.y) <= h.y;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = new Vector2(1f, 1f);
		internal override Vector2 Half
		{
			get { Vector3 s = PhysicsWorld.Scale(transform); return new Vector2(size.x * s.x / 2f, size.y * s.y / 2f); }
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		internal float R { get { Vector3 s = PhysicsWorld.Scale(transform); return radius * Math.Max(s.x, s.y); } }
		internal override Vector2 Half => new Vector2(R, R);
		internal override bool Contains(Vector2 p)
		{
			Vector2 c = Center;
			float r = R, dx = p.x - c.x, dy = p.y - c.y;
			return dx * dx + dy * dy <= r * r;
		}
	}

	public class Collision2D { public Collider2D collider { get; internal set; } }

	public struct RaycastHit2D { public Collider2D collider { get; internal set; } }

	public static class Physics2D
	{
		// Hits sorted by distance; a zero direction is a point test. Triggers are hit too; circles are cast as their boxes.
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
		{
			float len = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
			var hits = new List<(float t, Collider2D c)>();
			foreach (Collider2D c in PhysicsWorld.Colliders2D())
			{
				float t = 0f;
				if (len == 0f ? c.Contains(origin) : PhysicsWorld.Cast(new[] { origin.x, origin.y },
					new[] { direction.x / len, direction.y / len }, new[] { c.Center.x - c.Half.x, c.Center.y - c.Half.y },
					new[] { c.Center.x + c.Half.x, c.Center.y + c.Half.y }, distance, out t))
					hits.Add((t, c));
			}
			return hits.OrderBy(h => h.t).Select(h => new RaycastHit2D { collider = h.c }).ToArray();
		}
	}
}
