/*
 * Every updateSeconds measures the distance to the player on the ground plane, ignoring height,
 * and destroys this object when destroy is set and that distance exceeds range.
 */
using UnityEngine;
using UnityEngine.AI;

public class OutOfPlayer : MonoBehaviour {
	public float range = 20;
	public float updateSeconds = 2;
	public bool destroy = false;
	float timer = 0;
	float dist = 0;
	NavMeshAgent nav;
	GameObject player;

	void Start () {
		nav = GetComponent<NavMeshAgent> ();
		player = GameObject.FindGameObjectWithTag ("Player");
	}

	void FixedUpdate () {
		timer += Time.deltaTime;
		if (timer > updateSeconds) {
			timer = 0;
			dist = Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(player.transform.position.x, player.transform.position.z));
		}

		if (dist > range && destroy) {
			Destroy (gameObject);
		}
	}
}
