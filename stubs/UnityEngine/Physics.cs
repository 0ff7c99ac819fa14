// Stand-in for UnityEngine (not served by any registry): 3D box colliders and ray queries against their world boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Behaviour { }

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction)
		{
			float len = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y + direction.z * direction.z);
			this.origin = origin;
			this.direction = len > 0f ? new Vector3(direction.x / len, direction.y / len, direction.z / len) : direction;
		}
	}

	public struct RaycastHit { public Collider collider { get; internal set; } }

	public static class Physics
	{
		public static RaycastHit[] RaycastAll(Ray ray) => Cast(ray, float.PositiveInfinity);

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			RaycastHit[] all = Cast(ray, distance);
			hit = all.FirstOrDefault();
			return all.Length > 0;
		}

		// Enabled BoxColliders: centre = position + center * scale, extent = size * scale (parents' scales, no rotation); nearest first.
		static RaycastHit[] Cast(Ray ray, float distance)
		{
			var hits = new List<(float t, Collider c)>();
			foreach (BoxCollider b in Engine.LiveComponents<BoxCollider>())
			{
				if (!b.enabled) continue;
				Vector3 s = PhysicsWorld.Scale(b.transform), p = b.transform.position;
				float[] c = { p.x + b.center.x * s.x, p.y + b.center.y * s.y, p.z + b.center.z * s.z };
				float[] h = { b.size.x * s.x / 2f, b.size.y * s.y / 2f, b.size.z * s.z / 2f };
				// A ray that starts inside a box hits it at distance 0, where Unity skips
				// colliders that contain the ray's origin.
				if (PhysicsWorld.Cast(new[] { ray.origin.x, ray.origin.y, ray.origin.z }, new[] { ray.direction.x, ray.direction.y, ray.direction.z },
					c.Zip(h, (x, e) => x - e).ToArray(), c.Zip(h, (x, e) => x + e).ToArray(), distance, out float t))
					hits.Add((t, b));
			}
			return hits.OrderBy(x => x.t).Select(x => new RaycastHit { collider = x.c }).ToArray();
		}
	}
}
