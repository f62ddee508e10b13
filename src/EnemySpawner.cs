/*
 * Every rate seconds, spawns a random enemy prefab at a random spot on the terrain within radius
 * of this object and parents it here, so childCount caps how many are alive; in limited mode
 * totalLimit also counts down each spawn.
 */
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{
	public GameObject[] enemies;
	public bool unlimited;
	public int totalLimit; // total limit
	public int countLimit; // count limit
	public float radius, rate;
	private float timer;

	void Start()
    {
		// The spawner's own mesh only marks its spot and is hidden.
		GetComponent<Renderer>().enabled = false;
	}

	void FixedUpdate()
	{
		if (unlimited)
		{
			timer += Time.deltaTime;
			if (timer > rate)
			{
				timer = 0.0f;
				if (this.gameObject.transform.childCount < countLimit) { Spawn(); }
			}
		}
		if (!unlimited && totalLimit > 0)
		{
			timer += Time.deltaTime;
			if (timer > rate)
			{
				timer = 0.0f;
				if (this.gameObject.transform.childCount < countLimit) { Spawn(); }
			}
		}
	}
	void Spawn()
	{
		float x, y, z;
		x = this.gameObject.transform.position.x + Random.Range(-radius, radius);
		y = this.gameObject.transform.position.y + radius;
		z = this.gameObject.transform.position.z + Random.Range(-radius, radius);
		Vector3 v = new Vector3(x, y, z);
		// SampleHeight is relative to the terrain, so the terrain's y is added to place the enemy
		// on the surface.
		float h = Terrain.activeTerrain.SampleHeight(v) + Terrain.activeTerrain.transform.position.y;
		v = new Vector3(x, h, z);
		int i = Random.Range(0, enemies.Length);
		GameObject enemy = Instantiate(enemies[i], v, enemies[i].transform.rotation);
		enemy.transform.SetParent(this.gameObject.transform);
		if (!unlimited) { totalLimit--; }
	}
}
