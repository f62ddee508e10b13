/*
 * A bird companion steered by a NavMeshAgent: it idles and wanders, takes off now and then, and in
 * chase mode follows a target while changing its flight height. Flight is done by changing the
 * agent's baseOffset rather than by leaving the navmesh. Nothing moves until FixedUpdate places
 * the bird on the navmesh and enables the agent; after that, the stroll, fly and chase branches
 * run. Coroutines such as GoToFly and Rise set the slerp and up flags, which FixedUpdate then
 * applies on each tick. Other code switches chase and stop, and the Fungus accessors read and
 * write flowchart variables or drop a copy of a hidden chest.
 */
using UnityEngine;
using UnityEngine.AI;
using Fungus;
using System.Collections;

public class BirdFriend : MonoBehaviour
{
	public bool eagle;
	public Transform target;
	public bool chase;
	public float walkSpeed = 0.75f;
	public float flySpeed = 3f;
	public float upSeconds = 1f;
	public float flySeconds = 10f;
	/// <summary>
	/// Refreshed about once a second, and only 3 times in 4. Its starting value of 10 falls outside
	/// the 5–10 band, so a chase begins in the lowering branch.
	/// </summary>
	float dist = 10f;
	/// <summary>
	/// World Y at or below which ground counts as water, used by RandomPoint and by the water check
	/// in FixedUpdate.
	/// </summary>
	float waterHeight = 50f;

	GameObject rewardedChest;
	Animation anim;
	NavMeshAgent nav;
	GameObject player;
	/// <summary>
	/// These are per-instance arrays, so Start can overwrite them for an eagle without touching
	/// other birds.
	/// </summary>
	string[] idleNames = { "idle1", "idle2", "idle3" };
	string[] flyNames = { "goToFly", "fly" };
	float distTimer;
	/// <summary>
	/// Shared by the CheckMoving schedule and the chase destination refresh, and capped at 6 so it
	/// cannot grow without limit.
	/// </summary>
	float timer;
	bool moving;
	bool slerp;
	bool up;
	bool down;
	bool fly;
	bool stop;
	bool stopped;
	float flyTimer;
	MapController mc;
	/// <summary>
	/// The map pin is added on the first FixedUpdate because mc is only found in Start.
	/// </summary>
	bool defaultUpdate = true;
	Flowchart flowchart;

	/// <summary>
	/// A missing agent is added here, so Start and FixedUpdate can rely on nav.
	/// </summary>
	void Awake(){
		nav = GetComponent<NavMeshAgent>();
		if(nav == null){
			nav = gameObject.AddComponent<NavMeshAgent>();
			nav.radius = 0.5f;
			nav.height = 1f;
			nav.baseOffset = -0.075f;
		}
	}

	void Start(){
		anim = GetComponent<Animation>();
		nav.speed = walkSpeed;

		player = GameObject.FindGameObjectWithTag("Player");
		if(target == null){
			target = player.transform;
		}

		if(eagle){
			idleNames[0] = "idleFloor1";
			idleNames[1] = "idleFloor2";
			idleNames[2] = "idleFloor3";
			flyNames[0] = "goToFlyFloor";
			flyNames[1] = "flyNormal";
		}
		mc = GameObject.Find("UIs").GetComponent<MapController>();
		flowchart = GetComponentInChildren<Flowchart>();
		// A child named RewardedChest must exist; it stays inactive as the template that DropChest
		// clones.
		rewardedChest = transform.Find("RewardedChest").gameObject;
		rewardedChest.SetActive(false);
		// With the agent off, FixedUpdate's else branch first moves the bird onto a navmesh point
		// above water.
		nav.enabled = false; //Stop Navigation 
	}

