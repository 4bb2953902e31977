// Part of the Unity engine stand-in: Bounds, an axis-aligned box (a collider's world bounds).
using System;

namespace UnityEngine
{
	public struct Bounds
	{
		Vector3 m_Center;
		Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = size * 0.5f;
		}

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		// Half the size.
		public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
		public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }

		// Setting one corner keeps the other.
		public Vector3 min { get { return m_Center - m_Extents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return m_Center + m_Extents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			m_Extents = (max - min) * 0.5f;
			m_Center = min + m_Extents;
		}

		// Grows to take in the point.
		public void Encapsulate(Vector3 point) { SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point)); }

		public void Encapsulate(Bounds bounds)
		{
			Encapsulate(bounds.min);
			Encapsulate(bounds.max);
		}

		// Points on the faces count as inside.
		public bool Contains(Vector3 point)
		{
			Vector3 lo = min, hi = max;
			return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
		}

		// Boxes that touch count as intersecting.
		public bool Intersects(Bounds bounds)
		{
			Vector3 lo = min, hi = max, blo = bounds.min, bhi = bounds.max;
			return lo.x <= bhi.x && hi.x >= blo.x && lo.y <= bhi.y && hi.y >= blo.y && lo.z <= bhi.z && hi.z >= blo.z;
		}

		// The point of the box nearest to point (point itself when inside).
		public Vector3 ClosestPoint(Vector3 point)
		{
			Vector3 lo = min, hi = max;
			return new Vector3(Math.Clamp(point.x, lo.x, hi.x), Math.Clamp(point.y, lo.y, hi.y), Math.Clamp(point.z, lo.z, hi.z));
		}

		public float SqrDistance(Vector3 point) { return (ClosestPoint(point) - point).sqrMagnitude; }

		public bool IntersectRay(Ray ray)
		{
			float distance;
			return IntersectRay(ray, out distance);
		}

		// Whether the ray's line meets the box ahead of its origin (or around it). distance is
		// where the ray enters the box along its unit direction: negative when the origin is
		// already inside, 0 when it is on a face.
		public bool IntersectRay(Ray ray, out float distance)
		{
			Vector3 o = ray.origin, d = ray.direction, lo = min, hi = max;
			float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
			distance = 0f;
			if (!Slab(o.x, d.x, lo.x, hi.x, ref tNear, ref tFar)) return false;
			if (!Slab(o.y, d.y, lo.y, hi.y, ref tNear, ref tFar)) return false;
			if (!Slab(o.z, d.z, lo.z, hi.z, ref tNear, ref tFar)) return false;
			if (tFar < 0f) return false;
			distance = tNear;
			return true;
		}

		// Narrows [tNear, tFar] to where the ray is between lo and hi on one axis.
		static bool Slab(float origin, float dir, float lo, float hi, ref float tNear, ref float tFar)
		{
			if (dir == 0f) return origin >= lo && origin <= hi;
			float t1 = (lo - origin) / dir, t2 = (hi - origin) / dir;
			if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
			if (t1 > tNear) tNear = t1;
			if (t2 < tFar) tFar = t2;
			return tNear <= tFar;
		}

		public override string ToString() { return "Center: " + m_Center + ", Extents: " + m_Extents; }
	}
}
