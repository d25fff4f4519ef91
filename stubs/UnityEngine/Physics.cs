// Part of the Unity engine stand-in: colliders and the 2D queries the scripts make (point overlap,
// ray intersection) against the colliders of active objects, in world space from their transforms.
// No physics simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		/// <summary>World axis-aligned box; a plain collider is a point at the object's position.</summary>
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

		/// <summary>The box (center, size) in local space, placed by the transform.</summary>
		internal Bounds WorldBox(Vector3 center, Vector3 size)
		{
			Vector3 s = transform.lossyScale;
			return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds => WorldBox(center, size);
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public override Bounds bounds => sharedMesh == null ? base.bounds : WorldBox(sharedMesh.bounds.center, sharedMesh.bounds.size);
	}

	public class Collider2D : Behaviour
	{
		static readonly List<Collider2D> all = new List<Collider2D>();

		public Collider2D() { all.Add(this); }

		public Vector2 offset { get; set; }

		/// <summary>Whether the world point lies inside; the test is made in the collider's local space.</summary>
		public bool OverlapPoint(Vector2 point)
		{
			Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
			return Contains(new Vector2(local.x - offset.x, local.y - offset.y));
		}

		internal virtual bool Contains(Vector2 local) => false;

		/// <summary>Enabled colliders on active objects in the scene.</summary>
		internal static List<Collider2D> Live()
		{
			all.RemoveAll(c => c.destroyed);
			return all.FindAll(c => c.enabled && c.go != null && !c.go.asset && c.go.activeInHierarchy);
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		public Vector2 center { get => offset; set => offset = value; }
		internal override bool Contains(Vector2 p) => Math.Abs(p.x) <= size.x / 2f && Math.Abs(p.y) <= size.y / 2f;
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		public Vector2 center { get => offset; set => offset = value; }
		internal override bool Contains(Vector2 p) => p.x * p.x + p.y * p.y <= radius * radius;
	}

	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points { get; set; } = new Vector2[0];

		internal override bool Contains(Vector2 p)
		{
			bool inside = false;
			for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
				if ((points[i].y > p.y) != (points[j].y > p.y)
					&& p.x < (points[j].x - points[i].x) * (p.y - points[i].y) / (points[j].y - points[i].y) + points[i].x)
					inside = !inside;
			return inside;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform => collider != null ? collider.transform : null;
	}

	public static class Physics2D
	{
		public static Collider2D OverlapPoint(Vector2 point) => Live(point).Find(c => true);

		public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results)
		{
			List<Collider2D> hits = Live(point);
			int n = Math.Min(hits.Count, results.Length);
			hits.CopyTo(0, results, 0, n);
			return n;
		}

		static List<Collider2D> Live(Vector2 point) => Collider2D.Live().FindAll(c => c.OverlapPoint(point));

		/// <summary>Every collider the ray crosses, each at the plane z of its object, nearest first.</summary>
		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance = float.PositiveInfinity)
		{
			var hits = new List<RaycastHit2D>();
			if (Math.Abs(ray.direction.z) < 1e-6f) return hits.ToArray();
			foreach (Collider2D c in Collider2D.Live())
			{
				float t = (c.transform.position.z - ray.origin.z) / ray.direction.z;
				if (t < 0f || t > distance) continue;
				Vector3 p = ray.origin + ray.direction * t;
				if (c.OverlapPoint(p)) hits.Add(new RaycastHit2D { collider = c, point = p, distance = t });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
	}
}
