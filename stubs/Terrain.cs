// Stand-in for Unity's Terrain and TerrainData (host engine); not Unity's code.
// The terrain is a height field over its area: flat, or a function the host gives.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class TerrainData : Object
	{
		/// <summary>Width (x), height range (y) and length (z) of the terrain.</summary>
		public Vector3 size = new Vector3(1000f, 600f, 1000f);
	}

	public class Terrain : Behaviour
	{
		[SerializeField] TerrainData m_TerrainData = new TerrainData();
		[SerializeField] float m_DetailObjectDensity = 1f;

		/// <summary>Height above the terrain's position at a world x, z; null is flat.</summary>
		internal Func<float, float, float> heightAt;

		public TerrainData terrainData { get { return m_TerrainData; } set { m_TerrainData = value; } }
		public float detailObjectDensity { get { return m_DetailObjectDensity; } set { m_DetailObjectDensity = value; } }

		/// <summary>The first enabled terrain on an active object.</summary>
		public static Terrain activeTerrain
		{
			get
			{
				Terrain[] all = activeTerrains;
				return all.Length > 0 ? all[0] : null;
			}
		}

		public static Terrain[] activeTerrains
		{
			get
			{
				List<Terrain> list = new List<Terrain>();
				foreach (GameObject go in UnityHost.AllObjects) {
					foreach (Component c in go.components) {
						if (c is Terrain t && !t.destroyed && t.isActiveAndEnabled)
							list.Add(t);
					}
				}
				return list.ToArray();
			}
		}

		/// <summary>The surface height at a world position, relative to the terrain's own height; a
		/// point beyond the edges takes the height at the nearest edge.</summary>
		public float SampleHeight(Vector3 worldPosition)
		{
			Vector3 p = transform.position, s = m_TerrainData.size;
			float x = Mathf.Clamp(worldPosition.x, p.x, p.x + s.x);
			float z = Mathf.Clamp(worldPosition.z, p.z, p.z + s.z);
			return heightAt == null ? 0f : heightAt(x, z);
		}

		internal bool Covers(float x, float z)
		{
			Vector3 p = transform.position, s = m_TerrainData.size;
			return x >= p.x && x <= p.x + s.x && z >= p.z && z <= p.z + s.z;
		}

		/// <summary>World height of the surface at x, z (inside the area).</summary>
		internal float SurfaceY(float x, float z)
		{
			return transform.position.y + (heightAt == null ? 0f : heightAt(x, z));
		}

		/// <summary>The highest surface of the active terrains under world x, z.</summary>
		internal static bool GroundAt(float x, float z, out float ground)
		{
			ground = float.NegativeInfinity;
			foreach (Terrain t in activeTerrains) {
				if (t.Covers(x, z))
					ground = Math.Max(ground, t.SurfaceY(x, z));
			}
			return !float.IsNegativeInfinity(ground);
		}
	}
}