	void FixedUpdate(){

		if(defaultUpdate){
			defaultUpdate = false;
			mc.AddPin(transform, string.Empty, "Bird"); //Map
		}

		if(nav.enabled){
			if(timer < 6f){ //SlerpTimer
				timer += Time.deltaTime;
			}
			if(distTimer < 2f){ //Distance Timer 
				distTimer += Time.deltaTime;
			}
			if(distTimer > 1f){ //Distance Counter
				distTimer = 0f;
				// The integer Range gives 0 to 3, so a value of 0 skips this refresh.
				int num = Random.Range(0, 4);
				if(num > 0){
					dist = Vector3.Distance(transform.position, target.position);
				}
			}

			if(!chase){ //Stroll Fly
				if(!fly){ //Stroll
					if(!stop){ //Stroll
						// Only an agent stopped for a chat is resumed here, so the idle pause of
						// StartToStroll holds.
						if(nav.enabled && stopped){
							stopped = false;
							nav.Resume();
						}

						if(!moving){
							// StartToStroll sets moving before its first yield, so a successful
							// point pick stops it from restarting on the next tick.
							StartCoroutine("StartToStroll");
						} else{
							if(timer > 1f){
								timer = 0f; 
								StartCoroutine("CheckMoving");
							}
						}
						flyTimer += Time.deltaTime;
						if(flyTimer > flySeconds){
							flyTimer = 0f;
							StartCoroutine("GoToFly");
						}
					} else{ //Stroll Stop
						if(nav.enabled){
							nav.Stop();
							stopped = true;
						}
						SlerpTo(transform.position, new Vector3(player.transform.position.x, transform.position.y, player.transform.position.z));
					}

				} else{ //Fly
					if(!moving){
						SetRandomFlyPoint();
					} else{
						if(timer > 1f){
							timer = 0f;
							StartCoroutine("CheckMoving");
						}
					}

					flyTimer += Time.deltaTime;
					if(flyTimer > flySeconds){
						// Descends at one unit per second; from an offset of 2 this takes about 2
						// s, and then strolling resumes.
						if(nav.baseOffset > -0.05f){
							nav.baseOffset -= Time.deltaTime;
						} else{
							flyTimer = 0f;
							fly = false;
						}
					}
				}
			} else{ //Chase
				if(timer > 1f){
					timer = 0f;
					// A point half a unit ahead of the target along the target's own forward axis.
					nav.SetDestination(target.TransformPoint(0, 0, 0.5f));
				}
				if(!fly){
					// GoToFly sets fly at once, so it starts only once per takeoff.
					StartCoroutine("GoToFly"); 
				} else{
					// Between 5 and 10 units away it rises for 1.5 s up to a 2.5 offset; otherwise
					// it sinks back to 1.
					if(dist < 10f && dist > 5f){
						if(nav.baseOffset < 2.5f && !up){ //Level Max
							StartCoroutine("Rise", 1.5f); //Rise 1.5s
						}
					} else{ //<5 level min & Reset
						if(nav.baseOffset > 1f && !up){ //From Rise
							nav.baseOffset -= Time.deltaTime; //Lower Lever
						}
					}
				}
			}

			if(fly && !anim.IsPlaying(flyNames[1])){
				anim.CrossFadeQueued(flyNames[1]);
			}
			if(nav.baseOffset > 0.5f && !anim.IsPlaying(flyNames[1])){
				anim.CrossFade(flyNames[1]);
			}

			if(slerp){
				SlerpTo(transform.position, target.position);
			}

			if(up){
				nav.baseOffset += Time.deltaTime;
			}

			if(down){
				nav.baseOffset -= Time.deltaTime;
			}

			// Below water height, the offset becomes water height minus terrain height, so the
			// bird floats at the surface; for example, terrain at 45 gives an offset of 5.
			if(transform.position.y < waterHeight && Terrain.activeTerrain.gameObject != null && Terrain.activeTerrain.gameObject.activeSelf){
				float f = Terrain.activeTerrain.SampleHeight(transform.position) + Terrain.activeTerrain.transform.position.y;
				f = waterHeight - f;
				nav.baseOffset = f;
				down = false;
				if(!chase){
					StartCoroutine("OutOfWater", 5f);
				}
			}
		} else{ //Only Spawn
			Vector3 point;
			if(RandomPoint(transform.position, 50f, out point)){ //Spawn area
				transform.position = point;
				nav.enabled = true;
			}
		}
	}

	IEnumerator OutOfWater(float sec){
		nav.SetDestination(GetLandPoint(500f, 50f));
		yield return new WaitForSeconds(sec);
	}

	/// <summary>
	/// Tries up to 100 random x,z positions within ±radius of the world origin on the first active
	/// terrain. It returns the first one higher than landHeight, or Vector3.zero if none is.
	/// </summary>
	Vector3 GetLandPoint(float radius = 500f, float landHeight = 50f){
		Vector3 result = Vector3.zero; 
		for(int i = 0; i < 100; i++){ 
			float x = Random.Range(-radius, radius);
			float z = Random.Range(-radius, radius); 
			float h = Terrain.activeTerrains[0].SampleHeight(new Vector3(x, 100f, z)) + Terrain.activeTerrains[0].transform.position.y;
			if(h > landHeight){
				result = new Vector3(x, h, z);
				break;
			}
		}
		return result; 
	}

