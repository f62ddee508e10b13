// Stand-in for Unity's navigation (NavMesh, NavMeshAgent, NavMeshHit) (host engine); not Unity's code.
// The walkable surface is the terrain; an agent walks straight to its destination over it.
using System;

namespace UnityEngine.AI
{
	public struct NavMeshHit
	{
		public Vector3 position;
		public float distance;
		public bool hit;
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		/// <summary>The terrain point under (or over) sourcePosition, when it lies within maxDistance.</summary>
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit();
			float ground;
			if (!Terrain.GroundAt(sourcePosition.x, sourcePosition.z, out ground))
				return false;
			float d = Math.Abs(sourcePosition.y - ground);
			if (d > maxDistance)
				return false;
			hit.position = new Vector3(sourcePosition.x, ground, sourcePosition.z);
			hit.distance = d;
			hit.hit = true;
			return true;
		}
	}

	/// <summary>
	/// Walks straight toward its destination at speed each step, held on the terrain surface plus
	/// baseOffset, turning toward where it goes at angularSpeed. Moved by Physics.Simulate.
	/// </summary>
	public class NavMeshAgent : Behaviour
	{
		[SerializeField] float m_Speed = 3.5f;
		[SerializeField] float m_AngularSpeed = 120f;
		[SerializeField] float m_StoppingDistance;
		[SerializeField] float m_BaseOffset;
		[SerializeField] float m_Radius = 0.5f;
		[SerializeField] float m_Height = 2f;

		Vector3 m_Destination;
		bool m_HasPath;
		bool m_IsStopped;
		Vector3 m_Velocity;

		public float speed { get { return m_Speed; } set { m_Speed = value; } }
		public float angularSpeed { get { return m_AngularSpeed; } set { m_AngularSpeed = value; } }
		public float stoppingDistance { get { return m_StoppingDistance; } set { m_StoppingDistance = value; } }
		public float baseOffset { get { return m_BaseOffset; } set { m_BaseOffset = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }

		public Vector3 destination { get { return m_Destination; } set { SetDestination(value); } }
		public bool hasPath { get { return m_HasPath; } }
		public bool isStopped { get { return m_IsStopped; } set { m_IsStopped = value; } }
		public Vector3 velocity { get { return m_Velocity; } }

		public bool isOnNavMesh
		{
			get
			{
				float ground;
				return isActiveAndEnabled && Terrain.GroundAt(transform.position.x, transform.position.z, out ground);
			}
		}

		/// <summary>Distance left to the destination along the straight path; 0 without a path.</summary>
		public float remainingDistance
		{
			get
			{
				if (!m_HasPath) return 0f;
				Vector3 p = transform.position;
				return Vector2.Distance(new Vector2(p.x, p.z), new Vector2(m_Destination.x, m_Destination.z));
			}
		}

		public bool SetDestination(Vector3 target)
		{
			if (!isOnNavMesh) {
				Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
				return false;
			}
			float ground;
			if (Terrain.GroundAt(target.x, target.z, out ground))
				target.y = ground;
			m_Destination = target;
			m_HasPath = true;
			return true;
		}

		public void Stop() { m_IsStopped = true; }
		public void Resume() { m_IsStopped = false; }

		public void ResetPath()
		{
			m_HasPath = false;
			m_Velocity = Vector3.zero;
		}

		internal void Step(float dt)
		{
			if (!isActiveAndEnabled) {
				// a disabled agent forgets its path, as Unity's does
				m_HasPath = false;
				m_Velocity = Vector3.zero;
				return;
			}
			Transform t = transform;
			Vector3 p = t.position;
			float ground;
			if (!Terrain.GroundAt(p.x, p.z, out ground))
				return;
			m_Velocity = Vector3.zero;
			if (m_HasPath && !m_IsStopped) {
				Vector3 to = new Vector3(m_Destination.x - p.x, 0f, m_Destination.z - p.z);
				float left = to.magnitude - m_StoppingDistance;
				if (left > 0f) {
					Vector3 dir = to.normalized;
					float step = Math.Min(m_Speed * dt, left);
					Vector3 next = p + dir * step;
					float nextGround;
					if (Terrain.GroundAt(next.x, next.z, out nextGround)) {
						p = next;
						ground = nextGround;
					}
					m_Velocity = dir * (step / dt);
					if (step > 0f)
						t.rotation = Quaternion.RotateTowards(t.rotation, Quaternion.LookRotation(dir), m_AngularSpeed * dt);
				}
			}
			p.y = ground + m_BaseOffset;
			t.position = p;
		}
	}
}
