/*
 * Runs an enemy's AI each physics step while both it and the player have hp above zero. It samples
 * the distance to the player on a timer and uses distance bands to switch between wandering,
 * chasing with the NavMeshAgent, a dash attack, and random close-range attacks. Coroutines handle
 * the timed transitions: StartToStroll picks a walk target, StartToChase pauses and turns before
 * running, CheckMoving ends a stuck stroll, and Win plays once the player dies. All of these share
 * the timers, the sampled dist and the stroll, chase, dash, slerp and win flags.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;


public class EnemyRatkinWarrior : MonoBehaviour
{
	private float walkSpeed = 2.0f;
    private float runSpeed = 6.0f;
    /// <summary>
    /// Seconds that timer must exceed between close-range attacks.
    /// </summary>
    private float nextAttack = 1.2f;
	private bool stroll, chase, dash, slerp, sink, win;
	private Animator anim;
	private AnimatorStateInfo state;
	private NavMeshAgent nav;
	private EnemyAttack enemyAttack;
	private EnemyHealth enemyHealth;
	private EnemyAudio enemyAudio;
	private Vector3 targetPosition;
	private GameObject player;
	/// <summary>
	/// timer paces re-planning and attacks, distTimer paces distance sampling, and dist holds the
	/// last sample, so every band check uses a value up to a second old; before the first sample
	/// dist is 0, which falls in the close-range band.
	/// </summary>
	private float timer, distTimer, dist;
	private Hits hits;

	void Awake()
	{
		gameObject.tag = "enemy";
		nav = GetComponent<NavMeshAgent>();
		// Adds an agent when none exists, so nav is never null in the later calls.
		if (nav == null) { nav = gameObject.AddComponent <NavMeshAgent>(); }
		enemyAttack = GetComponent<EnemyAttack>();
		enemyHealth = GetComponent<EnemyHealth>();
		enemyAudio = GetComponent<EnemyAudio>();
	}

	void Start()
    {
		anim = GetComponent<Animator>();
		anim.applyRootMotion = false;
		anim.updateMode = AnimatorUpdateMode.AnimatePhysics;
		player = GameObject.FindGameObjectWithTag("Player");
		hits = GameObject.Find("Hits").GetComponent<Hits>();
    }

	void FixedUpdate()
	{
		if (enemyHealth.hp > 0.0f && PlayerHealth.hp > 0.0f)
		{
			// Both timers stop growing once past their caps, so they never grow without bound.
			if (timer < 5.0f) { timer += Time.deltaTime; }
			if (distTimer < 2.0f) { distTimer += Time.deltaTime; }
			state = anim.GetCurrentAnimatorStateInfo(0);
			// Root motion is on only in states tagged "attack", so attack animations move the
			// body; otherwise the NavMeshAgent moves it.
			if (state.IsTag("attack"))
            {
				anim.applyRootMotion = true;
				enemyAttack.attack = true;
			}
			else
            {
				anim.applyRootMotion = false;
				enemyAttack.attack = false;
			}
			// stroll
			if (stroll)
			{
				if (distTimer > 1.0f)
				{
					distTimer = 0.0f;
					// While strolling, a sample is due about every second, but Random.Range(0, 3)
					// yields 0, 1 or 2, so only two draws in three re-measure and the player is
					// noticed more slowly.
					int i = Random.Range(0, 3);
					if (i > 0) { dist = Vector3.Distance(transform.position, player.transform.position); }
				}
			}
			// chase
			else
			{
				// While not strolling, the distance is re-measured every half second.
				if (distTimer > 0.5f)
				{
					distTimer = 0.0f;
					dist = Vector3.Distance(transform.position, player.transform.position);
				}
			}
			// from chase to stroll
			if (dist >= 10.0f)
            {
				chase = false;
				if (!stroll)
				{
					stroll = true;
					timer = 0.0f;
					StopCoroutine("StartToChase");
					StartCoroutine("StartToStroll");
				}
				else if (timer > 1.0f)
				{
					timer = 0.0f;
					StartCoroutine("CheckMoving");
				}
			}
			// from stroll to chase
			if (dist < 10.0f && dist >= 2.0f)
			{
				stroll = false;
				anim.SetBool("combat", false);
				if (!chase)
				{
					chase = true;
					timer = 0.0f;
					StartCoroutine("StartToChase");
				}
				else if (timer > 1.0f)
				{
					timer = 0.0f;
					SetPlayerPosition();
					dash = true;
				}
			}
			// This comes after the chase block, so it sets the final combat flag each step: true
			// within 6 units.
			if (dist > 6.0f) { anim.SetBool("combat", false); }
			else { anim.SetBool("combat", true); }
			// dash attack
			if (dist < 4.0f && dash)
			{
				dash = false;
				timer = 0.0f;
				int i = Random.Range(0, 2);
				if (i == 0)
				{
					Attack("attack_1", 20.0f);
				}
				else if (i == 1)
				{
					Attack("attack_10", 20.0f);
				}
			}
			// Within 2 units the enemy keeps turning toward the player, and every nextAttack
			// seconds Random.Range(0, 12) picks one of the twelve attacks uniformly, each with its
			// own value from 5 to 15.
			if (dist < 2.0f)
			{
				SlerpTo(transform.position, player.transform.position);
				if (timer > nextAttack)
				{
					timer = 0.0f;
					int i = Random.Range(0, 12);
					if (i == 0)
					{
						Attack("attack_0", 5.0f);
					}
					else if (i == 1)
					{
						Attack("attack_1", 10.0f);
					}
					else if (i == 2)
					{
						Attack("attack_2", 15.0f);
					}
					else if (i == 3)
					{
						Attack("attack_3", 10.0f);
					}
					else if (i == 4)
					{
						Attack("attack_4", 10.0f);
					}
					else if (i == 5)
					{
						Attack("attack_5", 15.0f);
					}
					else if (i == 6)
					{
						Attack("attack_6", 10.0f);
					}
					else if (i == 7)
					{
						Attack("attack_7", 15.0f);
					}
					else if (i == 8)
					{
						Attack("attack_8", 10.0f);
					}
					else if (i == 9)
					{
						Attack("attack_9", 10.0f);
					}
					else if (i == 10)
					{
						Attack("attack_10", 15.0f);
					}
					else if (i == 11)
					{
						Attack("attack_11", 15.0f);
					}
				}
			}
			// slerp is true only during the half-second turn inside StartToChase.
			if (slerp) { SlerpTo(transform.position, player.transform.position); }
		}
		else if (enemyHealth.hp > 0 && PlayerHealth.hp <= 0.0f)
        {
			// This is started on every step after the player dies, but the win flag lets only the
			// first run act.
			StartCoroutine("Win");
        }
	}

	IEnumerator StartToStroll()
	{
		nav.ResetPath();
		anim.SetBool("walk", false);
		anim.SetBool("run", false);
		float dist = 0.0f;
		// Offsets of up to 15 on x and z are rerolled until the target lies at least 3 units away,
		// on the enemy's own height.
		while (dist < 3.0f)
		{
			float x = Random.Range(-15.0f, 15.0f);
			float z = Random.Range(-15.0f, 15.0f);
			targetPosition = new Vector3(transform.position.x + x, transform.position.y, transform.position.z + z);
			dist = Vector3.Distance(transform.position, targetPosition);
		}
		yield return new WaitForSeconds(1.0f);
		nav.speed = walkSpeed;
		nav.SetDestination(targetPosition);
		anim.SetBool("walk", true);
	}

	/// <summary>
	/// Compares the position half a second apart; under 0.1 units of movement counts as stuck.
	/// </summary>
	IEnumerator CheckMoving()
	{
		Vector3 positionA = transform.position;
		yield return new WaitForSeconds(0.5f);
		Vector3 positionB = transform.position;
		float dist = Vector3.Distance(positionA, positionB);
		if (dist < 0.1f) { stroll = false; }
	}

	IEnumerator StartToChase()
	{
		nav.ResetPath();
		anim.SetBool("walk", false);
		anim.SetBool("run", false);
		// Idles for 0.5 s, walks while turning for 0.5 s, then runs toward where the player stands
		// at that moment.
		yield return new WaitForSeconds(0.5f);
		anim.SetBool("walk", true);
		anim.SetBool("run", false);
		slerp = true;
		yield return new WaitForSeconds(0.5f);
		slerp = false;
		anim.SetBool("run", true);
		nav.speed = runSpeed;
		targetPosition = player.transform.position;
		nav.SetDestination(targetPosition);
	}

	void SetPlayerPosition()
	{
		anim.SetBool("walk", true);
		anim.SetBool("run", true);
		targetPosition = player.transform.position;
		nav.SetDestination(targetPosition);
	}

	void SlerpTo(Vector3 a, Vector3 b)
    {
		anim.SetBool("walk", true);
		anim.SetBool("run", false);
		Vector3 target = b - a;
		Quaternion rotation = Quaternion.LookRotation(target);
		// With a 0.02 s fixed step the factor is 0.12, so each call closes about 12% of the
		// remaining angle; the direction includes any height difference.
		transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * 6.0f);
	}

	/// <summary>
	/// f is stored as the attack's value next to the sound, flag and animator trigger; the flag is
	/// reset on the next step from the animator state tag.
	/// </summary>
	void Attack(string s, float f)
	{
		enemyAudio.AudioAttack_0();
		enemyAttack.attack = true;
		enemyAttack.value = f;
		anim.SetTrigger(s);
		Debug.Log(s);
	}

	IEnumerator Win()
	{
		if (!win)
		{
			win = true;
			nav.enabled = false;
			anim.SetBool("walk", false);
			anim.SetBool("run", false);
			yield return new WaitForSeconds(2.5f);
			anim.SetTrigger("win");
		}
	}
}
