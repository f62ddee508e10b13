/*
 * Drives a ranged enemy each physics step from its sampled distance to the player. Beyond 14 units
 * it wanders to random points, and from 14 to 8 it runs toward the player. Under 8 it stops and
 * turns to face the player, from just under 12 down to 3 it fires a raycast shot whenever 1.5 s
 * have passed on the shared timer, and under 3 it picks one of nine melee attacks. The bands
 * overlap, so between 8 and 12 it both approaches and shoots. One timer serves stroll checks,
 * chase re-aiming and attack cooldowns, and each branch resets it. It writes EnemyHealth.combat
 * plus EnemyAttack's flag and damage, and plays a win animation once the player's hp reaches zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class EnemyRatkinGunner : MonoBehaviour 
{
    /// <summary>
    /// Marks which movement mode has been started, so each branch launches its coroutine only on
    /// the first step it applies.
    /// </summary>
    bool stroll;
    bool chase;
    /// <summary>
    /// True during the turning half second in StartToChase, when FixedUpdate rotates toward the
    /// player.
    /// </summary>
    bool slerp;
    /// <summary>
    /// Guards Win so its body runs once.
    /// </summary>
    bool win;

    float walkSpeed = 2f;
    float runSpeed = 6f;
    /// <summary>
    /// Seconds on the shared timer required between shots or melee attacks.
    /// </summary>
    float nextAttack = 1.5f;

    /// <summary>
    /// Transform handed to Hits.GunShot when a shot goes off.
    /// </summary>
    public GameObject gunPoint;

    Animator anim;
    AnimatorStateInfo state;
    NavMeshAgent nav;
    EnemyAttack enemyAttack;
    EnemyHealth enemyHealth;
    EnemyAudio enemyAudio;
    Vector3 targetPosition;
    GameObject player;
    PlayerHealth playerHealth;
    /// <summary>
    /// timer caps near 5 and distTimer near 2. dist starts at 0, so until the first sample the
    /// close-range branches run.
    /// </summary>
    float timer;
    float distTimer;
    float dist;
    Hits hits;

    void Awake ()
    {
        // Retags itself "enemy" and adds a NavMeshAgent if none is attached.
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
        // Root motion starts off and is enabled only while the animator is in a state tagged
        // attack.
        anim.applyRootMotion = false;
        // Animator advances in the physics loop, in step with this FixedUpdate.
        anim.updateMode = AnimatorUpdateMode.AnimatePhysics;
        player = GameObject.FindGameObjectWithTag("Player");
        playerHealth = player.GetComponent<PlayerHealth> ();
        hits = GameObject.Find ("Hits").GetComponent<Hits> ();
    }

    void FixedUpdate ()
    {
        // PlayerHealth.hp is read as a static value shared by all enemies.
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
            // While an attack-tagged state plays, the animation moves the body and EnemyAttack is
            // told an attack is live. This overrides whatever Attack set on the previous step.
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

            if (!enemyHealth.combat)
            {
                // Out of combat the distance is refreshed once per second, and only on a roll of 1
                // from Random.Range(0, 2), so it averages about 2 s between refreshes. In combat
                // it refreshes every 0.5 s.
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
            // Combat state and the animator's combat bool both follow the 14-unit threshold.
            if (dist > 14)
            {
                enemyHealth.combat = false;
                anim.SetBool ("combat", false);
            }
            else
            {
                enemyHealth.combat = true;
                anim.SetBool ("combat", true);
            }

            if (dist > 14)
            {
                chase = false;
                // The first step beyond 14 cancels any pending chase and starts a stroll.
                // Afterwards CheckMoving runs each second, and when it finds the enemy stopped it
                // clears stroll, so the next step picks a new point.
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
            if (dist <= 14 && dist >= 8)
            {
                stroll = false;
                if (!chase)
                {
                    chase = true;
                    timer = 0;
                    StartCoroutine ("StartToChase");
                }
                else
                {
                    // Re-aims at the player's current position once a second, but only while 12 or
                    // more units away, where the fire branch does not use the timer.
                    if (timer > 1 && dist >= 12)
                    {
                        timer = 0;
                        SetPlayerPosition ();
                    }
                }
            }
            if (dist < 8)
            {
                // Called every step under 8, so the agent holds still while SlerpTo turns it.
                nav.ResetPath ();
                SlerpTo (transform.position, player.transform.position);
            }
            if (dist < 12 && dist >= 3)
            {
                // Fire resets the same timer used by the other branches, so shots come at least
                // 1.5 s apart.
                if (timer > nextAttack)
                {
                    timer = 0;
                    StartCoroutine ("Fire");
                }
            }
            if (dist < 3)
            {
                SlerpTo (transform.position, player.transform.position);
                if (timer > nextAttack)
                {
                    timer = 0;
                    // Random.Range(0, 9) gives 0 to 8, each with a 1 in 9 chance. Damage is 15 for
                    // even picks and 10 for odd ones.
                    int i = Random.Range (0, 9);
                    if (i == 0)
                    {
                        Attack ("attack_0", 15f);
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
            // Reached every step after the player dies; the win flag makes later calls end at
            // once.
            StartCoroutine ("Win");
        }
    }

    /// <summary>
    /// Picks a random point up to ±15 units on x and z at the current height, redrawing any under 3
    /// units away (x=1, z=2 gives about 2.24 and is redrawn). It then idles 1 s and walks there at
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
    /// Compares positions 0.5 s apart; under 0.1 units of movement counts as stuck or arrived and
    /// clears stroll.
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
    /// Stands for 0.5 s, walks in place while turning for 0.5 s, then runs at runSpeed to where the
    /// player was at that moment. The destination does not follow the player unless
    /// SetPlayerPosition runs.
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
        // Also cleared by StopCoroutine only if the coroutine is stopped before this line.
        slerp = false;
        anim.SetBool("run", true);
        nav.speed = runSpeed;
        targetPosition = player.transform.position;
        nav.SetDestination(targetPosition);
    }

    /// <summary>
    /// Sends the agent to the player's present position with both walk and run set.
    /// </summary>
    void SetPlayerPosition()
    {
        anim.SetBool("walk", true);
        anim.SetBool("run", true);
        targetPosition = player.transform.position;
        nav.SetDestination(targetPosition);
    }

    /// <summary>
    /// Each call covers a Time.deltaTime * 6 fraction of the remaining turn; with a 0.02 s step
    /// that is 12%. dir keeps the height difference, so the body can tilt up or down.
    /// </summary>
    void SlerpTo(Vector3 startObject, Vector3 targetObject)
    {
        anim.SetBool("walk", true);
        anim.SetBool("run", false);
        Vector3 dir = targetObject - startObject;
        Quaternion rot = Quaternion.LookRotation (dir);
        transform.rotation = Quaternion.Slerp (transform.rotation, rot, Time.deltaTime * 6);
    }

    IEnumerator Fire()
    {
        anim.SetTrigger ("fire");
        // The ray is cast 0.5 s after the fire trigger, so the facing at that moment decides the
        // hit.
        yield return new WaitForSeconds (0.5f);
        hits.GunShot (gunPoint.transform);
        Vector3 rayOrigin = transform.TransformPoint (new Vector3 (0f, 1f, 0f));
        // Difference of two transformed points gives the local forward axis in world space (scaled
        // by the object's scale); Ray normalises it.
        Vector3 rayDirection = transform.TransformPoint (new Vector3 (0f, 1f, 1f)) - transform.TransformPoint (new Vector3 (0f, 1f, 0f));
        Ray ray = new Ray(rayOrigin, rayDirection);                
        Debug.DrawRay(ray.origin, ray.direction * 20.0f);
        RaycastHit hit;
        // Only colliders on the Ignore Raycast layer are tested, within 10 units. A hit counts
        // only if that collider is tagged Player.
        int layerMask = LayerMask.GetMask("Ignore Raycast");
        if (Physics.Raycast(ray, out hit, 10.0f, layerMask))
        {
            if (hit.collider.tag == "Player")
            {
                // Each gun hit passes 50 damage and the hit transform to PlayerHealth.
                playerHealth.DamagedByGun (hit.collider.transform, 50);
            }
        }
    }

    /// <summary>
    /// Plays the attack sound, hands the damage to EnemyAttack, and fires the animator trigger. The
    /// next FixedUpdate resets the attack flag to match the animator's state tag.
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
    /// Disables the agent, stops walking, and waits 2.5 s before triggering the win animation.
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
