/*
 * Places one boat house near the kept dock, or restores it from saved JSON. Each physics step with
 * no pending JSON and no child, Spawn tries one random spot around DockSpawner.firstDock, but only
 * once DockSpawner's standby is below 1. A failed try leaves no child, so the next step tries
 * again while the search range widens. The placed house becomes this object's child, which ends
 * the tries and is what SaveToJson reads.
 */
using UnityEngine;

public class BoatHouseSpawner : MonoBehaviour {

	public GameObject boatHouse;
	/// <summary>
	/// Half-width of the square searched around firstDock; grows by one for each second spent
	/// without a house.
	/// </summary>
	int range=20;

	DockSpawner ds;
	MapController mc;

	GameObject house, dock, boat;
	Hits hits;
	bool loaded;
	float timer;

	/// <summary>
	/// A non-empty value makes the next FixedUpdate load from it instead of spawning; Start resets
	/// it to empty.
	/// </summary>
	public static string jsonData = string.Empty;

	// Use this for initialization
	void Start () {
		
		jsonData = string.Empty;

		ds = GameObject.Find ("DockSpawner").GetComponent<DockSpawner>();
		mc = GameObject.Find ("UIs").GetComponent<MapController>();
		hits = GameObject.Find ("Hits").GetComponent<Hits>();
	}
	
	void FixedUpdate () {

		if (jsonData == string.Empty) {
			if (transform.childCount < 1) {
				Spawn ();

				timer += Time.deltaTime;

				if (timer > 1) {
					timer = 0;
					range++;
				}
			}
		
		} else {
			LoadFromJson (jsonData);
		}
	}

	void Spawn()
	{
		if (ds.standby < 1)
		{
			// Both bounds are ints, so the integer overload excludes the upper one: with range 20
			// the offset runs from -20 to 19.
			float x = ds.firstDock.x + Random.Range (-range, range);
			float z = ds.firstDock.z + Random.Range (-range, range);

			if (Terrain.activeTerrain.isActiveAndEnabled)
			{	
				


				float height = Terrain.activeTerrain.SampleHeight (new Vector3 (x, 0, z)) + Terrain.activeTerrain.transform.position.y;
				// Only terrain between 50.5 and 65 world units high is accepted; any other spot is
				// dropped for this step.
				if (height > 50.5f && height < 65)
				{
					Vector3 spawnPos = new Vector3 (x, height, z);

					Quaternion rot = Quaternion.Euler (0, Random.Range (-180, 180), 0);

					Transform bh = boatHouse.transform;
					bh.position = spawnPos;
					bh.rotation = rot;

					Vector3 pivotDown = bh.TransformPoint (0, 0.5f, 3);
					Ray r = new Ray (pivotDown, Vector3.down);
					RaycastHit hit;

					// In the house's own space, the first ray needs terrain within 0.5 above the
					// base at the front (3 forward), and the second needs terrain between 0.2 and
					// 10 above the base at the back (3 back), so the back is set into rising
					// ground.
					if (Physics.Raycast (r, out hit, 0.5f, LayerMask.GetMask ("Terrain")))
					{
						Vector3 pivotUp = bh.TransformPoint (0, 10, -3);
						r = new Ray (pivotUp, Vector3.down);

						if (Physics.Raycast (r, out hit, 9.8f, LayerMask.GetMask ("Terrain")))
						{
							spawnPos = new Vector3 (spawnPos.x, spawnPos.y, spawnPos.z);

							GameObject h = boatHouse;

							h.transform.position = spawnPos;
							h.transform.rotation = rot;

							// Parenting makes childCount 1, which stops further Spawn calls.
							h.transform.parent = transform;
							h.name = boatHouse.name; 

							mc.AddPin (h.transform, h.name, string.Empty);

							h.SetActive (true);

							Transform bo = h.transform.Find("Boat");
							// Boat goes on the -4.5 side when the terrain there is above 50.5,
							// else on the +4.5 side; its height is sampled on its side.
							float boH = Terrain.activeTerrain.SampleHeight (h.transform.TransformPoint (-4.5f, 0, 0) ) + Terrain.activeTerrain.transform.position.y;
							if(boH > 50.5f)
							{
								bo.position = h.transform.TransformPoint (-4.5f, 0, 0);
							}
							else
							{
								bo.position = h.transform.TransformPoint (4.5f, 0, 0);
								boH = Terrain.activeTerrain.SampleHeight (bo.position) + Terrain.activeTerrain.transform.position.y;
							}

							bo.position = new Vector3(bo.transform.position.x, boH-.5f,  bo.transform.position.z);


							loaded = true;
						}
					}
				}
			}
		}
	}

	public string SaveToJson()
	{
		// Stays empty until a house was placed or loaded and is a child; only the first child's
		// world position and Euler angles are written.
		string json = string.Empty;
		if (loaded)
		{
			BoatHouseSpawnerData data = new BoatHouseSpawnerData ();

			if (transform.childCount > 0)
			{
				Transform h = transform.GetChild (0);

				data.position = h.position;
				data.rotation = h.eulerAngles;
				json = JsonUtility.ToJson (data);
			}
		}
		return json;
	}


	public void LoadFromJson(string json)
	{
		// Cleared first so FixedUpdate does not load the same data again; standby 0 stops
		// DockSpawner from adding candidate docks.
		jsonData = string.Empty;
		ds.standby = 0;

		// Children go, except the placed house, which is reused below.
		for (int i = 0; i < transform.childCount; i++)
		{
			if (transform.GetChild (i).name != "Boat House") Destroy (transform.GetChild (i).gameObject);
		}

		BoatHouseSpawnerData data = JsonUtility.FromJson<BoatHouseSpawnerData> (json);

		GameObject h;

		// Destroy takes effect at the end of the frame, and the loop above keeps the house anyway,
		// so it is still found here; when absent, the boatHouse object itself is parented and
		// reused, not copied.
		Transform hInScene = transform.Find ("Boat House");

		if (hInScene == null)
		{
			h = boatHouse;
			h.transform.SetParent (transform);
		}
		else
		{
			h = hInScene.gameObject;
		}

		h.SetActive (true);

		// The fixed name lets a later load find and reuse this house.
		h.name = "Boat House";

		h.transform.position = data.position;
		h.transform.rotation = Quaternion.Euler (data.rotation);

		mc.AddPin (h.transform, h.name, string.Empty);

		loaded = true;
	}
}

class BoatHouseSpawnerData
{
	public int activity;
	public Vector3 position;
	public Vector3 rotation;
}
