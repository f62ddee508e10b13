/*
 * Spawns and restores goblin camps for the GoblinCampManager on the same object. FixedUpdate
 * spawns while standby is positive and no saved JSON is pending, and passes a pending jsonData
 * string to LoadFromJson. Spawn finds a terrain spot with less than 35 degrees of slope. SpawnCamp
 * builds the center and its map pin, then a ring of tents drawn at random from the enabled entries
 * of tents. SaveToJson and LoadFromJson carry the manager's counters, this spawner's settings and,
 * during an invasion, the camp positions through a GoblinSpawnerData record.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GoblinCampManager.cs called this script
/// </summary>
public class GoblinCampSpawner : MonoBehaviour {
    /// <summary>
    /// Static, so one value is shared by every instance; a non-empty value makes the next
    /// FixedUpdate load from it instead of spawning.
    /// </summary>
    public static string jsonData = string.Empty;

    public GameObject center;
    public GameObject[] tents;
    /// <summary>
    /// Parallel to tents: GetActiveTent only picks tents[i] where activeTents[i] is true.
    /// </summary>
    public bool[] activeTents;
    public int numTents;
    /// <summary>
    /// Recomputed as numTents + 2 in Spawn and on load, so e.g. 4 tents sit on a ring of radius 6.
    /// </summary>
    public float circleRadius;

    [Header("StopSpawn")]
    public int standby;

    [Header("Spawn Setting")]
    public float rateSeconds = 0.1f;
    public int countLimit;
    public float radius;
    public float minHeight = 50f;
    public float maxHeight = 100f;
    public float offsetY;

    float timer;
    /// <summary>
    /// Prefab chosen for the current ring slot by GetActiveTent.
    /// </summary>
    GameObject tent;

    MapController mapController;
    GoblinCampManager manager;

    [Header("Positions")]
    public List<Vector3> positions = new List<Vector3>();

    /// <summary>
    /// Start is called before the first frame update
    /// </summary>
    void Start() {
        mapController = GameObject.Find("UIs").GetComponent<MapController>();

        manager = GetComponent<GoblinCampManager>();
    }

    /// <summary>
    /// Update is called every fixed framerate frame
    /// </summary>
    void FixedUpdate() {
        // Spawning pauses while a load is pending, so restored camps are not mixed with new ones.
        if (jsonData == string.Empty && standby > 0) {
            timer += Time.deltaTime;
            if (timer > rateSeconds) {
                timer = 0;
                if (transform.childCount < countLimit) {
                    Spawn();
                }
            }
        }

        if (jsonData != string.Empty)
            LoadFromJson(jsonData);
    }

    void Spawn() {
        // A bigger ring for more tents keeps the spacing between neighbours similar.
        circleRadius = numTents + 2;

        float x, y, z;
        x = transform.position.x + Random.Range(-radius, radius);
        y = maxHeight;
        z = transform.position.z + Random.Range(-radius, radius);
        Ray ray = new Ray(new Vector3(x, y, z), Vector3.down);

        RaycastHit hit;
        float dist = maxHeight - minHeight;
        int terrainMask = LayerMask.GetMask("Terrain");
        if (Physics.Raycast(ray, out hit, dist, terrainMask)) {
            Vector3 point;
            point = new Vector3(hit.point.x, hit.point.y+offsetY, hit.point.z);

            // If this spot is available to build a camp...
            if (GetSlope(point) < 35f) {
                SpawnCamp(point);
            }
        }
    }

    /// <summary>
    /// newCamp = false is used when rebuilding saved camps, so restoring does not use up standby.
    /// </summary>
    void SpawnCamp(Vector3 centerP, bool newCamp = true) {
        float x, y, z;
        float dist = maxHeight - minHeight;
        int terrainMask;

        // Spawn the center!
        Quaternion rot = Quaternion.Euler(0, Random.Range(-180, 180), 0);
        GameObject center = Instantiate(this.center, centerP, rot, transform);
        center.name = "Goblin's Camp";
        // The pin is added straight away, because saved camps are rebuilt at their positions
        // rather than moved later.
        mapController.AddPin(center.transform, string.Empty, "Fire");

        // Spawn tents!
        for (int i = 0; i < numTents; i++) {
            // Each slot draws its own type, so one camp can mix tent kinds.
            tent = GetActiveTent();
            // With numTents = 5 the slots sit at 0, 72, 144, 216 and 288 degrees.
            float angle = 360f / numTents * i;

            x = centerP.x + circleRadius * Mathf.Cos(angle * Mathf.Deg2Rad);
            y = maxHeight;
            z = centerP.z + circleRadius * Mathf.Sin(angle * Mathf.Deg2Rad);
            Ray ray = new Ray(new Vector3(x, maxHeight, z), Vector3.down);

            RaycastHit hit;
            terrainMask = LayerMask.GetMask("Terrain");
            if (Physics.Raycast(ray, out hit, dist, terrainMask)) {
                Vector3 newPos;
                newPos = new Vector3(hit.point.x, hit.point.y + offsetY, hit.point.z);
                Quaternion newRot = Quaternion.Euler(-90f, Random.Range(-180, 180), 0);

                GameObject tent = Instantiate(this.tent, newPos, newRot, center.transform);
                // Overrides the random yaw with a -90 x tilt and a z turn of 360 - angle, so
                // facing follows the slot.
                tent.transform.rotation = Quaternion.Euler(-90, 0, 360 - angle);
            }
        }

        // Saved camps skip this, so the loaded standby stays as stored.
        if (newCamp) {
            standby -= 1;   // Reduce the count!
        }
    }

    float GetSlope(Vector3 position) {
        float slope = 90f;
        Ray ray = new Ray(position, Vector3.down);

        RaycastHit hit;
        int terrainMask = LayerMask.GetMask("Terrain");
        if (Physics.Raycast(ray, out hit, 5f, terrainMask)) {
            slope = Vector3.Angle(hit.normal, Vector3.up);
        }

        return slope;
    }

    /// <summary>
    /// Gathers the indices of enabled slots and picks one uniformly; with activeTents {true, false,
    /// true}, tents[0] and tents[2] each have half the chance.
    /// </summary>
    GameObject GetActiveTent() {
        List<int> index = new List<int>();

        for (int i=0; i<tents.Length; i++) {
            if (activeTents[i]) {
                index.Add(i);
            }
        }

        int rand = Random.Range(0, index.Count);
        return tents[index[rand]];
    }

    // !!!!!!!!!!!!!!! For SaveGameController use !!!!!!!!!!!!!!!
    public string SaveToJson() {
        string json = string.Empty;

        GoblinSpawnerData data = new GoblinSpawnerData();
        data.neutralSeconds = manager.neutralSeconds;
        data.invasion = manager.invasion;
        data.waitForBird = manager.waitForBird;
        data.destroyedCamps = manager.destroyedCamps;
        data.clearedInvasions = manager.clearedInvasions;
        data.standby = standby;
        data.countLimit = countLimit;
        data.numTents = numTents;
        // Stores the activeTents array itself in the record; it is copied out when the record
        // becomes JSON.
        data.activeTents = activeTents;

        // Positions are saved only during an invasion and are the camp centers' positions; tents
        // are rebuilt on load rather than stored.
        if(manager.invasion) {
            for (int i = 0; i < transform.childCount; i++) {
                data.positions.Add( transform.GetChild(i).position );
            }
        }

        json = JsonUtility.ToJson(data);
        return json;
    }

    public void LoadFromJson(string json) {
        // Cleared first so FixedUpdate does not load the same data again.
        jsonData = string.Empty;

        GoblinSpawnerData data = JsonUtility.FromJson<GoblinSpawnerData>(json);
        manager.neutralSeconds = data.neutralSeconds;
        manager.invasion = data.invasion;
        manager.waitForBird = data.waitForBird;
        manager.destroyedCamps = data.destroyedCamps;
        manager.clearedInvasions = data.clearedInvasions;
        // Sends the restored counters to the bird right away.
        manager.SetIntsToBirdFriend();
        standby = data.standby;
        countLimit = data.countLimit;
        // Saves made before the tents were saved hold no tent count: the scene's tents stay.
        if (data.numTents > 0) {
            numTents = data.numTents;
            circleRadius = numTents + 2;
            activeTents = data.activeTents;
        }

        // Camps already in the scene are destroyed and each saved position is rebuilt with fresh
        // random tents; Destroy takes effect at the end of the frame, so the child loop sees a
        // stable count.
        if (manager.invasion && data.positions.Count > 0) {
            for(int i=0; i<transform.childCount; i++) {
                Destroy(transform.GetChild(i).gameObject);
            }
            
            for (int i=0; i<data.positions.Count; i++) {
                SpawnCamp(data.positions[i], false);
            }
        }
    }
}
