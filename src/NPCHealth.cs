/*
 * Tracks an NPC's health, shows a floating bar and damage numbers above it, and reacts to hits
 * from player weapons and tools, other NPCs' weapons and bombs. OnTriggerEnter sorts each hit by
 * collider tag and passes player and NPC hits to Damaged, which may turn them into a parry or
 * block, lowers hp, plays a reaction and points the NPC at its attacker. At zero hp the Die
 * coroutine plays the death, grants experience unless an npcWeapon made the kill, turns on the
 * loot component, then sinks and destroys the body.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public enum Race {
	Human,
	Dwarf
}

public class NPCHealth : MonoBehaviour
{
	public int level = 1;
	public Race race;
	public float hp = 100;
	public float exp = 10;
	public float sliderHeight = 2;
	public float beforeSink = 60;
	public bool visible = true;
	public bool damagedByPlayer = true;
	public bool damagedByNPC = false;
	public bool parry = false;
	public bool block = false;
	public bool neverDie = false;
	bool sink = false;
	/// <summary>
	/// Shared timer: each accepted hit resets it, a new hit counts only once it passes 0.5, and
	/// past 5 it resets and hides the bar.
	/// </summary>
	float timer = 0;

	Animator anim;
	UnityEngine.AI.NavMeshAgent nav;

	GameObject player;
	Camera cam;
	Canvas canvas;
	Slider slider;
	RectTransform sliderPosition;

	Hits hits;
	GameObject hitText;
	ItemObject itemObject;
	NPC npc;
	NPCAttack na;

	void Start() {
		anim = GetComponent<Animator> ();
		nav = GetComponent<UnityEngine.AI.NavMeshAgent> ();
		player = GameObject.FindGameObjectWithTag ("Player");
		cam = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<Camera> ();
		canvas = GetComponentInChildren<Canvas> ();
		// Hidden until the first hit; the slider starts full at the inspector hp, and SetLevel
		// rescales both.
		canvas.enabled = false;
		slider = canvas.GetComponentInChildren<Slider> ();
		sliderPosition = slider.gameObject.GetComponent<RectTransform> ();
		slider.maxValue = hp;
		slider.value = hp;
		hits = GameObject.Find ("Hits").GetComponent<Hits> ();
		hitText = GameObject.Find ("HitTextObject");
		itemObject = GetComponent<ItemObject> ();
		// The loot component stays off until Die turns it on.
		if (itemObject != null)
			itemObject.enabled = false;
		npc = GetComponent<NPC> ();
		na = GetComponent<NPCAttack> ();
	}
	
	void FixedUpdate() {

		if (timer < 10)
			timer += Time.deltaTime;
		if (timer > 5) {
			timer = 0;
			canvas.enabled = false;
		}

		if (canvas.enabled) {
			Vector3 hPos = cam.WorldToScreenPoint (new Vector3 (transform.position.x, transform.position.y + sliderHeight, transform.position.z));
			sliderPosition.transform.position = new Vector3 (hPos.x, hPos.y, 0);
			// Every canvas child after the first is pinned 2 units above the NPC rather than at
			// sliderHeight.
			if (canvas.transform.childCount > 1) {
				for (int i = 1; i < canvas.transform.childCount; i++) {
					GameObject child = canvas.transform.GetChild(i).gameObject;
					Vector3 pos = cam.WorldToScreenPoint (new Vector3 (transform.position.x, transform.position.y + 2, transform.position.z));
					child.transform.position = new Vector3 (pos.x, pos.y, 0);
				}
			}
		}

		if (sink) {
			// Sinks at 0.5 units per second with its agent off; with the 2 s delay on Destroy in
			// Die that is about 1 unit down.
			npc.nav.enabled = false;
			transform.Translate (Vector3.down * Time.deltaTime * 0.5f);
		}

	}

	IEnumerator Die(string s) {
		GetComponent<UnityEngine.AI.NavMeshAgent> ().Stop ();
		anim.SetBool ("walk", false);
		anim.SetBool ("run", false);
		anim.SetTrigger ("die");
		Debug.Log ("died");
		yield return new WaitForSeconds (0.75f);
		slider.gameObject.SetActive (false);

		// s is the tag of the collider that made the kill, so kills by another NPC's weapon give
		// no experience while bomb and player kills do.
		if (s != "npcWeapon") {
			player.GetComponent<PlayerHealth> ().AddExp (exp);
			hits.HitText (transform.position, "+ " + exp.ToString () + " EXP", Color.white);
		}

		if (itemObject != null)
			itemObject.enabled = true;

		// The body stays beforeSink seconds, 60 by default, before it starts to sink.
		yield return new WaitForSeconds (beforeSink);
		sink = true;
		Destroy (gameObject, 2);
	}
	
	IEnumerator HitText(float value) {
		
		yield return new WaitForSeconds (0.1f);
		Vector3 pos = transform.position;
		// Spawned in screen coordinates 1 unit above the NPC, 0.1 s after the hit, and removed
		// after 3 s.
		Vector3 screenPoint = cam.WorldToScreenPoint(new Vector3(pos.x, pos.y + 1, pos.z));
		Quaternion q = Quaternion.Euler (0, 0, 0);
		GameObject go = Instantiate (hitText, screenPoint, q);
		go.transform.SetParent (transform.Find ("Canvas").transform);
		go.transform.GetChild (0).GetComponent<Text> ().text = value.ToString ();
		go.transform.GetChild (0).GetComponent<Text> ().color = Color.red;

		Destroy (go, 3f);

	}
	
	void OnTriggerEnter(Collider other) {
		
		float value = 0;
		
		if (other.tag == "playerWeapon" || other.tag == "axe" || other.tag == "pickaxe" || other.tag == "hoe") {
			// PlayerAttack.attack is a static flag, so these tagged colliders only hurt the NPC
			// while the player is attacking.
			if (damagedByPlayer && PlayerAttack.attack) {
				value = PlayerAttack.value;
				Damaged (other, value, true);
			}
		}
		
		if (other.tag == "npcWeapon" && damagedByNPC) {
			
			NPCAttack script = other.GetComponentInParent<NPCAttack> ();
			// Skips the NPC's own weapon; the bar and number show only if this NPC is visible.
			if (transform != script.transform) {
				if (script.attack) {
					value = script.value;
					Damaged (other, value, visible);
				}
			}
			
		}
		
		if (other.tag == "bomb") {
			// A bomb ignores damagedByPlayer and damagedByNPC and deals a whole random 50 to 100.
			// Random.Range with ints excludes the upper bound. A character already at or below zero
			// is not hit again, and neverDie keeps at least 1 hp, as in Damaged.
			if (timer > 0.5f && hp > 0) {
				timer = 0;
				hits.BombDamaged (transform.TransformPoint (0f, 1f, 0f));
				float amount = Random.Range (50, 101);
				hp -= amount;
				if (hp <= 0 && neverDie)
					hp = 1;
				canvas.enabled = true;
				slider.value = hp;
				StartCoroutine (HitText (amount));

				if (hp > 0 || neverDie) {
					anim.SetTrigger ("damaged");
				} else {
					StartCoroutine ("Die", other.tag);
				}
			}
		}
		
	}
	
	void Damaged(Collider other, float value, bool showSlider) {
		
		// Zero damage and NPCs already at or below zero hp are ignored.
		if (value > 0 && hp > 0) {
			if (timer > 0.5f) {
				timer = 0;
				npc.combat = true;
				
				// Range is 0 to 3: rolls 1 and 2 become a parry or block only when enabled, giving
				// each a 1 in 4 chance; every other roll is a full hit.
				int mode = Random.Range (0, 4);
				if (mode == 1 && parry)
					mode = 1;
				else if (mode == 2 && block)
					mode = 2;
				else
					mode = 0;
				
				if (mode == 0) {
					if (race == Race.Human)
						hits.GreenDamaged (other.transform);
					if (race == Race.Dwarf)
						hits.RedDamaged (other.transform);
					hp -= value;
					// The bar and number appear only when npc.dist is under 15.
					if (showSlider && npc.dist < 15) {
						canvas.enabled = true;
						slider.value = hp;
						StartCoroutine (HitText (value));
					}
					if (hp > 0 || neverDie) {
						anim.SetTrigger ("damaged");
					} else {
						StartCoroutine ("Die", other.tag);
					}

				}
				
				if (mode == 1) {
					hits.Parry (other.transform);
					// A parry still takes two thirds of the damage, rounded: a 30 hit costs 20.
					float amount = Mathf.Round (value / 1.5f);
					hp -= amount;
					if (showSlider && npc.dist < 15) {
						canvas.enabled = true;
						slider.value = hp;
						StartCoroutine (HitText (amount));
					}
					if (hp > 0 || neverDie) {
						anim.SetTrigger ("parry");
					} else {
						StartCoroutine ("Die", other.tag);
					}

				}
				
				// A block takes no damage.
				if (mode == 2) {
					hits.Block (other.transform);
					anim.SetTrigger ("block");
				}

				// neverDie clamps hp back to 1 after the hit has been applied.
				if (hp <= 0 && neverDie) {
					hp = 1;
					slider.value = hp;
				}

				// A killing blow from an NPC clears that NPC's target if it pointed here.
				if (hp <= 0 && other.tag == "npcWeapon") {
					NPC script = other.GetComponentInParent<NPC> ();
					if (transform == script.target)
						script.target = null;
				}

				// The hit NPC turns on whoever hit it: the attacking NPC, or the player for any
				// other tag.
				if (other.tag == "npcWeapon")
					npc.target = other.GetComponentInParent<NPC> ().transform;
				else
					npc.target = player.transform;
				
				
			}	
		}
		
	}

	/// <summary>
	/// Scales hp, exp and attack power by 1.05 per level above 1: level 3 gives 1.05 squared,
	/// 1.1025, so 100 hp becomes 110 and 10 exp becomes 11; levels of 1 or below leave them
	/// unchanged. Uses the slider and NPCAttack found in Start, so it must run after Start, and
	/// since it multiplies the current values, a second call compounds.
	/// </summary>
	public void SetLevel(int l) {
		float val = 1;
		for (int i = 0; i <= l; i++) {
			if (i > 1)
				val *= 1.05f;
		}
		hp = Mathf.Round (hp * val);
		exp = Mathf.Round (exp * val);
		na.power = Mathf.Round (na.power * val);
		slider.maxValue = hp;
		slider.value = hp;

	}


}
