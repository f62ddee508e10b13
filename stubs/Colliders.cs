// Stand-in for Unity's colliders and CharacterController (host engine); not Unity's code.
// Every collider is seen as its world axis-aligned bounding box.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] bool m_IsTrigger;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

		/// <summary>World axis-aligned box around the collider.</summary>
		public Bounds bounds { get { return WorldBounds(); } }

		/// <summary>The Rigidbody on this object or the nearest parent.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb) return rb;
				}
				return null;
			}
		}

		/// <summary>Enabled on an active, live object: it takes part in physics.</summary>
		internal bool Live { get { return !destroyed && m_Enabled && gameObject && gameObject.activeInHierarchy; } }

		internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

		/// <summary>The world box around a local box (center, half-extents) of this transform.</summary>
		internal Bounds BoxToWorld(Vector3 center, Vector3 half)
		{
			Transform t = transform;
			Vector3 s = t.lossyScale;
			Quaternion r = t.rotation;
			Vector3 ax = r * new Vector3(half.x * s.x, 0f, 0f);
			Vector3 ay = r * new Vector3(0f, half.y * s.y, 0f);
			Vector3 az = r * new Vector3(0f, 0f, half.z * s.z);
			Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
				Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
				Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
			return new Bounds(t.TransformPoint(center), ext * 2f);
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		internal override Bounds WorldBounds() { return BoxToWorld(m_Center, m_Size * 0.5f); }
	}

	public class SphereCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] float m_Radius = 0.5f;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		internal override Bounds WorldBounds()
		{
			Vector3 s = transform.lossyScale;
			float r = m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			return new Bounds(transform.TransformPoint(m_Center), Vector3.one * (2f * r));
		}
	}

	public class CapsuleCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] float m_Radius = 0.5f;
		[SerializeField] float m_Height = 2f;
		[SerializeField] int m_Direction = 1;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		/// <summary>The capsule's axis: 0 x, 1 y, 2 z.</summary>
		public int direction { get { return m_Direction; } set { m_Direction = value; } }

		internal override Bounds WorldBounds()
		{
			Vector3 half = Vector3.one * m_Radius;
			float along = Math.Max(m_Height * 0.5f, m_Radius);
			if (m_Direction == 0) half.x = along;
			else if (m_Direction == 2) half.z = along;
			else half.y = along;
			return BoxToWorld(m_Center, half);
		}
	}

	[Flags]
	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4
	}

	/// <summary>
	/// An upright capsule moved by Move. It stands on the terrain: when its bottom ends at or below the
	/// terrain surface it is lifted onto it and is grounded. Other colliders do not block it.
	/// </summary>
	public class CharacterController : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] float m_Radius = 0.5f;
		[SerializeField] float m_Height = 2f;
		[SerializeField] float m_SlopeLimit = 45f;
		[SerializeField] float m_StepOffset = 0.3f;

		bool grounded;
		Vector3 moved;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		/// <summary>Kept for the callers; the stand-in climbs any slope.</summary>
		public float slopeLimit { get { return m_SlopeLimit; } set { m_SlopeLimit = value; } }
		/// <summary>Kept for the callers; the stand-in has no steps to climb.</summary>
		public float stepOffset { get { return m_StepOffset; } set { m_StepOffset = value; } }

		public bool isGrounded { get { return grounded; } }
		/// <summary>The movement of the last Move per second.</summary>
		public Vector3 velocity { get { return moved; } }

		internal override Bounds WorldBounds()
		{
			Vector3 s = transform.lossyScale;
			float r = m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.z));
			float h = Math.Max(m_Height * 0.5f * Math.Abs(s.y), r);
			return new Bounds(transform.TransformPoint(m_Center), new Vector3(r, h, r) * 2f);
		}

		public CollisionFlags Move(Vector3 motion)
		{
			if (!Live)
				return CollisionFlags.None;
			Transform t = transform;
			Vector3 before = t.position;
			t.position = before + motion;
			float bottom = WorldBounds().min.y;
			float ground;
			grounded = Terrain.GroundAt(t.position.x, t.position.z, out ground) && bottom <= ground + 1E-04f;
			if (grounded && bottom < ground) {
				Vector3 p = t.position;
				p.y += ground - bottom;
				t.position = p;
			}
			moved = (t.position - before) / Time.deltaTime;
			return grounded ? CollisionFlags.Below : CollisionFlags.None;
		}
	}

	/// <summary>What a CharacterController touched while moving.</summary>
	public class ControllerColliderHit
	{
		public Collider collider { get; internal set; }
	}
}
