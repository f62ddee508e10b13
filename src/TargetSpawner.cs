/*
 * Spawns copies of random prefabs on the Terrain around a moving target, which is the player by
 * default. It runs on a timer with a percent chance per tick and keeps at most countLimit copies
 * as children. In limited mode each successful spawn uses one of totalLimit. Copies spawned around
 * the player get their OutOfPlayer component enabled.
 */
using UnityEngine;

public class TargetSpawner : MonoBehaviour {
    public Transform target;
    public GameObject[] objects;
    public bool unlimited;
    public int totalLimit;
    public int countLimit;
    public float radius;
    public float spawnRateSeconds;
    public int spawnRatePercent = 100;
    public float minHeight;
    public float maxHeight;
    public float offsetY;
    public bool randomScale;
    public int minRandom = 10;
    public int maxRandom = 10;

    private float timer;
    
    void Start () {
        // The player is looked up only when target is left unset.
        if(target == null) {
            target = GameObject.FindGameObjectWithTag("Player").transform;
        }
	}
	
	void FixedUpdate () {
        if (objects != null && objects.Length > 0) {
            if (unlimited) {
                timer += Time.deltaTime;
                if (timer > spawnRateSeconds) {
                    timer = 0f;
                    if (transform.childCount < countLimit) {
                        // Draws 0 to 99, so spawnRatePercent 100 always spawns and 25 spawns on a
                        // quarter of ticks. The timer resets either way.
                        int random = Random.Range(0, 100);
                        if (random < spawnRatePercent) { Spawn(); }
                    }
                }
            }
            if (!unlimited && totalLimit > 0) {
                timer += Time.deltaTime;
                if (timer > spawnRateSeconds) {
                    timer = 0f;
                    if (transform.childCount < countLimit) {
                        int random = Random.Range(0, 100);
                        if (random < spawnRatePercent) { Spawn(); }
                    }
                }
            }
        }
    }

    private void Spawn() {
        int i = Random.Range(0, objects.Length);
        
        float xx, yy, zz;
        // Centred on the target's current position, so spawns follow the target as it moves.
        xx = target.position.x + Random.Range(-radius, radius);
        yy = maxHeight;
        zz = target.position.z + Random.Range(-radius, radius);
        Vector3 pos = new Vector3(xx, yy, zz);
        Ray ray = new Ray(pos, Vector3.down);
        RaycastHit rayHit;
        float height = maxHeight - minHeight;
        if (Physics.Raycast(ray, out rayHit, height, LayerMask.GetMask("Terrain"))) {
            Vector3 spawnPosition = new Vector3(pos.x, rayHit.point.y + offsetY, pos.z);
            Quaternion spawnRotation = Quaternion.Euler(0f, Random.Range(-180, 180), 0f);

            GameObject go = Instantiate(objects[i], spawnPosition, spawnRotation);
            go.transform.SetParent(gameObject.transform);

            if (randomScale) {
                // Draws an integer from minRandom up to maxRandom minus one and divides it by 10.
                float scale = Random.Range(minRandom, maxRandom) / 10f;
                go.transform.localScale = new Vector3(scale, scale, scale);
            }

            if (!unlimited) {
                totalLimit--;
            }

            // When the target is tagged Player, each prefab must carry an OutOfPlayer component.
            if(target.tag == "Player") {
                go.GetComponent<OutOfPlayer>().enabled = true;
            }
        }
    }
}
