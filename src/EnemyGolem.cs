/*
 * Runs a golem enemy's AI from FixedUpdate while its health is above zero. Out of combat it
 * wanders to random nearby points. In combat it chases, turns toward and attacks the player, and
 * after the player dies it idles and then goes back to wandering. Movement goes through a
 * NavMeshAgent and animation through the Animator bools walk and run plus attack triggers, while
 * coroutines handle delayed transitions and stuck checks. EnemyHealth.combat selects the mode,
 * EnemyAttack receives the attack state and a per-attack value, and the shared flags and timer
 * pace every step.
 */
using UnityEngine;

using System.Collections;

using System;

public class EnemyGolem : MonoBehaviour

{

    /// <summary>
    /// stroll and chase latch so their setup coroutines start once per transition; slerp makes
    /// FixedUpdate turn toward the player; dash marks a chase retarget that can end in a lunge; win
    /// ends combat logic after the player dies.
    /// </summary>
    bool stroll, chase, slerp, dash, win;

    Animator anim;

    AnimatorStateInfo state;

    UnityEngine.AI.NavMeshAgent nav;

    EnemyAttack enemyAttack;

    EnemyHealth enemyHealth;

    EnemyAudio enemyAudio;

    Vector3 targetPosition;

    GameObject player;

    /// <summary>
    /// timer paces decisions and is reset by each transition; distTimer throttles distance
    /// sampling; dist is refreshed only in the combat branch, so the out-of-combat check reads the
    /// last combat sample.
    /// </summary>
    float timer, distTimer, dist;

    Hits hits;

    float walkSpeed = 2f;

    float runSpeed = 10f;

    /// <summary>
    /// Seconds between random attack rolls at close range.
    /// </summary>
    float nextAttack = 1f;



    void Awake()

    {

        gameObject.tag = "enemy";

        nav = GetComponent<UnityEngine.AI.NavMeshAgent>();

        // Adds an agent if none exists, so the nav calls below always have a component to act on.
        if (nav == null) { nav = gameObject.AddComponent<UnityEngine.AI.NavMeshAgent>(); }

        enemyAttack = GetComponent<EnemyAttack>();

        enemyHealth = GetComponent<EnemyHealth>();

        enemyAudio = GetComponent<EnemyAudio>();

    }



    void Start ()

    {

        anim = GetComponent<Animator>();

        // Root motion stays off except in attack-tagged states, so nav drives walking and attack
        // clips drive the body.
        anim.applyRootMotion = false;

        anim.updateMode = AnimatorUpdateMode.AnimatePhysics;

        player = GameObject.FindGameObjectWithTag("Player");

        hits = GameObject.Find("Hits").GetComponent<Hits>();

    }

    void FixedUpdate ()

    {

        if (enemyHealth.hp > 0)

        {

            // timer stops growing once it reaches 5, but the comparisons against 1, 2 and
            // nextAttack still pass.
            if (timer < 5)

            {

                timer += Time.deltaTime;

            }

            if (distTimer < 2)

            {

                distTimer += Time.deltaTime;

            }

            if (!win)

            {

                if (!enemyHealth.combat) //stroll

                {

                    // Beyond 3 units it wanders, and once a second it checks whether it has
                    // stopped moving.
                    if (dist > 3f)

                    {

                        slerp = false;

                        if (!stroll)

                        {

                            stroll = true;

                            timer = 0;

                            StartCoroutine("StartToStroll");

                        }

                        else if (timer > 1 && slerp == false)

                        {

                            timer = 0;

                            // Clears stroll if the golem moved less than 0.1 in half a second, so
                            // the next frame picks a new target.
                            StartCoroutine("CheckPositions");

                        }

                    }

                    else if (slerp == false)

                    {

                        // Within 3 units out of combat it stops and keeps facing the player
                        // through slerp.
                        nav.ResetPath();

                        slerp = true;

                    }

                    

                }

                else if (enemyHealth.combat && PlayerHealth.hp > 0)

                {

                    state = anim.GetCurrentAnimatorStateInfo(0);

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

                    if (distTimer > 0.5f)

                    {

                        distTimer = 0;

                        // Distance is resampled at most every half second.
                        dist = Vector3.Distance(transform.position, player.transform.position);

                    }

                    

                    // In the 2 to 16 band, the first frame starts StartToChase. After that, once a
                    // second it retargets the player and arms dash if at least 3 units away.
                    // Beyond 16 no chase starts.
                    if (dist <= 16f && dist >= 2f)//chase

                    {

                        stroll = false;

                        if (!chase)

                        {

                            chase = true;

                            timer = 0;

                            StartCoroutine("StartToChase");

                        }

                        else if (timer > 1 && dist >= 3)

                        {

                            timer = 0;

                            SetPlayerPosition();

                            dash = true;

                        }

                    }

                    // An armed dash fires attack_0 as soon as the golem closes under 4 units.
                    if (dist < 4 && dash)

                    {

                        dash = false;

                        timer = 0;

                        Attack("attack_0", 50f);

                    }

                    if (dist < 3)//attack

                    {

                        SlerpTo(transform.position, player.transform.position);

                        if (timer > nextAttack)

                        {

                            timer = 0;

                            // The integer Range excludes its maximum, giving 0 to 5. Rolls 4 and 5
                            // trigger nothing, so about one roll in three skips attacking.
                            int random = UnityEngine.Random.Range(0, 6);

                            if (random == 0)

                            {

                                Attack("attack_0", 50f);

                            }

                            else if (random == 1)

                            {

                                Attack("attack_1", 50f);

                            }

                            else if (random == 2)

                            {

                                Attack("attack_2", 100f);

                            }

                            else if (random == 3)

                            {

                                Attack("attack_3", 75f);

                            }

                        }

                    }

                    // Under 2.5 the path is cleared so the agent stops pressing into the player;
                    // between 2.5 and 3 the path stays.
                    if (dist < 2.5f)

                    {

                        nav.ResetPath();

                    }

                }

                if (slerp) { SlerpTo(transform.position, player.transform.position); }



                // FixedUpdate keeps starting Win until win is set.
                if (PlayerHealth.hp <= 0) { StartCoroutine("Win"); }

            }

            else if (!stroll)

            {

                // After a win the golem restarts wandering, and every two seconds it checks its
                // progress.
                stroll = true;

                timer = 0;

                StartCoroutine("StartToStroll");

            }

            else if (timer > 2)

            {

                timer = 0;

                StartCoroutine("CheckDistances");

            }

        }

    }



