/*
 * Places a fixed set of scene objects at random spots on the Terrain around this spawner, or
 * restores them from saved JSON. FixedUpdate calls Spawn for each object that is not yet a child.
 * Spawn tries up to 1000 random points and keeps one that is far enough from earlier ones and
 * where four corner rays find ground; it then moves, parents and activates the object and adds a
 * map pin. When the static jsonData is set, FixedUpdate instead gathers the objects from
 * GameObjects and applies the saved poses. loaded keeps SaveToJson empty until every object is in
 * place.
 */
using System.Collections.Generic;
using UnityEngine;

public class HouseSpawner : MonoBehaviour {
	/// <summary>
	/// These are existing scene objects that get moved and activated, not copies; each is found
	/// later by its name.
	/// </summary>
	public GameObject[] objects;
    public bool playerHome;

    public float radius;
    public float minHeight;
    public float maxHeight;
    public float offsetY;

    private Vector3 spawnPosition;
    private MapController mapController;
    private GameObject player;
    private Hits hits;
    private bool loaded;

    /// <summary>
    /// Smallest gap in xz allowed between placed objects.
    /// </summary>
    public float distance = 100;
    private List<Vector2> listV2 = new List<Vector2>();

    void Start() {
        jsonData = string.Empty;
        mapController = GameObject.Find("UIs").GetComponent<MapController>();
        player = GameObject.FindGameObjectWithTag("Player");
        hits = GameObject.Find("Hits").GetComponent<Hits>();
    }

	void FixedUpdate () {
        // Runs again each step until every object is a child, so an object that failed all 1000
        // tries gets new tries later.
        if(jsonData == string.Empty && transform.childCount < objects.Length) {
            for (int i = 0; i < objects.Length; i++) {
                if (transform.Find(objects[i].name) == null) {
                    Spawn(i);
                }
            }
        }
        // SpawnAll must run first so that LoadFromJson can find the saved names among the
        // children.
        if(jsonData != string.Empty) {
            SpawnAll();
            LoadFromJson(jsonData);
        }
	}

