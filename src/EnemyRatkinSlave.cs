/*
 * Drives a melee enemy each physics step from its sampled distance to the player. From 10 units
 * out it wanders, and between 10 and 2 it runs at the player, re-aiming every second. Under 2 it
 * faces the player and picks one of nine attacks whenever 1.2 s have passed on the shared timer.
 * Each re-aim arms a dash, so the next step inside 4 units launches one lunge attack for 20
 * damage. The animator's combat bool follows a separate 6-unit threshold. A single timer is shared
 * by stroll checks, re-aiming and attack cooldowns, and every branch that acts resets it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class EnemyRatkinSlave : MonoBehaviour 
{
    bool stroll;
    bool chase;
    /// <summary>
    /// Armed by each re-aim in the chase band and consumed by one lunge attack within 4 units.
    /// </summary>
    bool dash;
    bool slerp;
    bool sink;
    bool win;

    float walkSpeed = 2f;
    float runSpeed = 6f;
    /// <summary>
    /// Seconds on the shared timer required between close-range attacks.
    /// </summary>
    float nextAttack = 1.2f;

    Animator anim;
    AnimatorStateInfo state;
    NavMeshAgent nav;
    EnemyAttack enemyAttack;
    EnemyHealth enemyHealth;
    EnemyAudio enemyAudio;
    Vector3 targetPosition;
    GameObject player;
    /// <summary>
    /// dist starts at 0, so before the first sample the close-range branch runs.
    /// </summary>
    float timer;
    float distTimer;
    float dist;
    Hits hits;

    void Awake ()
    {
        // Retags itself "enemy" and adds a NavMeshAgent if none is present.
        gameObject.tag = "enemy";
        nav = GetComponent<NavMeshAgent> ();
        if (nav == null)
        {
            nav = gameObject.AddComponent<NavMeshAgent> ();
        }
        enemyAttack = GetComponent<EnemyAttack> ();
        enemyHealth = GetComponent<EnemyHealth> ();
        enemyAudio = GetComponent<EnemyAudio> ();
    }

    void Start ()
    {
        anim = GetComponent<Animator>();
        anim.applyRootMotion = false;
        anim.updateMode = AnimatorUpdateMode.AnimatePhysics;
        player = GameObject.FindGameObjectWithTag("Player");
        hits = GameObject.Find ("Hits").GetComponent<Hits> ();
    }

    void FixedUpdate ()
    {
        if (enemyHealth.hp > 0 && PlayerHealth.hp > 0)
        {
            if (timer < 5)
            {
                timer += Time.deltaTime;
            }
            if (distTimer < 2)
            {
                distTimer += Time.deltaTime;
            }

            state = anim.GetCurrentAnimatorStateInfo (0);
            // During attack-tagged states, root motion moves the body and EnemyAttack reports an
            // attack, overriding what Attack set earlier.
            if (state.IsTag ("attack"))
            {
                anim.applyRootMotion = true;
                enemyAttack.attack = true;
            }
            else
            {
                anim.applyRootMotion = false;
                enemyAttack.attack = false;
            }

            if (stroll)
            {
                // While strolling, distance is refreshed once per second on a 1 in 2 roll;
                // otherwise it is refreshed every 0.5 s.
                if (distTimer > 1)
                {
                    distTimer = 0;
                    int i = Random.Range (0, 2);
                    if (i > 0)
                    {
                        dist = Vector3.Distance (transform.position, player.transform.position);
                    }
                } 
            }
            else
            {
                if (distTimer > 0.5f)
                {
                    distTimer = 0;
                    dist = Vector3.Distance (transform.position, player.transform.position);
                }
            }

            if (dist >= 10f)
            {
                chase = false;
                // Entering the stroll band cancels any pending chase start. CheckMoving then runs
                // each second and clears stroll when the enemy has stopped, triggering a fresh
                // stroll.
                if (!stroll)
                {
                    stroll = true;
                    timer = 0;
                    StopCoroutine ("StartToChase");
                    StartCoroutine ("StartToStroll");
                }
                else
                {
                    if (timer > 1)
                    {
                        timer = 0;
                        StartCoroutine ("CheckMoving");
                    }
                }
            }
            if (dist < 10f && dist >= 2f)
            {
                stroll = false;
                // Overwritten in the same step by the 6-unit check below, so the final value
                // depends on that threshold alone.
                anim.SetBool ("combat", false);
                if (!chase)
                {
                    chase = true;
                    timer = 0;
                    StartCoroutine ("StartToChase");
                }
                else
                {
                    if (timer > 1)
                    {
                        timer = 0;
                        SetPlayerPosition ();
                        // Each re-aim arms one dash.
                        dash = true;
                    }
                }
            }
            if (dist > 6f)
            {
                anim.SetBool ("combat", false);
            }
            else
            {
                anim.SetBool ("combat", true);
            }
            // The dash resets timer, so the first regular attack inside 2 units comes at least 1.2
            // s later.
            if (dist < 4f && dash)
            {
                dash = false;
                timer = 0;
                // Random.Range(0, 2) gives 0 or 1, an even split between the two lunges.
                int i = Random.Range (0, 2);
                if (i == 0)
                {
                    Attack ("attack_1", 20f);
                }
                else if (i == 1)
                {
                    Attack ("attack_6", 20f);
                }
            }
            if (dist < 2f)
            {
                // Turns toward the player every step inside 2 units; the agent keeps any path set
                // earlier.
                SlerpTo (transform.position, player.transform.position);
                if (timer > nextAttack)
                {
                    timer = 0;
                    // Values 0 to 8, each with a 1 in 9 chance. Damage is 5 for attack_0 and 10 or
                    // 15 for the others.
                    int i = Random.Range (0, 9);
                    if (i == 0)
                    {
                        Attack ("attack_0", 5f);
                    }
                    else if (i == 1)
                    {
                        Attack ("attack_1", 10f);
                    }
                    else if (i == 2)
                    {
                        Attack ("attack_2", 15f);
                    }
                    else if (i == 3)
                    {
                        Attack ("attack_3", 10f);
                    }
                    else if (i == 4)
                    {
                        Attack ("attack_4", 10f);
                    }
                    else if (i == 5)
                    {
                        Attack ("attack_5", 15f);
                    }
                    else if (i == 6)
                    {
                        Attack ("attack_6", 10f);
                    }
                    else if (i == 7)
                    {
                        Attack ("attack_7", 15f);
                    }
                    else if (i == 8)
                    {
                        Attack ("attack_8", 10f);
                    }
                }
            }
            if (slerp)
            {
                SlerpTo (transform.position, player.transform.position);
            }
        }
        else if (enemyHealth.hp > 0 && PlayerHealth.hp <= 0)
        {
            // Repeated each step after the player dies; the win flag in Win keeps it to one run.
            StartCoroutine ("Win");
        }
    }

    /// <summary>
    /// Redraws random offsets of up to ±15 on x and z until the point is at least 3 units away,
    /// idles 1 s, then walks there.
    /// </summary>
    IEnumerator StartToStroll()
    {
        nav.ResetPath();
        anim.SetBool("walk", false);
        anim.SetBool("run", false);
        float distance = 0;
        while(distance < 3)
        {
            float z = Random.Range(-15f, 15f);
            float x = Random.Range(-15f, 15f);
            targetPosition = new Vector3 (transform.position.x + x, transform.position.y, transform.position.z + z);
            distance = Vector3.Distance(transform.position, targetPosition);
        }
        yield return new WaitForSeconds(1);
        nav.speed = walkSpeed;
        nav.SetDestination(targetPosition);
        anim.SetBool("walk", true);
    }

    /// <summary>
    /// Less than 0.1 units moved in 0.5 s counts as stopped and clears stroll.
    /// </summary>
    IEnumerator CheckMoving()
    {
        Vector3 start = transform.position;
        yield return new  WaitForSeconds(0.5f);
        Vector3 end = transform.position;
        float dist = Vector3.Distance (start, end);
        if (dist < 0.1f)
        {
            stroll = false;
        }
    }

    /// <summary>
    /// Pauses, turns toward the player for 0.5 s via the slerp flag, then runs to the player's
    /// position as sampled at the end.
    /// </summary>
    IEnumerator StartToChase()
    {
        nav.ResetPath ();
        anim.SetBool("walk", false);
        anim.SetBool("run", false);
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

    /// <summary>
    /// Rotates by a Time.deltaTime * 6 share of the remaining angle per call and sets the walk
    /// animation.
    /// </summary>
    void SlerpTo(Vector3 startObject, Vector3 targetObject)
    {
        anim.SetBool("walk", true);
        anim.SetBool("run", false);
        Vector3 dir = targetObject - startObject;
        Quaternion rot = Quaternion.LookRotation (dir);
        transform.rotation = Quaternion.Slerp (transform.rotation, rot, Time.deltaTime * 6);
    }

    /// <summary>
    /// Plays the sound, stores the damage in EnemyAttack, and fires the trigger; the next step's
    /// tag check resets the flag.
    /// </summary>
    void Attack(string s, float f)
    {
        enemyAudio.AudioAttack_0();
        enemyAttack.attack = true;
        enemyAttack.value = f;
        anim.SetTrigger(s);
        Debug.Log (s);
    }

    /// <summary>
    /// Guarded by win, so the agent is disabled and the win trigger fires once, 2.5 s after the
    /// player dies.
    /// </summary>
    IEnumerator Win()
    {
        if (!win)
        {
            win = true;
            nav.enabled = false;
            anim.SetBool ("walk", false);
            anim.SetBool ("run", false);
            yield return new WaitForSeconds (2.5f);
            anim.SetTrigger ("win");
        }
    }
}
