/*
 * Drops camps of tents onto terrain around this object at a steady rate. FixedUpdate adds up time,
 * and each time rateSeconds passes with fewer than countLimit children it calls Spawn. Spawn casts
 * a ray down onto the Terrain layer at a random spot within radius and keeps the spot only if
 * GetSlope reports under 30 degrees. It then parents a center object to this spawner and rings it
 * with tents, each placed by its own raycast. In unlimited mode spawning goes on without end;
 * otherwise each placed camp uses up one standby, and the camp gets its map pin either at once or
 * after LoadPosition moves it to the next queued position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyCampSpawner : MonoBehaviour {
    /// <summary>
    /// center becomes the parent of each camp; tentSmall fills every ring slot except the last,
    /// which uses tentBig when it is assigned.
    /// </summary>
    public GameObject center, tentSmall, tentBig;
    public int numTents;
    /// <summary>
    /// Distance in world units from the camp's center point to each tent in the ring.
    /// </summary>
    public float circleRadius;
    /// <summary>
    /// When true, spawning ignores standby and never lowers it.
    /// </summary>
    public bool unlimited;

    [Header("StopSpawn")]
    public int standby;

    [Header("Spawn Setting")]
    public float rateSeconds = 0.1f;
    /// <summary>
    /// Compared against this transform's direct children, which are the camp centers, because tents
    /// are parented to the centers.
    /// </summary>
    public int countLimit;
    public float radius;
    /// <summary>
    /// Rays start at maxHeight and reach down maxHeight - minHeight, so with the defaults 100 and
    /// 50 only terrain between heights 50 and 100 can be hit.
    /// </summary>
    public float minHeight = 50f;
    public float maxHeight = 100f;
    /// <summary>
    /// Added to each hit point's y before the center or a tent is placed there.
    /// </summary>
    public float offsetY;

    float timer;
    MapController mapController;

    [Header("Positions")]
    public List<Vector3> positions = new List<Vector3>();

    /// <summary>
    /// Start is called before the first frame update
    /// </summary>
    void Start() {
        mapController = GameObject.Find("UIs").GetComponent<MapController>();
    }

    /// <summary>
    /// Update is called every fixed framerate frame
    /// </summary>
    void FixedUpdate() {
        if (unlimited) {
            timer += Time.deltaTime;
            if (timer > rateSeconds) {
                timer = 0;
                // The limit is checked only after the interval has elapsed, so a full spawner
                // spends each interval without spawning.
                if (transform.childCount < countLimit) {
                    Spawn();
                }
            }
        }

        // Same timed step as above, but gated on standby, so it stops once the planned number of
        // camps is placed.
        if (!unlimited && standby > 0) {
            timer += Time.deltaTime;
            if (timer > rateSeconds) {
                timer = 0;
                if (transform.childCount < countLimit) {
                    Spawn();
                }
            }
        }
    }

    void Spawn() {
        float x, y, z;
        // Offsets are uniform on each axis, so spots fall in a square of side 2 * radius rather
        // than a circle.
        x = transform.position.x + Random.Range(-radius, radius);
        y = maxHeight;
        z = transform.position.z + Random.Range(-radius, radius);
        Ray ray = new Ray(new Vector3(x, y, z), Vector3.down);

        RaycastHit hit;
        float dist = maxHeight - minHeight;
        int terrainMask = LayerMask.GetMask("Terrain");
        // No hit within dist means no camp this attempt; nothing else changes.
        if (Physics.Raycast(ray, out hit, dist, terrainMask)) {
            Vector3 point;
            point = new Vector3(hit.point.x, hit.point.y + offsetY, hit.point.z);

            // If this spot is available to build a camp...
            if (GetSlope(point) < 30f) {
                // Spawn the center!
                Quaternion rot = Quaternion.Euler(0, Random.Range(-180, 180), 0);
                // Parented to this spawner, so each camp adds one to childCount.
                GameObject newCenter = Instantiate(center, point, rot, transform);
                newCenter.name = "Goblin's Camp";
                // Removes the object named "Heat Particles" under the center's first child.
                Destroy(newCenter.transform.GetChild(0).Find("Heat Particles").gameObject);

                // Spawn tents!
                for (int i = 0; i < numTents; i++) {
                    // Tents are spaced evenly around the circle; with numTents = 4 the angles are
                    // 0, 90, 180 and 270 degrees.
                    float angle = 360f / numTents * i;

                    // Cos and sin of the angle place the slot on a circle of circleRadius around
                    // the center in the x–z plane.
                    x = point.x + circleRadius * Mathf.Cos(angle * Mathf.Deg2Rad);
                    y = maxHeight;
                    z = point.z + circleRadius * Mathf.Sin(angle * Mathf.Deg2Rad);
                    ray = new Ray(new Vector3(x, maxHeight, z), Vector3.down);

                    terrainMask = LayerMask.GetMask("Terrain");
                    // A slot whose ray misses terrain is skipped, leaving a gap in the ring
                    // without shifting the other tents.
                    if (Physics.Raycast(ray, out hit, dist, terrainMask)) {
                        Vector3 newPos;
                        newPos = new Vector3(hit.point.x, hit.point.y + offsetY, hit.point.z);
                        Quaternion newRot = Quaternion.Euler(-90f, Random.Range(-180, 180), 0);

                        GameObject tent;
                        // Only the final slot (i = numTents - 1) can become the big tent.
                        if (i < numTents - 1) tent = Instantiate(tentSmall, newPos, newRot, newCenter.transform);
                        else {
                            if (tentBig == null) tent = Instantiate(tentSmall, newPos, newRot, newCenter.transform);
                            else tent = Instantiate(tentBig, newPos, newRot, newCenter.transform);
                        }
                        // This replaces the random yaw given at Instantiate with a fixed -90 x
                        // tilt and a z turn of 360 - angle, so each tent's facing follows its
                        // place in the ring.
                        tent.transform.rotation = Quaternion.Euler(-90, 0, 360 - angle);
                    }
                }

                // If not unlimited mode...
                if (!unlimited) {
                    // Counted only after the center is placed; failed attempts cost nothing.
                    standby -= 1;   // Reduce the count!
                }

                // In case you load the playing data or not...
                if (positions.Count > 0) {
                    // The pin is added by LoadPosition after the move, so it follows the restored
                    // position.
                    StartCoroutine("LoadPosition", newCenter);
                }
                else {
                    mapController.AddPin(newCenter.transform, string.Empty, "Fire");
                }
            }
        }
    }

    /// <summary>
    /// positions[0] is taken at once, so camps and positions pair up in spawn order; the move and
    /// the terrain snap run after a 0.3 s wait.
    /// </summary>
    IEnumerator LoadPosition(GameObject go) {
        Vector3 position = positions[0];
        positions.RemoveAt(0);
        yield return new WaitForSeconds(0.3f);
        go.transform.position = position;

        // Tents
        for (int i = 0; i < go.transform.childCount; i++) {
            // Only the children are snapped here; the center keeps the saved position's height.
            Vector3 pos = go.transform.GetChild(i).position;

            // SampleHeight is relative to the terrain's origin, so the terrain's world y is added
            // to get a world height.
            float newY = Terrain.activeTerrain.SampleHeight(pos) + Terrain.activeTerrain.transform.position.y;
            go.transform.GetChild(i).position = new Vector3(pos.x, newY, pos.z);
        }

        mapController.AddPin(go.transform, string.Empty, "Fire");
    }

    float GetSlope(Vector3 position) {
        // A miss keeps 90 degrees, which fails the 30 degree check, so a spot counts as flat only
        // if terrain lies within 5 units below it.
        float slope = 90f;
        Ray ray = new Ray(position, Vector3.down);

        RaycastHit hit;
        int terrainMask = LayerMask.GetMask("Terrain");
        if (Physics.Raycast(ray, out hit, 5f, terrainMask)) {
            // Angle between the surface normal and straight up: 0 on flat ground, rising with
            // steepness.
            slope = Vector3.Angle(hit.normal, Vector3.up);
        }

        return slope;
    }
}
