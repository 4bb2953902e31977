// Unity engine stand-in: Rigidbody, a body moved by gravity, forces, drag and contacts on each fixed step.
using System;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Rigidbody : Component
	{
		/// <summary>Unity's default cap on angular speed, radians per second.</summary>
		const float MaxAngularVelocity = 7f;
		/// <summary>Mass-normalized kinetic energy below which a body counts as still, and how long it must stay still to sleep.</summary>
		const float SleepEnergy = 0.005f, SleepDelay = 0.4f;

		[SerializeField] float m_Mass = 1f;
		[SerializeField] float m_Drag = 0f;
		[SerializeField] float m_AngularDrag = 0.05f;
		[SerializeField] bool m_UseGravity = true;
		[SerializeField] bool m_IsKinematic = false;

		Vector3 vel, angVel;
		// Pushes added since the last step, by kind: mass-scaled or not, over the step or at once.
		Vector3 force, acceleration, impulse, velocityChange;
		Vector3 torque, angAcceleration, angImpulse, angVelocityChange;
		internal bool sleeping;
		float stillTime;
		Vector3 lastPosition;
		Quaternion lastRotation;
		bool placed;

		public Vector3 velocity { get { return vel; } set { vel = value; WakeUp(); } }
		public Vector3 angularVelocity { get { return angVel; } set { angVel = value; WakeUp(); } }
		public float mass { get { return m_Mass; } set { m_Mass = Math.Max(value, 1e-7f); } }
		public float drag { get { return m_Drag; } set { m_Drag = Math.Max(value, 0f); } }
		public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = Math.Max(value, 0f); } }
		public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; WakeUp(); } }
		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; WakeUp(); } }

		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
		{
			if (m_IsKinematic) return;
			switch (mode)
			{
				case ForceMode.Force: force += f; break;
				case ForceMode.Acceleration: acceleration += f; break;
				case ForceMode.Impulse: impulse += f; break;
				case ForceMode.VelocityChange: velocityChange += f; break;
			}
			WakeUp();
		}

		public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
		{
			if (m_IsKinematic) return;
			Vector3 t = new Vector3(x, y, z);
			switch (mode)
			{
				case ForceMode.Force: torque += t; break;
				case ForceMode.Acceleration: angAcceleration += t; break;
				case ForceMode.Impulse: angImpulse += t; break;
				case ForceMode.VelocityChange: angVelocityChange += t; break;
			}
			WakeUp();
		}

		public void WakeUp() { sleeping = false; stillTime = 0f; }

		internal bool IsDynamic { get { return !m_IsKinematic; } }
		internal float InverseMass { get { return m_IsKinematic ? 0f : 1f / m_Mass; } }

		/// <summary>Moment of inertia about each world axis, from the body's first collider as a solid box or ball.</summary>
		Vector3 Inertia()
		{
			foreach (Collider c in PhysicsWorld.CollidersOf(this))
			{
				if (c is SphereCollider s)
				{
					float r = s.WorldRadius;
					float i = 0.4f * m_Mass * r * r;
					return new Vector3(i, i, i);
				}
				Vector3 size = c.bounds.size;
				float x2 = size.x * size.x, y2 = size.y * size.y, z2 = size.z * size.z;
				return new Vector3(m_Mass * (y2 + z2) / 12f, m_Mass * (x2 + z2) / 12f, m_Mass * (x2 + y2) / 12f);
			}
			return new Vector3(m_Mass, m_Mass, m_Mass);
		}

		static Vector3 Div(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x > 0f ? a.x / b.x : 0f, b.y > 0f ? a.y / b.y : 0f, b.z > 0f ? a.z / b.z : 0f);
		}

		/// <summary>One fixed step of motion: gravity, the pushes added since the last step, drag, then rotation and position.</summary>
		internal void Integrate(float dt)
		{
			Transform t = transform;
			// A body moved from outside (placed, teleported) wakes up.
			if (placed && (t.position != lastPosition || t.rotation != lastRotation)) WakeUp();
			if (!m_IsKinematic && !sleeping)
			{
				if (m_UseGravity) vel += Physics.gravity * dt;
				vel += (force / m_Mass + acceleration) * dt + impulse / m_Mass + velocityChange;
				if (torque != Vector3.zero || angImpulse != Vector3.zero)
				{
					Vector3 inertia = Inertia();
					angVel += Div(torque, inertia) * dt + Div(angImpulse, inertia);
				}
				angVel += angAcceleration * dt + angVelocityChange;
				if (angVel.magnitude > MaxAngularVelocity) angVel = angVel.normalized * MaxAngularVelocity;
				vel *= Mathf.Clamp01(1f - m_Drag * dt);
				angVel *= Mathf.Clamp01(1f - m_AngularDrag * dt);
				float speed = angVel.magnitude;
				if (speed > 0f) t.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, angVel / speed) * t.rotation;
				t.position += vel * dt;
			}
			force = acceleration = impulse = velocityChange = Vector3.zero;
			torque = angAcceleration = angImpulse = angVelocityChange = Vector3.zero;
		}

		/// <summary>After contacts: a body that has stayed nearly still long enough falls asleep and stops moving.</summary>
		internal void EndStep(float dt)
		{
			if (!sleeping && !m_IsKinematic)
			{
				float energy = 0.5f * (vel.sqrMagnitude + angVel.sqrMagnitude);
				stillTime = energy < SleepEnergy ? stillTime + dt : 0f;
				if (stillTime >= SleepDelay) { sleeping = true; vel = angVel = Vector3.zero; }
			}
			lastPosition = transform.position;
			lastRotation = transform.rotation;
			placed = true;
		}

		/// <summary>Contact response: velocity changed by the solver, without waking anything.</summary>
		internal Vector3 SolverVelocity { get { return vel; } set { vel = value; } }
	}
}
