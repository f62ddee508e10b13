/*
 * Spawns copies of random prefabs at random Terrain points around this spawner on a timer, keeping
 * at most countLimit of them as children. In unlimited mode it spawns forever. Otherwise each
 * successful spawn uses up one of totalLimit, and spawning stops at zero.
 */
using UnityEngine;

public class ObjectSpawner : MonoBehaviour {
    public GameObject[] objects;
    public bool unlimited;
    public int totalLimit;
    public int countLimit;
    public float radius;
    public float rate;
    public float minHeight;
    public float maxHeight;
    public float offsetY;
    public bool randomScale;
    public int minRandom = 10;
    public int maxRandom = 10;

    private float timer;
   
    void FixedUpdate () {
        if (objects != null && objects.Length > 0) {
            if (unlimited) {
                timer += Time.deltaTime;
                // The timer resets even when the cap blocks a spawn, so the next try waits another
                // full rate.
                if (timer > rate) {
                    timer = 0f;
                    if (transform.childCount < countLimit) {
                        Spawn();
                    }
                }
            }
            if (!unlimited && totalLimit > 0) {
                timer += Time.deltaTime;
                if (timer > rate) {
                    timer = 0f;
                    if (transform.childCount < countLimit) {
                        Spawn();
                    }
                }
            }
        }
    }

    private void Spawn() {
        int i = Random.Range(0, objects.Length);

        float xx, yy, zz;
        xx = transform.position.x + Random.Range(-radius, radius);
        yy = maxHeight;
        zz = transform.position.z + Random.Range(-radius, radius);
        Vector3 pos = new Vector3(xx, yy, zz);
        Ray ray = new Ray(pos, Vector3.down);
        RaycastHit rayHit;
        float height = maxHeight - minHeight;
        if (Physics.Raycast(ray, out rayHit, height, LayerMask.GetMask("Terrain"))) {
            // Keeps the sampled xz and raises the hit height by offsetY. A missed ray spawns
            // nothing and uses none of totalLimit.
            Vector3 spawnPosition = new Vector3(pos.x, rayHit.point.y + offsetY, pos.z);
            Quaternion spawnRotation = Quaternion.Euler(0f, Random.Range(-180, 180), 0f);

            GameObject go = Instantiate(objects[i], spawnPosition, spawnRotation);
            go.transform.SetParent(gameObject.transform);

            if (randomScale) {
                // Integer Range excludes the maximum. The defaults 10 and 10 give scale 1, while 5
                // and 15 give 0.5 to 1.4.
                float scale = Random.Range(minRandom, maxRandom)/10f;
                go.transform.localScale = new Vector3(scale, scale, scale);
            }

            if (!unlimited) {
                totalLimit--;
            }
        }
    }
}