    IEnumerator StartToStroll ()

    {

        enemyHealth.combat = false;

        nav.ResetPath();

        anim.SetBool("walk", false);

        anim.SetBool("run", false);

        

        float d = 0;

        // Rerolls offsets within ±15 on x and z until the target is at least 3 units away; height
        // is kept.
        while (d < 3)

        {

            float random = UnityEngine.Random.Range(-15f, 15f);

            float random2 = UnityEngine.Random.Range(-15f, 15f);

            targetPosition = new Vector3(transform.position.x + random, transform.position.y, transform.position.z + random2);

            d = Vector3.Distance(transform.position, targetPosition);

        }

        // A one-second idle precedes walking.
        yield return new WaitForSeconds(1f);

        nav.speed = walkSpeed;

        nav.SetDestination(targetPosition);

        anim.SetBool("walk", true);

    }



    IEnumerator CheckPositions ()

    {

        Vector3 start = transform.position;

        yield return new WaitForSeconds(0.5f);

        Vector3 end = transform.position;

        float d = Vector3.Distance(start, end);

        if (d < 0.1f)

        {

            stroll = false;

        }

    }



    IEnumerator CheckDistances ()

    {

        float d = Vector3.Distance(transform.position, targetPosition);

        yield return new WaitForSeconds(1f);

        float d2 = Vector3.Distance(transform.position, targetPosition);

        float d3;

        // This is the absolute change in distance. Under 1 unit in a second counts as arrived or
        // stalled, which clears stroll so a new target is chosen.
        if (d > d2) { d3 = d - d2; } else { d3 = d2 - d; }

        if (d3 < 1)

        {

            stroll = false;

        }

    }



    IEnumerator StartToChase()

    {

        nav.ResetPath();

        anim.SetBool("walk", false);

        anim.SetBool("run", false);

        yield return new WaitForSeconds(0.5f);

        anim.SetBool("walk", true);

        anim.SetBool("run", true);

        // Turning toward the player for half a second happens before the run starts.
        slerp = true;

        yield return new WaitForSeconds(0.5f);

        slerp = false;

        nav.speed = runSpeed;

        targetPosition = player.transform.position;

        nav.SetDestination(targetPosition);

    }



    void SetPlayerPosition ()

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

        Vector3 dir = b - a;

        Quaternion look = Quaternion.LookRotation(dir);

        // Each call rotates a fraction of the remaining angle; for example at 0.02 s that fraction
        // is 0.06.
        float step = Time.deltaTime * 3f;

        transform.rotation = Quaternion.Slerp(transform.rotation, look, step);

    }



    void Attack (string s, float f)

    {

        enemyAttack.attack = true;

        // The value stored here is 50, 75 or 100, depending on the attack chosen.
        enemyAttack.value = f;

        anim.SetTrigger(s);

        Debug.Log(s);

    }



    IEnumerator Win ()

    {

        if (!win)

        {

            nav.ResetPath();

            anim.SetBool("walk", false);

            anim.SetBool("run", false);

            // The golem idles 4 seconds before combat is cleared and win is set.
            yield return new WaitForSeconds(4f);

            enemyHealth.combat = false;

            slerp = false;

            win = true;

        }

    }

}
