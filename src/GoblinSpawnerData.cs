using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GoblinCampSpawner's saved state, written and read with JsonUtility.
/// </summary>
[System.Serializable]
public class GoblinSpawnerData
{
	public float neutralSeconds;
	public bool invasion;
	public bool waitForBird;
	public int destroyedCamps;
	public int clearedInvasions;
	public int standby;
	public int countLimit;
	public int numTents;
	public bool[] activeTents;
	public List<Vector3> positions = new List<Vector3>();
}