    private bool Spawn(int i) {
        bool hit = false;
        GameObject go;
        int count = 0;
        // Each pass picks a point in a square of side 2 × radius around the spawner.
        while (count < 1000) {
            float xx, yy, zz;
            xx = transform.position.x + Random.Range(-radius, radius);
            yy = maxHeight;
            zz = transform.position.z + Random.Range(-radius, radius);
            Vector3 pos = new Vector3(xx, yy, zz);
            Ray ray = new Ray(pos, Vector3.down);
            RaycastHit rayHit;
            float height = maxHeight - minHeight;
            // The ray starts at maxHeight and reaches down to minHeight, so only ground between
            // the two counts.
            if (Physics.Raycast(ray, out rayHit, height, LayerMask.GetMask("Terrain"))) {
                if (EnoughDistance(xx, zz)) {
                    Vector3 spawnPosition = new Vector3(rayHit.point.x, rayHit.point.y + offsetY, rayHit.point.z);
                    Quaternion spawnRotation = Quaternion.Euler(0f, Random.Range(-180, 180), 0f);

                    // The pose is written onto the object before the checks because TransformPoint
                    // needs it; a failed try leaves the object at that pose.
                    Transform spawn = objects[i].transform;
                    spawn.position = spawnPosition;
                    spawn.rotation = spawnRotation;

                    // In local units, the front corners (x ±2, z 3) need terrain between the base
                    // and 0.4 above it. The back corners (z -3) allow terrain up to 2 above the
                    // base.
                    Vector3 pointA = spawn.TransformPoint(-2, 0.4f, 3);
                    ray = new Ray(pointA, Vector3.down);
                    if (Physics.Raycast(ray, out rayHit, 0.4f, LayerMask.GetMask("Terrain"))) {
                        Vector3 pointB = spawn.TransformPoint(2, 0.4f, 3);
                        ray = new Ray(pointB, Vector3.down);
                        if (Physics.Raycast(ray, out rayHit, 0.4f, LayerMask.GetMask("Terrain"))) {
                            Vector3 pointC = spawn.TransformPoint(-2, 2, -3);
                            ray = new Ray(pointC, Vector3.down);
                            if (Physics.Raycast(ray, out rayHit, 2f, LayerMask.GetMask("Terrain"))) {
                                Vector3 pointD = spawn.TransformPoint(2, 2, -3);
                                ray = new Ray(pointD, Vector3.down);
                                if (Physics.Raycast(ray, out rayHit, 2f, LayerMask.GetMask("Terrain"))) {
                                    // Stores the sampled xz, which equals the hit point's xz
                                    // because the ray is vertical.
                                    listV2.Add(new Vector2(xx, zz));
                                    go = objects[i];
                                    go.transform.position = spawnPosition;
                                    go.transform.rotation = spawnRotation;
                                    go.transform.parent = transform;
                                    go.name = objects[i].name;
                                    go.SetActive(true);
                                    if (playerHome && go.name == "Home") {
                                        // A point 5 up and 4 forward of Home. The player is placed
                                        // on the terrain surface at its xz.
                                        Vector3 homePos = go.transform.TransformPoint(0, 5, 4);
                                        float homeHeight = Terrain.activeTerrain.SampleHeight(homePos) + Terrain.activeTerrain.transform.position.y;
                                        player.transform.position = new Vector3(homePos.x, homeHeight, homePos.z);
                                        GameObject.Find("GameManager").GetComponent<GameManager>().isReadyForNewGame = true;
                                    }
                                    AddPin(go);
                                    // Setting count to 1000 ends the loop after count++.
                                    count = 1000;
                                    hit = true;
                                    // loaded becomes true on the spawn that brings the child count
                                    // up to objects.Length.
                                    if (transform.childCount >= objects.Length) {
                                        loaded = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            count++;
        }
        return hit;
    }

    /// <summary>
    /// Rejects a point closer than distance to any placed one. With distance 100, (60, 80) against
    /// (0, 0) is exactly 100 and passes.
    /// </summary>
    private bool EnoughDistance(float x, float z) {
        bool b = true;
        Vector2 v2 = new Vector2(x, z);
        if (listV2.Count > 0) {
            for (int i = 0; i < listV2.Count; i++) {
                float f = Vector2.Distance(v2, listV2[i]);
                if (f < distance) {
                    b = false;
                }
            }
        }
        return b;
    }

    /// <summary>
    /// The four named buildings pass their name as both texts; other objects pass an empty second
    /// text.
    /// </summary>
    private void AddPin(GameObject go) {
        if(go.name == "Home") { mapController.AddPin(go.transform, "Home", "Home"); }
        else if (go.name == "Blacksmith") { mapController.AddPin(go.transform, "Blacksmith", "Blacksmith"); }
        else if (go.name == "Alchemy") { mapController.AddPin(go.transform, "Alchemy", "Alchemy"); }
        else if (go.name == "Tavern") { mapController.AddPin(go.transform, "Tavern", "Tavern"); }
        else { mapController.AddPin(go.transform, go.name, string.Empty); }
    }

    /// <summary>
    /// Reparents each object found by name under GameObjects and pins it; names not found there are
    /// skipped.
    /// </summary>
    private void SpawnAll() {
        GameObject gameObjects = GameObject.Find("GameObjects");
        for (int i = 0; i < objects.Length; i++) {
            Transform t = gameObjects.transform.Find(objects[i].name);
            if (t != null) {
                t.SetParent(transform);
                AddPin(t.gameObject);
            }
        }
    }

    /// <summary>
    /// Returns an empty string until loaded. After that it writes one entry per child, in child
    /// order, with world position and Euler angles.
    /// </summary>
    public string SaveToJson() {
        string json = string.Empty;
        if (loaded) {
            HouseSpawnerData data = new HouseSpawnerData();
            for (int i = 0; i < transform.childCount; ++i) {
                Transform t = transform.GetChild(i);
                data.names.Add(t.name);
                data.positions.Add(t.position);
                data.rotations.Add(t.eulerAngles);
            }
            json = JsonUtility.ToJson(data);
        }
        return json;
    }

    /// <summary>
    /// Static so GameManager.LoadData can set it without a reference, a second after Start has
    /// cleared it. Non-empty triggers a restore on the next FixedUpdate.
    /// </summary>
    public static string jsonData = string.Empty;

    /// <summary>
    /// Reads the first objects.Length entries and expects each saved name to already be a child,
    /// which is why SpawnAll runs first. Clearing jsonData stops the restore from repeating on the
    /// next FixedUpdate.
    /// </summary>
    public void LoadFromJson(string json) {
        HouseSpawnerData data = JsonUtility.FromJson<HouseSpawnerData>(json);
        for (int i = 0; i < objects.Length; i++) {
            Transform t = transform.Find(data.names[i]);
            t.position = data.positions[i];
            t.rotation = Quaternion.Euler(data.rotations[i]);
            t.gameObject.SetActive(true);
        }
        jsonData = string.Empty;
        loaded = true;
    }
}

/// <summary>
/// The three lists are parallel: index i of each one describes the same child.
/// </summary>
class HouseSpawnerData {
    public List<string> names = new List<string>();

    public List<Vector3> positions = new List<Vector3>();
    public List<Vector3> rotations = new List<Vector3>();
}
