// Stand-in for Unity's Physics and RaycastHit (host engine); not Unity's code.
// Once a step: agents walk, rigidbodies integrate, and trigger messages go to overlapping pairs.
// Raycasts hit collider bounds and the terrain surface.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.AI;

namespace UnityEngine
{
	/// <summary>
	/// Once a step, agents walk, rigidbodies integrate, and trigger enter, stay and exit messages
	/// go to pairs whose bounds overlap; raycasts hit colliders and terrains. Colliders are tested
	/// by their axis-aligned bounds here, not by their shapes as in Unity. No contacts between
	/// colliders are resolved, so bodies only come to rest on the terrain and no OnCollision
	/// messages are sent.
	/// </summary>
	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		Collider m_Collider;
		Transform m_Transform;

		internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider, Transform transform)
		{
			this.point = point;
			this.normal = normal;
			this.distance = distance;
			m_Collider = collider;
			m_Transform = transform;
		}

		/// <summary>The collider hit; null for the terrain surface.</summary>
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Transform; } }
	}

	public static class Physics
	{
		/// <summary>Two colliders, either way round, compared by reference.</summary>
		struct Pair : IEquatable<Pair>
		{
			public Collider a;
			public Collider b;

			public bool Equals(Pair o)
			{
				return (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
			}

			public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
		}

		// the pairs (one a trigger) whose bounds overlapped at the last step
		static HashSet<Pair> touching = new HashSet<Pair>();

		internal static void ResetState() { touching = new HashSet<Pair>(); }

		public static bool Raycast(Ray ray, float maxDistance, int layerMask)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, maxDistance, layerMask);
		}

		/// <summary>The nearest hit along the ray within maxDistance on the layers of layerMask. Triggers
		/// are hit; colliders the ray starts inside are not.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			float best = maxDistance;
			foreach (Collider c in LiveColliders()) {
				if ((layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				Bounds b = c.bounds;
				float t;
				if (!b.IntersectRay(ray, out t) || t < 0f || t > best)
					continue;
				Vector3 p = ray.GetPoint(t);
				hitInfo = new RaycastHit(p, FaceNormal(b, p), t, c, c.transform);
				best = t;
				found = true;
			}
			foreach (Terrain terrain in Terrain.activeTerrains) {
				if ((layerMask & (1 << terrain.gameObject.layer)) == 0)
					continue;
				float t;
				if (!RayTerrain(ray, terrain, best, out t))
					continue;
				Vector3 p = ray.GetPoint(t);
				// A terrain hit gives a null collider in this stub, while in Unity it reports the
				// terrain's TerrainCollider.
				hitInfo = new RaycastHit(p, TerrainNormal(terrain, p.x, p.z), t, null, terrain.transform);
				best = t;
				found = true;
			}
			return found;
		}

		static Vector3 FaceNormal(Bounds b, Vector3 p)
		{
			Vector3 d = p - b.center, e = b.extents;
			float fx = e.x > 0f ? Math.Abs(d.x) / e.x : 0f;
			float fy = e.y > 0f ? Math.Abs(d.y) / e.y : 0f;
			float fz = e.z > 0f ? Math.Abs(d.z) / e.z : 0f;
			if (fx >= fy && fx >= fz) return new Vector3(Math.Sign(d.x), 0f, 0f);
			if (fy >= fz) return new Vector3(0f, Math.Sign(d.y), 0f);
			return new Vector3(0f, 0f, Math.Sign(d.z));
		}

		/// <summary>Where the ray first goes from above the surface to below it: marched in short steps
		/// over the terrain's area, then refined by halving.</summary>
		static bool RayTerrain(Ray ray, Terrain terrain, float maxDistance, out float distance)
		{
			distance = 0f;
			Vector3 o = ray.origin, d = ray.direction;
			Vector3 pos = terrain.transform.position, size = terrain.terrainData.size;
			if (Math.Abs(d.x) < 1E-06f && Math.Abs(d.z) < 1E-06f) {
				// straight up or down
				if (!terrain.Covers(o.x, o.z) || d.y >= 0f)
					return false;
				float drop = o.y - terrain.SurfaceY(o.x, o.z);
				if (drop < 0f || drop > maxDistance)
					return false;
				distance = drop;
				return true;
			}
			// the part of the ray over the terrain's area
			float t0 = 0f, t1 = maxDistance;
			if (!Clip(o.x, d.x, pos.x, pos.x + size.x, ref t0, ref t1) || !Clip(o.z, d.z, pos.z, pos.z + size.z, ref t0, ref t1))
				return false;
			float step = Math.Max(0.05f, Math.Min(0.25f, (t1 - t0) / 4000f));
			float prev = t0;
			if (Above(ray, terrain, prev) < 0f)
				return false;
			for (float t = Math.Min(t0 + step, t1); ; t = Math.Min(t + step, t1)) {
				if (Above(ray, terrain, t) <= 0f) {
					float lo = prev, hi = t;
					for (int i = 0; i < 24; i++) {
						float mid = (lo + hi) * 0.5f;
						if (Above(ray, terrain, mid) > 0f) lo = mid; else hi = mid;
					}
					distance = hi;
					return true;
				}
				if (t >= t1)
					return false;
				prev = t;
			}
		}

		static float Above(Ray ray, Terrain terrain, float t)
		{
			Vector3 p = ray.GetPoint(t);
			return p.y - terrain.SurfaceY(p.x, p.z);
		}

		static bool Clip(float o, float d, float lo, float hi, ref float t0, ref float t1)
		{
			if (Math.Abs(d) < 1E-09f)
				return o >= lo && o <= hi;
			float a = (lo - o) / d, b = (hi - o) / d;
			if (a > b) { float s = a; a = b; b = s; }
			t0 = Math.Max(t0, a);
			t1 = Math.Min(t1, b);
			return t0 <= t1;
		}

		static Vector3 TerrainNormal(Terrain terrain, float x, float z)
		{
			const float e = 0.1f;
			float dx = terrain.SurfaceY(x + e, z) - terrain.SurfaceY(x - e, z);
			float dz = terrain.SurfaceY(x, z + e) - terrain.SurfaceY(x, z - e);
			return new Vector3(-dx, 2f * e, -dz).normalized;
		}

		static List<Collider> LiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in UnityHost.AllObjects) {
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.components) {
					if (c is Collider col && col.Live)
						list.Add(col);
				}
			}
			return list;
		}

		/// <summary>One physics step, run by the host loop after FixedUpdate.</summary>
		internal static void Simulate()
		{
			float dt = Time.deltaTime;
			List<NavMeshAgent> agents = new List<NavMeshAgent>();
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (GameObject go in UnityHost.AllObjects) {
				foreach (Component c in go.components) {
					if (c.destroyed)
						continue;
					if (c is NavMeshAgent agent)
						agents.Add(agent);
					else if (c is Rigidbody rb && !rb.isKinematic && go.activeInHierarchy)
						bodies.Add(rb);
				}
			}
			foreach (NavMeshAgent agent in agents)
				agent.Step(dt);
			foreach (Rigidbody rb in bodies)
				rb.Integrate(dt);
			Triggers();
		}

		static void Triggers()
		{
			List<Collider> colliders = LiveColliders();
			int n = colliders.Count;
			Bounds[] bounds = new Bounds[n];
			Rigidbody[] bodies = new Rigidbody[n];
			for (int i = 0; i < n; i++) {
				bounds[i] = colliders[i].bounds;
				bodies[i] = colliders[i].attachedRigidbody;
			}
			// sweep along x: only boxes whose x ranges meet are tested
			int[] order = new int[n];
			for (int i = 0; i < n; i++) order[i] = i;
			Array.Sort(order, (p, q) => bounds[p].min.x.CompareTo(bounds[q].min.x));

			HashSet<Pair> now = new HashSet<Pair>();
			for (int i = 0; i < n; i++) {
				int ia = order[i];
				Collider a = colliders[ia];
				float maxX = bounds[ia].max.x;
				for (int j = i + 1; j < n && bounds[order[j]].min.x <= maxX; j++) {
					int ib = order[j];
					Collider b = colliders[ib];
					// Any pair that includes a trigger is reported here, even with no rigidbody on
					// either side, whereas Unity sends trigger messages only when one of the pair
					// has a Rigidbody.
					if (!a.isTrigger && !b.isTrigger)
						continue;
					if (a.gameObject == b.gameObject || (bodies[ia] != null && bodies[ia] == bodies[ib]))
						continue;
					if (!bounds[ia].Intersects(bounds[ib]))
						continue;
					now.Add(new Pair { a = a, b = b });
				}
			}

			List<KeyValuePair<string, Pair>> events = new List<KeyValuePair<string, Pair>>();
			foreach (Pair p in now)
				events.Add(new KeyValuePair<string, Pair>(touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter", p));
			foreach (Pair p in touching) {
				if (!now.Contains(p))
					events.Add(new KeyValuePair<string, Pair>("OnTriggerExit", p));
			}
			touching = now;
			foreach (KeyValuePair<string, Pair> e in events) {
				Send(e.Value.a, e.Key, e.Value.b);
				Send(e.Value.b, e.Key, e.Value.a);
			}
		}

		/// <summary>Tells the collider's object, and its rigidbody's object when that is another one.</summary>
		static void Send(Collider to, string message, Collider other)
		{
			if (ReferenceEquals(to, null) || ReferenceEquals(to.gameObject, null))
				return;
			GameObject go = to.gameObject;
			if (go && go.activeInHierarchy)
				UnityHost.SendMessageTo(go, message, other);
			Rigidbody rb = go ? to.attachedRigidbody : null;
			if (rb && rb.gameObject != go && rb.gameObject.activeInHierarchy)
				UnityHost.SendMessageTo(rb.gameObject, message, other);
		}
	}
}
