// Stand-in for Unity's Rigidbody (host engine); not Unity's code.
// Physics.Simulate integrates it once a step: forces, gravity, drag, constraints, and the terrain below.
using System;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public enum CollisionDetectionMode
	{
		Discrete = 0,
		Continuous = 1,
		ContinuousDynamic = 2,
		ContinuousSpeculative = 3
	}

	public class Rigidbody : Component
	{
		const float Gravity = -9.81f;
		// Unity's default friction of a collider's material, used while the body rests on the terrain
		const float Friction = 0.6f;
		// Unity's default cap on the angular speed, radians per second
		const float MaxAngularVelocity = 7f;

		[SerializeField] float m_Mass = 1f;
		[SerializeField] float m_Drag;
		[SerializeField] float m_AngularDrag = 0.05f;
		[SerializeField] bool m_UseGravity = true;
		[SerializeField] bool m_IsKinematic;
		[SerializeField] RigidbodyConstraints m_Constraints;
		[SerializeField] CollisionDetectionMode m_CollisionDetection;

		Vector3 m_Velocity;
		Vector3 angularVelocity; // radians per second about the world axes
		Vector3 acceleration;     // from forces, applied over the next step
		Vector3 velocityChange;   // from impulses, applied at the next step
		Vector3 angularAcceleration;

		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public float mass { get { return m_Mass; } set { m_Mass = Math.Max(value, 1E-07f); } }
		public float drag { get { return m_Drag; } set { m_Drag = value; } }
		public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = value; } }
		public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
		public RigidbodyConstraints constraints { get { return m_Constraints; } set { m_Constraints = value; } }
		public CollisionDetectionMode collisionDetectionMode { get { return m_CollisionDetection; } set { m_CollisionDetection = value; } }

		public bool freezeRotation
		{
			get { return (m_Constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
			set
			{
				if (value) m_Constraints |= RigidbodyConstraints.FreezeRotation;
				else m_Constraints &= ~RigidbodyConstraints.FreezeRotation;
			}
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (m_IsKinematic)
				return;
			switch (mode) {
			case ForceMode.Force: acceleration += force / m_Mass; break;
			case ForceMode.Acceleration: acceleration += force; break;
			case ForceMode.Impulse: velocityChange += force / m_Mass; break;
			case ForceMode.VelocityChange: velocityChange += force; break;
			}
		}

		/// <summary>Torque about the world axes; the body turns as one of unit inertia per kilogram.</summary>
		public void AddTorque(float x, float y, float z)
		{
			if (!m_IsKinematic)
				angularAcceleration += new Vector3(x, y, z) / m_Mass;
		}

		internal void Integrate(float dt)
		{
			Vector3 v = m_Velocity + acceleration * dt + velocityChange;
			acceleration = Vector3.zero;
			velocityChange = Vector3.zero;
			if (m_UseGravity)
				v.y += Gravity * dt;
			v *= Mathf.Clamp01(1f - m_Drag * dt);
			if (Has(RigidbodyConstraints.FreezePositionX)) v.x = 0f;
			if (Has(RigidbodyConstraints.FreezePositionY)) v.y = 0f;
			if (Has(RigidbodyConstraints.FreezePositionZ)) v.z = 0f;

			Transform t = transform;
			Vector3 before = t.position;
			t.position = before + v * dt;

			// stand on the terrain; a body held at its height (a boat) is stopped by the shore instead
			float ground;
			if (Terrain.GroundAt(t.position.x, t.position.z, out ground)) {
				float bottom = Bottom();
				if (bottom < ground) {
					if (Has(RigidbodyConstraints.FreezePositionY)) {
						t.position = before;
						v.x = 0f;
						v.z = 0f;
					} else {
						t.position += new Vector3(0f, ground - bottom, 0f);
						if (v.y < 0f) v.y = 0f;
					}
				}
				if (bottom <= ground + 1E-03f && !Has(RigidbodyConstraints.FreezePositionY)) {
					Vector3 flat = new Vector3(v.x, 0f, v.z);
					float speed = flat.magnitude;
					float slow = Friction * -Gravity * dt;
					flat = speed > slow ? flat * ((speed - slow) / speed) : Vector3.zero;
					v.x = flat.x;
					v.z = flat.z;
				}
			}
			m_Velocity = v;

			Vector3 w = (angularVelocity + angularAcceleration * dt) * Mathf.Clamp01(1f - m_AngularDrag * dt);
			angularAcceleration = Vector3.zero;
			if (Has(RigidbodyConstraints.FreezeRotationX)) w.x = 0f;
			if (Has(RigidbodyConstraints.FreezeRotationY)) w.y = 0f;
			if (Has(RigidbodyConstraints.FreezeRotationZ)) w.z = 0f;
			if (w.magnitude > MaxAngularVelocity)
				w = w.normalized * MaxAngularVelocity;
			angularVelocity = w;
			if (w != Vector3.zero)
				t.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * t.rotation;
		}

		bool Has(RigidbodyConstraints c) { return (m_Constraints & c) == c; }

		/// <summary>The lowest point of the body's solid colliders, or its position without any.</summary>
		float Bottom()
		{
			float bottom = float.PositiveInfinity;
			foreach (Collider c in GetComponentsInChildren<Collider>()) {
				if (c.Live && !c.isTrigger && c.attachedRigidbody == this)
					bottom = Math.Min(bottom, c.bounds.min.y);
			}
			return float.IsPositiveInfinity(bottom) ? transform.position.y : bottom;
		}
	}
}
