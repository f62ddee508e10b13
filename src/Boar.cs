using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Attacks are dealt through EnemyAttack; the boar only sets its attack flag and damage value.
/// </summary>
public class Boar : MonoBehaviour //Enemy 'Boar', Function moving and attack at the player
{
	Animation anim;
	NavMeshAgent nav;
	EnemyAttack enemyAttack;
	AnimalHealth health;
	Vector3 targetPosition;
	GameObject player;
	bool stroll;
	bool chase;
	bool dash;
	bool slerp;
	bool win;
	float timer;
	float walkSpeed = 1f;
	float runSpeed = 3f;
	float distTimer;
	float attackTimer;
	float nextAttack = 1f;
	float dist = 10f;
	float waterHeight = 50f;
	ItemObject itemObject = null;
	AudioSource src;
	public AudioClip audioAttack;



	void Awake(){
		// Tag is set in Awake so the player can find the boar as soon as the scene loads.
		gameObject.tag = "enemy"; //for Player getEnemy
		nav = GetComponent<NavMeshAgent>();
		if(nav == null){
			nav = gameObject.AddComponent<NavMeshAgent>();
		}
		enemyAttack = GetComponent<EnemyAttack>();
		if(enemyAttack == null){
			enemyAttack = gameObject.AddComponent<EnemyAttack>();
		}
		health = GetComponent<AnimalHealth>();
	}

	void Start(){
		anim = GetComponent<Animation>();
		player = GameObject.FindGameObjectWithTag("Player");
		itemObject = GetComponent<ItemObject>();
		itemObject.enabled = false;
		src = GetComponent<AudioSource>();
	}

	void FixedUpdate(){ 
		// All behaviour stops once either the boar or the player has no health left.
		if(health.hp > 0 && PlayerHealth.hp > 0){
			if(timer < 5f){ //SlerpTimer
				timer += Time.deltaTime;
			}
			distTimer += Time.deltaTime; //DistTimer 

			//for NavMeshAgent 
			if(enemyAttack.attack){
				attackTimer += Time.deltaTime;
				// The attack flag stays raised for half a second after each Attack call, then
				// clears.
				if(attackTimer > 0.5f){
					enemyAttack.attack = false;
				}
			}

			if(!chase){ //NotChase
				// Outside a chase, distance is resampled once a second, three times in four; while
				// chasing, it is resampled every half second.
				if(distTimer > 1f){ //Every 1 second count distance
					distTimer = 0f;
					int num = Random.Range(0, 4); 
					if(num > 0){ // 3/4 Start Distance Count <------------------------------------------------ Sleeping Point
						dist = Vector3.Distance(transform.position, player.transform.position);
					}
				}
			} else{ //Chase 
				if(distTimer > 0.5f){ 
					distTimer = 0f; 
					dist = Vector3.Distance(transform.position, player.transform.position); 
				}
			}

			// At 10 units or more the boar strolls; between 2 and 10 it chases; under 2 it turns
			// toward the player and attacks every nextAttack seconds.
			if(dist >= 10f){ //Between Stroll & Chase
				chase = false; //Backup for error
				if(!stroll){ 
					StartToStroll();
					stroll = true; //if reach 10f Start stroll, after get in chase need back 10f and setting again
				} else{ //While walking around
					if(timer > 1f){ 
						timer = 0f;
						StartCoroutine("CheckMoving"); //After 2-1 second check moving slow count is idle 
					}
				}
			}

			if(dist < 10f && dist >= 2f){ //10m to 2f get in chase, Chase Run until stop, Attack
				stroll = false; 
				if(!chase){ //at first Start_Chase
					chase = true;
					timer = 0f; //timer 5s max Run time is 5s, after stop change direction
					StartCoroutine("StartToChase");
				} else{ //Changing direction After 5s at first, and 1s every second
					if(timer > 1f){ //When he reach sleeping point recheck direction
						timer = 0f; // timer count sleeping time
						SetPlayerPosition(); // Recount Player position
						StartCoroutine("CheckMoving"); //sleeping count during check
						dash = true;
					}
				}
			}

			// The dash is only armed after a chase re-aim, so the charge attack fires once per
			// approach when closing inside 4 units.
			if(dist < 4f && dash){ //DashAttack need run 5s, after 2f *special move
				dash = false;
				timer = 0f;
				Attack("attack3", 10f); //Dash Attack (insignt attack)
			}

			if(dist < 2f){ //In Attack range Stop everything and Attack until get distance back
				SlerpTo(transform.position, player.transform.position);
				if(timer > nextAttack){ //Attack Timer default 1s
					timer = 0f;
					// Damage rises with the clip: attack1 deals 5, attack2 10, attack3 15.
					int n = Random.Range(0, 3);
					if(n == 0){
						Attack("attack1", 5f); 
					} else if(n == 1){
						Attack("attack2", 10f);
					} else if(n == 2){
						Attack("attack3", 15f); //Insight Attack
					}
				}
			}

			if(slerp){ //at ChaseStart 0.5s
				SlerpTo(transform.position, player.transform.position);
			}
		}
	}

