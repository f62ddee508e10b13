/*
 * Moves an NPC between being parented here, placed at a waypoint and driven by NPCNonNav, and
 * being out in the world under its own navigation. A float mode drives it from FixedUpdate: whole
 * values 0 to 3 are one-shot commands (in, out, go to the player's home, go back), each changed at
 * once to a tenth value so it runs only once, while 2.1 and 3.1 wait for arrival. mode can be set
 * through SetMode and is mirrored into the flowchart's Var.
 */
using System.Collections;
using UnityEngine;
using Fungus;

public class NPCInOrOut : MonoBehaviour {

	ActiveEnter ae;
	bool active;
	public NPC npc;
	NPCNonNav nonNav;
	public Flowchart flowchart;
	HouseSpawner hs;
	InventoryController ic;
	public bool goToPlayerHome = true;
	public float mode = 1;
	float timer = 0;

	void Start () {
		ae = GetComponent<ActiveEnter> ();
		nonNav = npc.GetComponent<NPCNonNav> ();
		hs = GameObject.Find ("HouseSpawner").GetComponent<HouseSpawner> ();
		ic = GameObject.Find ("UIs").GetComponent<InventoryController> ();
	}

	void FixedUpdate () {
		if (timer < 6)
			timer += Time.deltaTime;

		// Only while the NPC is parented here: each time ae.active turns on, InOrOut rolls one new
		// mode.
		if (transform == npc.transform.parent) {
			if (ae.active && !active) {
				active = true;
				InOrOut ();
			}
			if (!ae.active && active) {
				active = false;
			}
		}

		if (mode == 0) {
			mode = 0.1f;
			In ();
		} else if (mode == 1) {
			mode = 1.1f;
			Out ();
		} else if (mode == 2) {
			mode = 2.1f;
			GoToPlayerHome ();
		} else if (mode == 2.1f) {
			// Arrival needs npc.dist under 1 and 4 s since GoToPlayerHome reset the timer, which
			// counts up to 6.
			if (npc.dist < 1 && timer > 4) {
				mode = 2.2f;
				flowchart.SetFloatVariable ("Var", mode);
			}
		} else if (mode == 3) {
			mode = 3.1f;
			BackToHome ();
		} else if (mode == 3.1f) {
			if (npc.dist < 1 && timer > 4) {
				mode = 3.2f;
				flowchart.SetFloatVariable ("Var", mode);
			}
		} else if (mode == 3.2f) {
			mode = 3.3f;
			// After 1.5 s mode becomes 0, which puts the NPC back in.
			Invoke ("ArrivedAtNPCHome", 1.5f);
		}
	}

	void ArrivedAtNPCHome() {
		mode = 0;
	}

	void InOrOut() {
		// With goToPlayerHome on, the odds are 7/12 in, 1/3 out and 1/12 to the player's home.
		int i = Random.Range (0, 3);

		if (i == 0) mode = 0;
		else if (i == 1) mode = 1;
		else if(i == 2) {
			i = Random.Range (0, 4);
			 if(goToPlayerHome && i == 0)
				mode = 2;
			else 
				mode = 0;
		}

		npc.behaviour = Behaviour.Walking;
		npc.GetComponentInChildren<Canvas> ().enabled = false;
	}

	public void NPCWorldSpace(bool b) {
		if (b) {
			npc.transform.parent = null;
			if(!npc.gameObject.activeSelf)
				npc.gameObject.SetActive (true);
			if (nonNav == null)
				nonNav = npc.GetComponent<NPCNonNav> ();
			nonNav.NPCControl (true);
			if(npc.GetComponent<NPCRange>())
				npc.GetComponent<NPCRange> ().enabled = false;
			if(npc.GetComponent<NPCAnimBreak>())
				npc.GetComponent<NPCAnimBreak> ().enabled = false;
			nonNav.enabled = false;
		} else {
			npc.transform.parent = transform;
			// The NPC is hidden unless ae is active.
			if(!ae.active)
				npc.gameObject.SetActive (false);
			if(npc.GetComponent<NPCRange>())
				npc.GetComponent<NPCRange> ().enabled = true;
			if(npc.GetComponent<NPCAnimBreak>())
				npc.GetComponent<NPCAnimBreak> ().enabled = true;
			nonNav.enabled = true;
			npc.target = null;
		}
	}

	void In() {
		NPCWorldSpace (false);
		nonNav.NPCControl (false);
		nonNav.SetPosition (nonNav.targets [nonNav.index]);
		flowchart.SetFloatVariable ("Var", 0);
		npc.behaviour = Behaviour.Standing;
	}

	void Out() {
		NPCWorldSpace (false);
		nonNav.NPCControl (true);
		// NPCRange's start moves to FrontPosition so its wander radius is centred there.
		npc.transform.position = transform.Find ("FrontPosition").position;
		npc.GetComponent<NPCRange> ().startPosition = npc.transform.position;
		flowchart.SetFloatVariable ("Var", 1);
		npc.behaviour = Behaviour.Walking;
	}

	void GoToPlayerHome() {
		NPCWorldSpace (true);
		nonNav.NPCControl (true);
		npc.target = GameObject.Find ("Home").transform.Find ("HomeFront");
		npc.targetRange = 10000;
		npc.behaviour = Behaviour.Running;
		npc.dist = Vector3.Distance(npc.transform.position, npc.target.transform.position);
		flowchart.SetFloatVariable ("Var", mode);
		timer = 0;
	}

	void BackToHome() {
		NPCWorldSpace (true);
		nonNav.NPCControl (true);
		npc.target = transform.Find ("FrontPosition");
		npc.targetRange = 10000;
		npc.behaviour = Behaviour.Running;
		// BackToHome does not reset the timer; setting dist to 10 keeps a stale distance from
		// passing the arrival check at once.
		npc.dist = 10;
		flowchart.SetFloatVariable ("Var", mode);
	}

	public void SetMode(float f) {
		mode = f;
	}

	public void AddItem(string name, int number) {
		StartCoroutine (Add (name, number));
	}

	IEnumerator Add(string name, int number) {
		// Waits 1 s before the item reaches the inventory.
		yield return new WaitForSeconds (1);
		ic.AddItemWithText (name, number, null);
	}

}
