// Unity engine stand-in: colliders (box and sphere) with world axis-aligned bounds, for contacts, triggers and raycasts.
using System;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] bool m_IsTrigger = false;

		public bool enabled
		{
			get { return m_Enabled; }
			set { if (m_Enabled == value) return; m_Enabled = value; if (gameObjectRef != null) Engine.RefreshComponent(this); }
		}
		internal override bool IsEnabled { get { return m_Enabled; } }

		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

		/// <summary>The world axis-aligned box around the collider.</summary>
		public abstract Bounds bounds { get; }

		/// <summary>The Rigidbody on this object or the nearest parent that has one.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		/// <summary>Whether this collider takes part in the world now: in the scene, active and enabled.</summary>
		internal bool Live { get { return !destroyed && m_Enabled && gameObjectRef != null && gameObjectRef.inScene && gameObjectRef.activeInHierarchy; } }

		/// <summary>Where the ray enters this collider within maxDistance; a ray starting inside does not hit it.</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!Live) return false;
			float distance;
			Vector3 normal;
			if (!Intersect(ray, out distance, out normal) || distance < 0f || distance > maxDistance) return false;
			hitInfo = new RaycastHit(this, ray.GetPoint(distance), normal, distance);
			return true;
		}

		/// <summary>The ray's entry distance and the surface normal there (distance is negative when the origin is inside).</summary>
		internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			Bounds b = bounds;
			normal = Vector3.zero;
			if (!b.IntersectRay(ray, out distance)) return false;
			// The face the entry point lies on.
			Vector3 p = ray.GetPoint(distance) - b.center, e = b.extents;
			float dx = Math.Abs(Math.Abs(p.x) - e.x), dy = Math.Abs(Math.Abs(p.y) - e.y), dz = Math.Abs(Math.Abs(p.z) - e.z);
			if (dx <= dy && dx <= dz) normal = new Vector3(Mathf.Sign(p.x), 0f, 0f);
			else if (dy <= dz) normal = new Vector3(0f, Mathf.Sign(p.y), 0f);
			else normal = new Vector3(0f, 0f, Mathf.Sign(p.z));
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		/// <summary>The box turned and scaled by its transform, boxed again along the world axes.</summary>
		public override Bounds bounds
		{
			get
			{
				Transform t = transform;
				Quaternion rot = t.rotation;
				Vector3 h = Vector3.Scale(m_Size * 0.5f, t.lossyScale);
				Vector3 ax = rot * new Vector3(h.x, 0f, 0f), ay = rot * new Vector3(0f, h.y, 0f), az = rot * new Vector3(0f, 0f, h.z);
				Vector3 e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
				return new Bounds(t.TransformPoint(m_Center), e * 2f);
			}
		}
	}

	public class SphereCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] float m_Radius = 0.5f;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		internal Vector3 WorldCenter { get { return transform.TransformPoint(m_Center); } }
		/// <summary>The radius scaled by the largest axis of the object's scale, as Unity does.</summary>
		internal float WorldRadius
		{
			get { Vector3 s = transform.lossyScale; return m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
		}

		public override Bounds bounds { get { float r = WorldRadius; return new Bounds(WorldCenter, new Vector3(r, r, r) * 2f); } }

		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			Vector3 c = WorldCenter, oc = ray.origin - c;
			float r = WorldRadius;
			float b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r;
			float disc = b * b - q;
			distance = 0f; normal = Vector3.zero;
			if (disc < 0f) return false;
			float root = (float)Math.Sqrt(disc);
			float far = -b + root;
			if (far < 0f) return false;
			distance = -b - root;
			normal = (ray.GetPoint(distance) - c).normalized;
			return true;
		}
	}
}
