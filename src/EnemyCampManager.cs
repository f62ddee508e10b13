/*
 * Runs enemy invasions whose levels are this object's children, signalling the bird through a
 * Fungus flowchart float named Var. Out of an invasion a timer runs to neutralSeconds and then, if
 * Var is below 21, sets waitForBird; in an invasion waitForBird is set once the active level is
 * clear. Both paths raise Var by one, and waitForBird is passed to the bird's ChaseOn every step.
 * Pending jsonData is applied by the next FixedUpdate.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyCampManager : MonoBehaviour
{
	public int level;
	public float neutralSeconds = 15;
	public bool waitForBird;
	public bool invasion;
	public float timer;

	Hits hits;
	BirdFriend bf;
	Fungus.Flowchart flowchart;

	public static string jsonData = string.Empty;

	void Start()
	{
		jsonData = string.Empty;

		hits = GameObject.Find ("Hits").GetComponent<Hits>();

		bf = GameObject.FindGameObjectWithTag ("birdFriend").GetComponent<BirdFriend> ();
		flowchart = bf.GetComponentInChildren<Fungus.Flowchart>();

		DeactivateAllLevels ();
	}

	void FixedUpdate()
	{
		if (jsonData != string.Empty) {
			LoadFromJson (jsonData);
			// ActivateLevel runs while jsonData is still set, so a load does not raise Var;
			// jsonData is cleared only afterwards.
			if (invasion) {
				ActivateLevel ();
			}
			jsonData = string.Empty;

		} else {

			if (invasion) {
				timer += Time.deltaTime;

				if (IsLevelClear (level) && !waitForBird) {
					waitForBird = true;
					UpdateEagleFlowchart ();
				}
			}

			if (!invasion && !waitForBird) {
				timer += Time.deltaTime;

				if (timer > neutralSeconds) {
					timer = 0;

					if (flowchart.GetFloatVariable ("Var") < 21) {
						waitForBird = true;
						UpdateEagleFlowchart ();
					}

				}
			}

			if (waitForBird) {
				bf.ChaseOn (true);
			} else {
				bf.ChaseOn (false);
			}

		}
	}

	void UpdateEagleFlowchart()
	{
		// A Var of 0 stays 0; any other value goes up by one, e.g. 3 becomes 4.
		float inv = flowchart.GetFloatVariable ("Var");

		if (inv != 0) {
			inv++;
			flowchart.SetFloatVariable ("Var", inv);
		}
	}

	public void DeactivateAllLevels()
	{
		for (int i = 0; i < transform.childCount; i++) {
			transform.GetChild (i).gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// -1 reuses the current level; any other value also becomes the stored level. Only that child
	/// is activated; the others keep their state.
	/// </summary>
	public void ActivateLevel(int l = -1)
	{
		
		if (l == -1) {
			l = level;
		} else {
			level = l;
		}

		transform.GetChild (l).gameObject.SetActive (true);

		invasion = true;
		waitForBird = false;

		hits.CenterTextUI ("Confirmed Enemy Invasion", string.Empty);

		if (jsonData == string.Empty) {
			UpdateEagleFlowchart ();
		}
	}

	bool IsLevelClear(int l)
	{
		// Clear when every active spawner in the level has standby of 0 or below and no children;
		// a level with no active spawners counts as clear.
		bool clear = true;

		Transform t = transform.GetChild (l);

		EnemyCampSpawner[] ss = t.GetComponentsInChildren<EnemyCampSpawner> ();

		for (int i = 0; i < ss.Length; i++)
		{
			if (ss [i].standby > 0) {
				clear = false;
				break;
			}
		}

		if (clear) {
			for (int i = 0; i < ss.Length; i++)
			{
				if (ss [i].transform.childCount > 0) {
					clear = false;
					break;
				}
			}
		}
		return clear;
	}

	public void ClearEnemyInvasion()
	{
		
		timer = 0;
		invasion = false;
		waitForBird = false;
		DeactivateAllLevels ();

		hits.CenterTextUI ("Clear Enemy Invasion", string.Empty);

		// The quiet period grows with the level just cleared: level 0 gives 300 seconds, level 2
		// gives 900.
		neutralSeconds = 300 * (level + 1);
		UpdateEagleFlowchart ();
	}

	public void SetNeutralSeconds(float f)
	{
		neutralSeconds = f;
	}

	public void WaitForBird(bool b)
	{
		waitForBird = b;
	}

	public void SetLevel(int i)
	{
		level = i;
	}

	public string SaveToJson()
	{
		EnemyCampData ecd = new EnemyCampData ();

		ecd.level = level;
		ecd.neutralSeconds = neutralSeconds;
		ecd.invasion = invasion;
		ecd.waitForBird = waitForBird;

		// Each spawner's standby and child count are saved in order, with its children's positions
		// appended to one flat list.
		if (invasion) {
			EnemyCampSpawner[] ss = transform.GetChild (level).GetComponentsInChildren<EnemyCampSpawner> ();

			for (int i = 0; i < ss.Length; i++)
			{
				int standby = ss [i].standby;
				int count = ss [i].transform.childCount;

				ecd.standbys.Add (standby);
				ecd.counts.Add (count);
				for (int j = 0; j < count; j++) {
					ecd.positions.Add (ss[i].transform.GetChild (j).position);
				}
				 
			}
		}


		string json = JsonUtility.ToJson (ecd);

		return json;
	}

	public void LoadFromJson(string json)
	{
		EnemyCampData ecd = JsonUtility.FromJson<EnemyCampData> (json);

		level = ecd.level;
		neutralSeconds = ecd.neutralSeconds;
		invasion = ecd.invasion;
		waitForBird = ecd.waitForBird;

		if (invasion) {
			// Start left every level inactive; ActivateLevel follows the load.
			EnemyCampSpawner[] ss = transform.GetChild (level).GetComponentsInChildren<EnemyCampSpawner> (true);

			for (int i = 0; i < ss.Length; i++)
			{
				// Camps present at save time are added back to standby, and their saved positions
				// are handed to the spawner below.
				ss[i].standby = ecd.standbys [i] + ecd.counts [i]; 

				// num is the offset of this spawner's slice in the flat list: with counts 2 and 3,
				// the second spawner reads positions 2 to 4. Spawners must come in the same order
				// as at save time.
				int num = 0;
				for (int k = 0; k < i; k++) {
					num += ecd.counts [k];
				}

				for (int j = 0; j < ecd.counts [i] ; j++) {
					ss[i].positions.Add(ecd.positions[j + num]);
				}
			}
		}
	}

}


public class EnemyCampData
{
	public int level;
	public float neutralSeconds;
	public bool invasion;
	public bool waitForBird;
	public List<int> standbys = new List<int> ();
	public List<int> counts = new List<int> ();
	public List<Vector3> positions = new List<Vector3> ();
}
