/*
 * Walks an NPC through a loop of waypoints without a NavMeshAgent, running only while that agent
 * is disabled. At each waypoint it turns to the waypoint's rotation, plays the named animation or
 * sits, and after staySeconds moves on; between waypoints it walks straight toward the next one.
 * targets, staySeconds, animNames and animLoops share one index and must be at least as long as
 * targets. While stop is set, by Stop or while the player is in the trigger with PlayerUI hidden,
 * it faces the player instead. NPCControl hands the NPC back and forth between this walker and its
 * navigating components.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class NPCNonNav : MonoBehaviour {

	public bool stop = false;
	public bool moving = false;
	/// <summary>
	/// One timer serves as the stay clock at a waypoint and as the 1 s distance refresh while
	/// walking.
	/// </summary>
	public float timer = 0;
	public float speed = 1.5f;
	public int index = 0;
	public Transform[] targets;
	public float[] staySeconds;
	public string[] animNames;
	public int[] animLoops;

	Animator anim;
	AnimatorStateInfo state;
	NavMeshAgent nav;
	float dist = 10;
	Camera cam;
	GameObject player;
	Canvas playerUI;
	bool play = false;

	void Start () {
		anim = GetComponent<Animator> ();
		nav = GetComponent<NavMeshAgent> ();
		cam = GetComponentInChildren<Camera> ();
		player = GameObject.FindGameObjectWithTag ("Player");
		playerUI = GameObject.Find ("PlayerUI").GetComponent<Canvas> ();
	}

	void FixedUpdate () {
		
		if (!nav.enabled) {
			if (!stop) {
				if (!moving) {
					transform.rotation = Quaternion.Slerp (transform.rotation, targets [index].rotation, Time.deltaTime * 4);
					anim.SetBool ("walk", false);
					anim.SetBool ("run", false);
					// An empty name is changed to "idle" for good, so the next visit falls through
					// to PlayAnimClip. A sitting one sits down until the last 2 s of the stay.
					if (animNames [index] == string.Empty || animNames [index] == null) {
						animNames [index] = "idle";
					} else if (animNames [index] == "sitting") {
						// Called every step; Sit's check of the sitting flag makes repeat calls do
						// nothing.
						if (timer < staySeconds [index] - 2)
							StartCoroutine ("Sit", true);
					} else if (!play) {
						play = true;
						StartCoroutine ("PlayAnimClip", animNames [index]);
					}

					timer += Time.deltaTime;

					int nextIndex = index + 1;
					if (nextIndex >= animNames.Length) {
						nextIndex = 0;
					}
					// In the last 2 s of the stay the NPC stands up, unless the next waypoint's
					// animation also contains sitting.
					if (timer > staySeconds [index] - 2 && animNames [nextIndex].IndexOf ("sitting") == -1) {
						StartCoroutine ("Sit", false);
					}

					if (timer > staySeconds [index]) {
						timer = 0;
						play = false;
						StopCoroutine ("PlayAnimClip");
						anim.SetTrigger ("idle");
						index++;
						if (index >= targets.Length) {
							index = 0;
						}
						// dist is measured at departure and then once a second while walking.
						dist = Vector3.Distance (transform.position, targets [index].position);
						moving = true;
					}
				} else {
					anim.SetBool ("walk", true);
					timer += Time.deltaTime;
					if (timer > 1) {
						timer = 0;
						dist = Vector3.Distance (transform.position, targets [index].position);
					}
					// Over 1 unit away it steers toward the point; from 1 to 0.2 it turns to the
					// waypoint's rotation; under 0.2 it stops moving. The timer is not reset on
					// arrival, so up to 1 s carries into the stay.
					if (dist > 1) {
						MoveTo(targets [index].position);
						SlerpTo (transform.position, targets [index].position);
					} else if (dist <= 1 && dist >= 0.2f) {
						MoveTo(targets [index].position);
						transform.rotation = Quaternion.Slerp (transform.rotation, targets [index].rotation, Time.deltaTime * 4);
					} else {
						MoveTo(targets[index].position);
						transform.rotation = Quaternion.Slerp (transform.rotation, targets [index].rotation, Time.deltaTime * 4);
						moving = false;
					}
				}
			} else {
				state = anim.GetCurrentAnimatorStateInfo (0);
				if (state.IsTag ("idle") || state.IsTag ("walk")) {
					RaycastSlerp (player.transform);
				}
			}
		}
		
	}

	IEnumerator Sit(bool b) {
		if (b) {
			// The flag is set before the wait, so calls during the 0.2 s delay skip.
			if (!anim.GetBool ("sitting")) {
				anim.SetBool ("sitting", true);
				yield return new WaitForSeconds (0.2f);
				anim.SetTrigger ("sitDown");
			}
		} else {
			if (anim.GetBool ("sitting")) {
				anim.SetBool ("sitting", false);
				yield return new WaitForSeconds (0.2f);
				anim.SetTrigger ("sitUp");
				yield return new WaitForSeconds (1.5f);
			}
		}
	}

	IEnumerator PlayAnimClip(string name) {
		// The first trigger comes 1.5 s in: with a stay of 10 and 2 loops, triggers fire at 1.5 s
		// and 6.5 s.
		for (int i = 0; i < animLoops [index]; i++) {
			if (i == 0) {
				yield return new WaitForSeconds (1.5f);
			}
			if (!stop) {
				anim.SetTrigger (animNames [index]);
			}
			// The stay is split evenly among the loops, and leaving the waypoint stops what is left.
			// An animLoops of 0 plays nothing.
			yield return new WaitForSeconds (staySeconds [index] / animLoops [index]);
		}
	}

	public void NPCControl(bool b) {
		GetComponent<NPC> ().enabled = b;
		if (GetComponent<NPCHealth> () != null)
			GetComponent<NPCHealth> ().enabled = b;
		if (GetComponent<NPCAttack> () != null)
			GetComponent<NPCAttack> ().enabled = b;
		// This component's own loop runs only with the agent off, so false hands the NPC to the
		// waypoint walk.
		GetComponent<NavMeshAgent> ().enabled = b;
	}

	public void CameraEnabled(bool b) {
		if (cam != null) {
			cam.enabled = b;
			CameraLookAt ();
		}
	}

	public void CameraLookAt() {
		cam.transform.LookAt (new Vector3(transform.position.x, transform.position.y + 1, transform.position.z));
	}

	public void SetPosition(Transform t) {
		transform.position = t.position;
		transform.rotation = t.rotation;
	}

	public void MoveTo(Vector3 target) {
		transform.position = Vector3.MoveTowards (transform.position, target, Time.deltaTime * speed);
	}

	public void SlerpTo(Vector3 a, Vector3 b) {
		// Flattens the target to the NPC's own height so only the heading turns.
		Vector3 relativePos = new Vector3 (b.x, a.y, b.z) - a;
		Quaternion rotation = Quaternion.LookRotation (relativePos);
		transform.rotation = Quaternion.Slerp (transform.rotation, rotation, Time.deltaTime * 2);
	}

	void RaycastSlerp(Transform t) {
		if (anim.GetBool ("run")) {
			anim.SetBool ("run", false);
		}
		Vector3 pos = new Vector3 (transform.position.x, t.position.y + 1, transform.position.z);
		Ray ray = new Ray (pos, transform.forward);
		RaycastHit hit;
		// A 1-unit ray forward, 1 unit above the player's height, stops the walk animation once it
		// hits a collider with the player's name.
		if (Physics.Raycast (ray, out hit, 1, LayerMask.GetMask ("Default"))) {
			if (hit.collider.name == t.name) {
				anim.SetBool ("walk", false);
			} else {
				anim.SetBool ("walk", true);
			}
		} else {
			anim.SetBool ("walk", true);
		}

		SlerpTo (transform.position, t.position);
	}

	public void Stop(bool b) {
		stop = b;
	}

	public void OnTriggerStay(Collider other) {
		if (other.tag == "Player") {
			// PlayerUI is looked up again if it was missing.
			if (playerUI == null)
				playerUI = GameObject.Find ("PlayerUI").GetComponent<Canvas> ();
			if (playerUI.enabled) {
				stop = false;
			} else {
				stop = true;
			}
		}
	}

}