	/// <summary>
	/// Up to 30 samples are taken, but the first navmesh hit decides the result: above water it
	/// returns that hit and true; otherwise it returns the current position and false. Vector3.zero
	/// comes back only when no sample hits.
	/// </summary>
	bool RandomPoint(Vector3 center, float range, out Vector3 result){
		for (int i = 0; i < 30; i++){
			Vector3 randomPoint = center + Random.insideUnitSphere * range; 
			NavMeshHit hit;
			if (NavMesh.SamplePosition(randomPoint, out hit, 1.0f, NavMesh.AllAreas)){
				if(hit.position.y > waterHeight){ 
					result = hit.position;
					return true;
				} else{
					result = transform.position;
					return false;
				}
			}
		}
		result = Vector3.zero;
		return false;
	}

	IEnumerator StartToStroll(){
		nav.speed = walkSpeed; 
		if(nav.enabled){
			nav.Stop();
		}
		float wait = 1f;

		// The value is 1, 2 or 3, which picks an idle clip with a pause of 3, 2 or 1 s before
		// walking.
		int num = Random.Range(1, 4);
		if(num == 1){
			anim.CrossFade(idleNames[0]);
			wait = 3f;
		} else if(num == 2){
			anim.CrossFade(idleNames[1]);
			wait = 2f;
		} else{
			anim.CrossFade(idleNames[2]);
			wait = 1f;
		}

		Vector3 point;
		if(RandomPoint(transform.position, 10f, out point) && nav.enabled){ //Walk area
			nav.SetDestination(point);
			moving = true;
		} else{
			moving = false;
		}

		yield return new WaitForSeconds(wait); 
		anim.CrossFade("walk");
		if(nav.enabled){
			nav.Resume();
		}
	}

	/// <summary>
	/// Moving under 0.05 units in 0.2 s clears moving, so the next tick picks a new stroll or fly
	/// point.
	/// </summary>
	IEnumerator CheckMoving(){
		Vector3 start = transform.position;
		yield return new WaitForSeconds(0.2f);
		Vector3 end = transform.position;
		float dist = Vector3.Distance(start, end);

		if(dist < 0.05f){
			moving = false;
		} else{
			if(!fly){
				int num = Random.Range(0, 2);
				if(num == 0){
					anim.CrossFade("walk");
				} else{
					anim.CrossFade("hop");
				}
			}
		}
	}

	IEnumerator GoToFly(){
		fly = true;

		if(nav.enabled){
			nav.ResetPath();
		}
		anim.CrossFade(flyNames[0]);
		slerp = true;
		yield return new WaitForSeconds(1f);
		slerp = false;
		anim.CrossFade(flyNames[1]);

		// The integer Range gives 10 to 24, so the bird climbs for 1.0 to 2.4 s.
		float sec = Random.Range(10, 25) / 10f;
		up = true;
		yield return new WaitForSeconds(sec);
		up = false;
		nav.speed = flySpeed;
	}

	IEnumerator Rise(float sec){
		if(!anim.IsPlaying(flyNames[1])){
			anim.CrossFade(flyNames[1]);
		}
		up = true;
		yield return new WaitForSeconds(sec);
		up = false;
	}

	void SetRandomFlyPoint(){ 
		Vector3 point;
		if(RandomPoint(transform.position, 20f, out point) && nav.enabled){ //Fly area
			nav.SetDestination(point);
			moving = true;
		} else{
			moving = false;
		}
	}

	void SetTargetPoint(){
		nav.SetDestination(target.transform.position);
	}

	void SlerpTo(Vector3 a, Vector3 b){
		Vector3 aim = b - a;
		var rot = Quaternion.LookRotation(aim);
		// Turns about 8 × deltaTime of the remaining angle on each tick.
		transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime * 8f);
	}

	public void ChaseOn(bool b){
		chase = b;
	}

	/// <summary>
	/// While true, FixedUpdate halts the agent and turns the bird to face the player.
	/// </summary>
	public void Stop(bool b){ //For Stroll Chat
		stop = b;
	}

//For Fungus Flowchart integeration ---------------------------------------------
	public float GetVar(){
		return flowchart.GetFloatVariable("Var");
	}

	public void SetVar(float f = 0){
		flowchart.SetFloatVariable("Var", f);
	}

	public int GetInt(string name){
		return flowchart.GetIntegerVariable(name);
	}

	public void SetInt(string name, int i = 0){
		flowchart.SetIntegerVariable(name, i);
	}

	public void DropChest(int level){
		// The clone appears 1.5 units ahead of the bird and 0.5 up, and is activated only after
		// its level is set.
		GameObject chest = Instantiate(rewardedChest, transform.TransformPoint(0f, 0.5f, 1.5f), transform.rotation);
		chest.GetComponent<TreasureChest>().SetLevel(level);
		chest.SetActive(true);
	}
//---------------------------------------------------------------------------------
}
