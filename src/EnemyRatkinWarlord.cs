/*
 * Drives a heavier melee enemy each physics step from its sampled distance to the player. From 10
 * units out it wanders, and between 10 and 2 it runs at the player, re-aiming every second. Under
 * 2 it faces the player and picks one of twelve attacks whenever 1.2 s have passed on the shared
 * timer. Each re-aim arms a dash, and the next step inside 4 units spends it on attack_10 or
 * attack_11 for 20 damage. The animator's combat bool follows a 6-unit threshold. One timer serves
 * stroll checks, re-aiming and attack cooldowns; the wander, chase and turning coroutines repeat
 * the same timings as the slave enemy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class EnemyRatkinWarlord : MonoBehaviour 
{
    bool stroll;
    bool chase;
    /// <summary>
    /// Set on each re-aim and cleared by the single lunge it allows.
    /// </summary>
    bool dash;
    bool slerp;
    bool sink;
    bool win;

    float walkSpeed = 2f;
    float runSpeed = 6f;
    /// <summary>
    /// Seconds on the shared timer between close-range attacks.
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
    float timer;
    float distTimer;
    /// <summary>
    /// dist begins at 0, so the close-range branch runs until the first sample.
    /// </summary>
    float dist;
    Hits hits;

    void Awake ()
    {
        // Retags itself "enemy" and adds a NavMeshAgent if missing.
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
            // An attack-tagged animator state enables root motion and marks the attack live,
            // overriding Attack's setting from the last step.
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
                // While strolling, the distance is refreshed once per second when Random.Range(0,
                // 3) returns 1 or 2, a 2 in 3 chance; otherwise every 0.5 s.
                if (distTimer > 1)
                {
                    distTimer = 0;
                    int i = Random.Range (0, 3);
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
                // The first step in this band cancels a pending chase start and begins a stroll.
                // Later steps run CheckMoving each second to detect stopping.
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
                // Replaced in the same step by the 6-unit check below.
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
                        // Arms the dash after each re-aim.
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
            // The lunge resets timer, delaying the next close attack by at least 1.2 s.
            if (dist < 4f && dash)
            {
                dash = false;
                timer = 0;
                int i = Random.Range (0, 2);
                if (i == 0)
                {
                    Attack ("attack_10", 20f);
                }
                else if (i == 1)
                {
                    Attack ("attack_11", 20f);
                }
            }
            if (dist < 2f)
            {
                SlerpTo (transform.position, player.transform.position);
                if (timer > nextAttack)
                {
                    timer = 0;
                    // Random.Range(0, 12) gives 0 to 11, each with a 1 in 12 chance. attack_10 and
                    // attack_11 deal 15 here but 20 as a dash.
                    int i = Random.Range (0, 12);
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
                    else if (i == 9)
                    {
                        Attack ("attack_9", 10f);
                    }
                    else if (i == 10)
                    {
                        Attack ("attack_10", 15f);
                    }
                    else if (i == 11)
                    {
                        Attack ("attack_11", 15f);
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
            // Called every step once the player is dead; the win flag makes repeats end at once.
            StartCoroutine ("Win");
        }
    }

    /// <summary>
    /// Rejects random points under 3 units away, waits 1 s, then walks to the chosen point at
    /// walkSpeed.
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
    /// Movement under 0.1 units across 0.5 s clears stroll, so the next step starts a new wander.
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
    /// A 0.5 s stop, a 0.5 s turn toward the player, then a run at runSpeed to the player's
    /// position at that instant.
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
    /// Eases rotation toward the target by a Time.deltaTime * 6 fraction per call and sets the walk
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
    /// Passes the damage to EnemyAttack and fires the trigger; the animator tag check on the next
    /// step then governs the attack flag.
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
    /// Runs its body once, disabling the agent and triggering the win animation after 2.5 s.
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