	/// <summary>
	/// Unlike the bird's version, an under-water hit returns true with the current position, so the
	/// destination becomes where the boar already stands.
	/// </summary>
	bool RandomPoint(Vector3 center, float range, out Vector3 result){ 
		for (int i = 0; i < 30; i++){
			Vector3 randomPoint = center + Random.insideUnitSphere * range; 
			NavMeshHit hit; 
			if (NavMesh.SamplePosition(randomPoint, out hit, 1.0f, NavMesh.AllAreas)){ //Walk area
				if(hit.position.y >= waterHeight){ //for water
					result = hit.position; 
					return true; 
				} else{ //in water
					result = transform.position; 
					return true;
				}
			}
		}
		result = Vector3.zero;
		return false;
	}

	void StartToStroll(){ 
		nav.ResetPath();
		anim.CrossFade("walk");
		nav.speed = walkSpeed;

		Vector3 point; 
		if(RandomPoint(transform.position, 10f, out point)){ //Walk area
			nav.SetDestination(point);
		}
	}

	IEnumerator CheckMoving(){
		Vector3 start = transform.position;
		yield return new WaitForSeconds(0.5f);
		Vector3 end = transform.position;
		float dist = Vector3.Distance(start, end);

		// Moving under 0.1 units in 0.5 s plays idle, then after one second clears both modes so
		// the next tick picks stroll or chase afresh.
		if(dist < 0.1f){ //Stop
			anim.CrossFade("idle1");
			yield return new WaitForSeconds(1f);
			stroll = false;
			chase = false;
		}
	}

	/// <summary>
	/// Pause for 0.5 s, turn toward the player for 0.5 s, then run at runSpeed.
	/// </summary>
	IEnumerator StartToChase(){ //StartSlerp
		nav.Stop();
		anim.CrossFade("idle1");
		yield return new WaitForSeconds(0.5f);
		anim.CrossFade("walk");
		slerp = true;
		yield return new WaitForSeconds(0.5f);
		slerp = false;
		anim.CrossFade("run");
		nav.speed = runSpeed;
		SetPlayerPosition();
		nav.Resume();
	}

	void SetPlayerPosition(){
		anim.CrossFade("run");

		Vector3 point;
		// On land the boar aims within 0.5 units of the player; when the player is below the water
		// line it aims anywhere within 10 units.
		if(player.transform.position.y >= waterHeight){ //Player in grass land
			if(RandomPoint(player.transform.position, 0.5f, out point)){ //keep distance between player 0.5m
				nav.SetDestination(point);
			}
		} else{ //Player in River 10m different
			if(RandomPoint(player.transform.position, 10f, out point)){ //keep distance between player near euqal 
				nav.SetDestination(point);
			}
		}
	}

	void SlerpTo(Vector3 a, Vector3 b){ //Turn Around
		Vector3 aim = b - a;
		var rot = Quaternion.LookRotation(aim);
		transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime * 6f);
	}

	void Attack(string s, float f){ 
		attackTimer = 0f;
		enemyAttack.attack = true;
		enemyAttack.value = f; 
		anim.CrossFade(s);
		int num = Random.Range(0, 2);
		// The attack sound plays on about half of the attacks.
		if(num == 0){ //Not Always
			src.clip = audioAttack;
			src.Play();
		}
	}

	IEnumerator Win(){ //Use outside (Update on EnemyAttack)
		// The flag makes repeated calls do nothing; the agent is disabled for good, so the boar
		// stays put afterward.
		if(!win){ //Run once
			win = true;
			nav.enabled = false;
			anim.CrossFade("idle2");
			GetComponentInChildren<Slider>().enabled = false;

			yield return new WaitForSeconds(2.5f);
			anim.CrossFade("idle1");
		}
	}
}
