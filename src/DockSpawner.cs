/*
 * Searches for a shore spot for one dock and keeps it. While standby is above 0, a candidate copy
 * of the dock prefab is added every rate seconds, up to 10 at once, and every step each candidate
 * casts a ray forward. The first whose ray meets terrain is kept, all other children are
 * destroyed, and the point ahead of it becomes firstDock for BoatHouseSpawner. Candidates that
 * never meet terrain turn in place and are removed after a full circle.
 */
using UnityEngine;
using System.Collections.Generic;


public class DockSpawner : MonoBehaviour
{

	public GameObject dock;
	/// <summary>
	/// Set 15 units ahead of the kept dock along its local z; BoatHouseSpawner searches around this
	/// point.
	/// </summary>
	public Vector3 firstDock;
	public List<GameObject> list = new List<GameObject>();
	/// <summary>
	/// Degrees each candidate has turned, at the same index as its dock in list.
	/// </summary>
	public List<float> angles = new List<float>();

	public float radius, rate, waterHeight, offsetY;

	/// <summary>
	/// Docks still to be found; above 0 keeps the search running, and BoatHouseSpawner waits until
	/// it is below 1.
	/// </summary>
	public int standby = 1;

	public static string jsonData = string.Empty;

	MapController mc;

	float timer;
	bool loaded;

	void Start()
	{
		jsonData = string.Empty;
		mc = GameObject.Find ("UIs").GetComponent<MapController> ();
	}

	void FixedUpdate()
	{
		
		if (jsonData == string.Empty) {

			if (dock != null) {

				if (standby > 0) {

					timer += Time.deltaTime;

					if (timer > rate) {

						timer = 0;

						if (list.Count < 10) {

							Spawn ();

						}
					}
				}

				if (list != null && list.Count > 0) {

					for (int i = 0; i < list.Count; i++) {
						RaycastSlerp (list [i].transform, i);
					}

				}
			}
		} else {
			
			LoadFromJson (jsonData);
		}
	
	}

	void Spawn()
	{
		float x = transform.position.x + UnityEngine.Random.Range(-radius, radius);
		// The ray starts half a unit under the water level and is 1 unit long, so a candidate is
		// made only where terrain lies 0.5 to 1.5 units below the water level.
		float y = waterHeight - 0.5f ;
		float z = transform.position.z + UnityEngine.Random.Range(-radius, radius);

		Vector3 targetPosition = new Vector3(x, y, z);

			Ray r = new Ray (targetPosition, Vector3.down);
			RaycastHit hit;

		if (Physics.Raycast (r, out hit, 1, LayerMask.GetMask ("Terrain"))) {

			// The dock itself is raised to half a unit above the water, always facing yaw 180.
			Vector3 spawnPos = new Vector3(targetPosition.x, waterHeight + 0.5f, targetPosition.z);
			Quaternion rot = Quaternion.Euler(0, 180, 0);

			Transform d = dock.transform;

			d.position = spawnPos;
			d.rotation = rot;

			GameObject _newDock = Instantiate(dock, spawnPos ,rot);

			_newDock.transform.SetParent(gameObject.transform);

			list.Add (_newDock);

			angles.Add (0);
		}
	}

	void RaycastSlerp(Transform t, int i)
	{
		Vector3 pos = new Vector3 (t.position.x, t.position.y , t.position.z);
		Vector3 target = t.TransformPoint (0, 0, 1) - pos;

		Ray r = new Ray (pos, target);
		RaycastHit hit;

		// 6 units along the dock's local forward; a hit means the dock's front reaches land.
		if (Physics.Raycast (r, out hit, 6, LayerMask.GetMask ("Terrain")))
		{
			list.Remove (t.gameObject);
			mc.AddPin (t, string.Empty ,"Dock");

			t.gameObject.tag = "dock";
			t.gameObject.SetActive (true);
			standby--;

			firstDock = t.TransformPoint (0, 0, 15);

			// Destroy is deferred to the end of the frame, so child indices stay stable here;
			// replacing list afterwards also ends the loop in FixedUpdate, since the new list is
			// empty.
			for (int j = 0; j < transform.childCount; j++)
			{
				if ( transform.GetChild (j) != t )
				{
					GameObject child = transform.GetChild (j).gameObject;
					list.Remove (child);
					Destroy (child);
				}
			}
			list = new List<GameObject> ();
			angles = new List<float> ();

			loaded = true;
		}
		else
		{
			Rotate360 (t, i);
		}
	}

	void Rotate360(Transform t, int i)
	{
		// Each step turns the dock 15 degrees; the dock is removed after 24 steps, a full turn.
		t.rotation = Quaternion.Euler (t.rotation.eulerAngles.x, t.rotation.eulerAngles.y - 15, t.rotation.eulerAngles.z );

		angles [i] += 15;

		if (angles [i] >= 360) {
			list.Remove (t.gameObject);
			angles.RemoveAt (i);
			Destroy (t.gameObject);
		}
	}

	public string SaveToJson()
	{
		string json = string.Empty;
		if (loaded)
		{
			DockSpawnerData data = new DockSpawnerData ();

			// Each child is written at the same index in all three lists.
			for (int i = 0; i < transform.childCount; i++)
			{
				Transform d = transform.GetChild (i);

				data.names.Add (d.name);
				data.positions.Add (d.position);
				data.rotations.Add (d.eulerAngles);

			}
			json = JsonUtility.ToJson (data);
		}
		return json;
	}


	/// <summary>
	/// Rebuilds every saved dock from the prefab in place of the docks spawned so far, marks the
	/// placement done, then clears the pending string so loading happens once.
	/// </summary>
	public void LoadFromJson(string json)
	{
		standby = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			mc.RemovePin (transform.GetChild (i));
			Destroy (transform.GetChild (i).gameObject);
		}
		list = new List<GameObject> ();
		angles = new List<float> ();

		DockSpawnerData data = JsonUtility.FromJson<DockSpawnerData> (json);

		for (int i = 0; i < data.names.Count; i++)
		{
			GameObject d = Instantiate (dock, data.positions[i], Quaternion.Euler(data.rotations[i]), transform );
			d.name = data.names [i];
			// Each saved dock overwrites firstDock, so the last one in the saved list decides
			// where the boat house searches.
			firstDock = d.transform.TransformPoint (0, 0, 15);

			d.SetActive (true);
			mc.AddPin (d.transform, string.Empty ,"Dock");
		}

		jsonData = string.Empty;
		loaded = true;
	}
}

class DockSpawnerData
{
	public List<string> names = new List<string> ();
	public List<Vector3> positions = new List<Vector3> ();
	public List<Vector3> rotations = new List<Vector3> ();
}
