/*
 * Every 3 s measures how far the NPC has strayed from startPosition; while that exceeds radius,
 * each step aims the agent at a random navmesh point near the midpoint back toward the start.
 */
using UnityEngine;
using UnityEngine.AI;

public class NPCRange : MonoBehaviour {
	
	public float radius = 50;
	public Vector3 startPosition;
	NPC npc;
	float timer = 0;
	float dist = 0;

	void Start () {
		npc = GetComponent<NPC>();
		startPosition = transform.position;
	}
	
	void FixedUpdate () {
		
		timer += Time.deltaTime;
		if (timer > 3) {
			timer = 0;
			dist = Vector3.Distance (transform.position, startPosition);
		}
		
		if (dist > radius) {
			
			Vector3 center = Vector3.Lerp (transform.position, startPosition, 0.5f);
			Vector3 point;
			if (RandomPoint (center, 3, out point)) {
				if(npc.nav.enabled)
					npc.nav.SetDestination (point);
			}
			
		}
		
	}
	
	bool RandomPoint(Vector3 center, float range, out Vector3 result) {
		// Up to 30 tries, each sampled within 1 unit of the navmesh; non-swimmers reject points at
		// or below Player.waterHeight, and on failure no destination is set.
		for (int i = 0; i < 30; i++) {
			Vector3 random = center + Random.insideUnitSphere * range;
			NavMeshHit hit;
			if (NavMesh.SamplePosition (random, out hit, 1.0f, NavMesh.AllAreas)) {
				if (npc.swim) {
					result = hit.position;
					return true;
				} else {
					if (!npc.swim) {
						if (hit.position.y > Player.waterHeight) {
							result = hit.position;
							return true;
						}
					}
				}
			}
		}
		result = Vector3.zero;
		return false;
	}
}
