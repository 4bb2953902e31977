// Unity engine stand-in: Physics queries and the plain physics step (bodies, ground, body contacts, triggers), the layer collision matrix, layer masks and hit records.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		internal static readonly Vector3 DefaultGravity = new Vector3(0f, -9.81f, 0f);
		public static Vector3 gravity = DefaultGravity;
		/// <summary>Every layer but "Ignore Raycast".</summary>
		internal const int DefaultRaycastLayers = ~(1 << 2);
		internal const int AllLayers = ~0;

		/// <summary>Whether a ray from origin meets any collider on the mask's layers within distance.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(new Ray(origin, direction), out hit, distance, layerMask);
		}

		/// <summary>The nearest collider on the mask's layers that the ray enters within distance.</summary>
		internal static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in PhysicsWorld.LiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				RaycastHit hit;
				if (c.Raycast(ray, out hit, distance) && (!found || hit.distance < hitInfo.distance)) { hitInfo = hit; found = true; }
			}
			return found;
		}

		/// <summary>The layer collision matrix (the project's physics settings): colliders on an ignored pair of layers
		/// neither touch nor trigger each other.</summary>
		static readonly bool[,] ignoredLayers = new bool[32, 32];

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			ignoredLayers[layer1, layer2] = ignoredLayers[layer2, layer1] = ignore;
		}

		internal static bool Collides(Collider a, Collider b) { return !ignoredLayers[a.gameObject.layer, b.gameObject.layer]; }

		internal static void ResetLayerCollisions() { Array.Clear(ignoredLayers, 0, ignoredLayers.Length); }

		/// <summary>The colliders on the mask's layers whose bounds reach into the sphere.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in PhysicsWorld.LiveColliders())
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.bounds.SqrDistance(position) <= radius * radius) found.Add(c);
			return found.ToArray();
		}
	}

	public struct RaycastHit
	{
		Collider m_Collider;
		Vector3 m_Point, m_Normal;
		float m_Distance;

		internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
		{
			m_Collider = collider; m_Point = point; m_Normal = normal; m_Distance = distance;
		}

		public Collider collider { get { return m_Collider; } }
		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }
		public float distance { get { return m_Distance; } }
	}

	public struct ContactPoint
	{
		Vector3 m_Point, m_Normal;
		internal ContactPoint(Vector3 point, Vector3 normal) { m_Point = point; m_Normal = normal; }
		public Vector3 point { get { return m_Point; } }
		/// <summary>Points away from the other collider, towards the one receiving the message.</summary>
		public Vector3 normal { get { return m_Normal; } }
	}

	/// <summary>What OnCollisionEnter receives: the other collider, the speed between the two and where they met.</summary>
	public class Collision
	{
		readonly Collider other;
		readonly Vector3 relative;
		readonly ContactPoint[] points;

		internal Collision(Collider other, Vector3 relativeVelocity, ContactPoint contact)
		{
			this.other = other; relative = relativeVelocity; points = new[] { contact };
		}

		public Collider collider { get { return other; } }
		public GameObject gameObject { get { return other == null ? null : other.gameObject; } }
		public Vector3 relativeVelocity { get { return relative; } }
		public ContactPoint[] contacts { get { return points; } }
	}

	public struct LayerMask
	{
		int m_Mask;
		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int mask) { LayerMask m; m.m_Mask = mask; return m; }

	}

	/// <summary>The fixed-step physics: moves bodies, rests them on static ground, pushes bodies apart and reports
	/// contacts and triggers through messages. Hooked to the engine's events when the assembly loads, together with
	/// Input's frame advance and the reset of physics, input and screen state.</summary>
	static class PhysicsWorld
	{
		/// <summary>Contacts within this distance count as touching, so a resting body stays in contact.</summary>
		const float Skin = 0.001f;

		static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
		static readonly HashSet<(Collider, Collider)> triggers = new HashSet<(Collider, Collider)>();

#pragma warning disable CA2255
		[System.Runtime.CompilerServices.ModuleInitializer]
#pragma warning restore CA2255
		internal static void Hook()
		{
			Engine.FixedStep += Step;
			Engine.FrameStarting += Input.Advance;
			Engine.WorldReset += Reset;
		}

		static void Reset()
		{
			contacts.Clear(); triggers.Clear();
			Physics.gravity = Physics.DefaultGravity;
			Physics.ResetLayerCollisions();
			Input.Clear();
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}

		internal static IEnumerable<Collider> LiveColliders()
		{
			foreach (Component c in Engine.Components()) if (c is Collider col && col.Live) yield return col;
		}

		/// <summary>The live colliders whose attached body is rb.</summary>
		internal static IEnumerable<Collider> CollidersOf(Rigidbody rb)
		{
			foreach (Transform t in rb.transform.SelfAndDescendants())
				foreach (Collider c in t.gameObject.GetComponents<Collider>())
					if (c.Live && c.attachedRigidbody == rb) yield return c;
		}

		static (Collider, Collider) Key(Collider a, Collider b) { return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a); }

		static bool Near(Bounds a, Bounds b, float skin)
		{
			Vector3 alo = a.min, ahi = a.max, blo = b.min, bhi = b.max;
			return alo.x <= bhi.x + skin && ahi.x >= blo.x - skin && alo.y <= bhi.y + skin && ahi.y >= blo.y - skin && alo.z <= bhi.z + skin && ahi.z >= blo.z - skin;
		}

		/// <summary>The middle of the region two boxes share.</summary>
		static Vector3 Meeting(Bounds a, Bounds b)
		{
			Vector3 lo = Vector3.Max(a.min, b.min), hi = Vector3.Min(a.max, b.max);
			return (lo + hi) * 0.5f;
		}

		class Entry { public Collider collider; public Rigidbody body; public Bounds bounds; }

		static readonly List<Action> messages = new List<Action>();

		static void Step()
		{
			float dt = Time.fixedDeltaTime;
			// Contacts of colliders that left the world are forgotten, so they start afresh when they come back.
			contacts.RemoveWhere(k => !k.Item1.Live || !k.Item2.Live);
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (Component c in Engine.Components())
				if (c is Rigidbody rb && !rb.destroyed && rb.gameObject.inScene && rb.gameObject.activeInHierarchy) bodies.Add(rb);
			foreach (Rigidbody rb in bodies) rb.Integrate(dt);

			List<Entry> all = new List<Entry>(), moving = new List<Entry>(), fixedOnes = new List<Entry>();
			foreach (Collider c in LiveColliders())
			{
				Entry e = new Entry { collider = c, body = c.attachedRigidbody, bounds = c.bounds };
				all.Add(e);
				(e.body != null ? moving : fixedOnes).Add(e);
			}

			RestOnGround(moving, fixedOnes);
			SolveBodyContacts(moving);
			// Static ground holds a body that another pushed down into it (a body popping out on top of one
			// resting on the water): the ground wins, as in Unity's joint solve, and the other keeps rising.
			RestOnGround(moving, fixedOnes);
			UpdateTriggers(moving, all);
			foreach (Rigidbody rb in bodies) rb.EndStep(dt);

			Action[] send = messages.ToArray();
			messages.Clear();
			foreach (Action a in send) a();
		}

		static bool IsAwake(Rigidbody rb) { return rb != null && !rb.sleeping; }
		static bool Solid(Entry e) { return !e.collider.isTrigger; }

		/// <summary>A body on static ground from above is lifted to its top and stops sinking; contact starts are reported.</summary>
		static void RestOnGround(List<Entry> moving, List<Entry> fixedOnes)
		{
			foreach (Entry e in moving)
			{
				if (!Solid(e) || !e.body.IsDynamic || e.body.sleeping) continue;
				foreach (Entry g in fixedOnes)
				{
					if (!Solid(g) || !Physics.Collides(e.collider, g.collider)) continue;
					bool touching = Near(e.bounds, g.bounds, Skin);
					var key = Key(e.collider, g.collider);
					if (!touching) { contacts.Remove(key); continue; }
					Bounds b = e.bounds, s = g.bounds;
					float top = s.max.y;
					float py = top - b.min.y;
					float px = Math.Min(b.max.x - s.min.x, s.max.x - b.min.x), pz = Math.Min(b.max.z - s.min.z, s.max.z - b.min.z);
					bool fromAbove = b.center.y >= top || (py <= px && py <= pz && b.center.y > s.center.y);
					if (!fromAbove) { contacts.Remove(key); continue; }
					Vector3 v = e.body.SolverVelocity;
					if (py > 0f)
					{
						e.body.transform.position += new Vector3(0f, py, 0f);
						foreach (Entry o in moving) if (o.body == e.body) o.bounds.center += new Vector3(0f, py, 0f);
					}
					if (v.y < 0f) e.body.SolverVelocity = new Vector3(v.x, 0f, v.z);
					if (contacts.Add(key))
					{
						Vector3 point = Meeting(e.bounds, s);
						QueueCollision(e, g, v, Vector3.up, point);
					}
				}
			}
		}

		/// <summary>Two bodies that overlap are pushed apart along the least overlap (the centre line for two balls)
		/// and trade momentum along it by their masses.</summary>
		static void SolveBodyContacts(List<Entry> moving)
		{
			for (int i = 0; i < moving.Count; i++)
			{
				Entry a = moving[i];
				if (!Solid(a)) continue;
				for (int j = i + 1; j < moving.Count; j++)
				{
					Entry b = moving[j];
					if (!Solid(b) || b.body == a.body || !Physics.Collides(a.collider, b.collider)) continue;
					if (!IsAwake(a.body) && !IsAwake(b.body)) continue;
					var key = Key(a.collider, b.collider);
					if (!Near(a.bounds, b.bounds, Skin)) { contacts.Remove(key); continue; }

					Vector3 normal; float depth;
					if (a.collider is SphereCollider sa && b.collider is SphereCollider sb)
					{
						Vector3 d = sb.WorldCenter - sa.WorldCenter;
						float dist = d.magnitude, reach = sa.WorldRadius + sb.WorldRadius;
						if (dist > reach + Skin) { contacts.Remove(key); continue; }
						normal = dist > 1e-6f ? d / dist : Vector3.up;
						depth = reach - dist;
					}
					else LeastOverlap(a.bounds, b.bounds, out normal, out depth);

					a.body.WakeUp(); b.body.WakeUp();
					Vector3 va = a.body.SolverVelocity, vb = b.body.SolverVelocity;
					float ia = a.body.InverseMass, ib = b.body.InverseMass, sum = ia + ib;
					if (sum > 0f)
					{
						if (depth > 0f)
						{
							Vector3 pa = -normal * (depth * ia / sum), pb = normal * (depth * ib / sum);
							a.body.transform.position += pa; b.body.transform.position += pb;
							foreach (Entry o in moving) { if (o.body == a.body) o.bounds.center += pa; else if (o.body == b.body) o.bounds.center += pb; }
						}
						// Restitution 0, Unity's default material: the closing speed along the normal is taken away.
						float closing = Vector3.Dot(vb - va, normal);
						if (closing < 0f)
						{
							float impulse = -closing / sum;
							a.body.SolverVelocity = va - normal * (impulse * ia);
							b.body.SolverVelocity = vb + normal * (impulse * ib);
						}
					}
					if (contacts.Add(key))
					{
						Vector3 point = Meeting(a.bounds, b.bounds);
						QueueCollision(a, b, va - vb, -normal, point);
						QueueCollision(b, a, vb - va, normal, point);
					}
				}
			}
		}

		/// <summary>The axis along which two boxes overlap least, pointing from a to b, and the overlap there.</summary>
		static void LeastOverlap(Bounds a, Bounds b, out Vector3 normal, out float depth)
		{
			Vector3 d = b.center - a.center;
			Vector3 reach = a.extents + b.extents;
			float ox = reach.x - Math.Abs(d.x), oy = reach.y - Math.Abs(d.y), oz = reach.z - Math.Abs(d.z);
			if (ox <= oy && ox <= oz) { normal = new Vector3(d.x < 0f ? -1f : 1f, 0f, 0f); depth = ox; }
			else if (oz <= oy) { normal = new Vector3(0f, 0f, d.z < 0f ? -1f : 1f); depth = oz; }
			else { normal = new Vector3(0f, d.y < 0f ? -1f : 1f, 0f); depth = oy; }
		}

		/// <summary>OnCollisionEnter for self, about other, to the body's object (or the collider's when it has no body);
		/// for a body against static ground the ground hears it as well.</summary>
		static void QueueCollision(Entry self, Entry other, Vector3 relativeVelocity, Vector3 normal, Vector3 point)
		{
			Collision forSelf = new Collision(other.collider, relativeVelocity, new ContactPoint(point, normal));
			GameObject target = self.body != null ? self.body.gameObject : self.collider.gameObject;
			messages.Add(() => Send(target, "OnCollisionEnter", forSelf));
			if (other.body == null)
			{
				Collision forOther = new Collision(self.collider, -relativeVelocity, new ContactPoint(point, -normal));
				GameObject ground = other.collider.gameObject;
				messages.Add(() => Send(ground, "OnCollisionEnter", forOther));
			}
		}

		/// <summary>Trigger pairs (one side a trigger, at least one side with a body) report enter and exit as their bounds
		/// start and stop overlapping. A pair whose collider leaves the world goes quietly, as in Unity.</summary>
		static void UpdateTriggers(List<Entry> moving, List<Entry> all)
		{
			HashSet<(Collider, Collider)> seen = new HashSet<(Collider, Collider)>();
			foreach (Entry a in moving)
			{
				foreach (Entry b in all)
				{
					if (a == b || b.body == a.body) continue;
					if (!a.collider.isTrigger && !b.collider.isTrigger) continue;
					if (!Physics.Collides(a.collider, b.collider)) continue;
					// A pair of two bodies is looked at once, from its first side.
					if (b.body != null && b.collider.GetInstanceID() < a.collider.GetInstanceID()) continue;
					var key = Key(a.collider, b.collider);
					if (!IsAwake(a.body) && !IsAwake(b.body))
					{
						if (triggers.Contains(key)) seen.Add(key);
						continue;
					}
					if (!a.bounds.Intersects(b.bounds)) continue;
					seen.Add(key);
					if (triggers.Add(key)) QueueTrigger("OnTriggerEnter", a, b);
				}
			}
			foreach ((Collider, Collider) key in new List<(Collider, Collider)>(triggers))
			{
				if (seen.Contains(key)) continue;
				triggers.Remove(key);
				if (key.Item1.Live && key.Item2.Live)
				{
					Entry a = all.Find(e => e.collider == key.Item1), b = all.Find(e => e.collider == key.Item2);
					if (a != null && b != null) QueueTrigger("OnTriggerExit", a, b);
				}
			}
		}

		/// <summary>Each side's collider object (and its body's object, when that is another) hears about the other collider.</summary>
		static void QueueTrigger(string message, Entry a, Entry b)
		{
			foreach ((Entry self, Entry other) in new[] { (a, b), (b, a) })
			{
				GameObject go = self.collider.gameObject;
				Collider otherCollider = other.collider;
				messages.Add(() => Send(go, message, otherCollider));
				if (self.body != null && self.body.gameObject != go)
				{
					GameObject bodyObject = self.body.gameObject;
					messages.Add(() => Send(bodyObject, message, otherCollider));
				}
			}
		}

		static void Send(GameObject go, string message, object arg)
		{
			if (go != null && go.activeInHierarchy) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
