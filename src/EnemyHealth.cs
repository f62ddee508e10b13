/*
 * Tracks an enemy's hit points and reacts when a player weapon enters its trigger. OnTriggerEnter
 * rolls a full hit, a parry or a block, subtracts damage, updates the health bar, spawns a
 * floating damage number, and starts Die once hp reaches zero. FixedUpdate keeps the bar and the
 * numbers pinned above the enemy in screen space. It hides them five seconds after the last
 * accepted hit, or once the player is more than 16 units away, and sinks the body after death. Die
 * grants experience, enables an ItemObject if one is attached, and destroys the object. The public
 * combat flag is also written by the gunner movement script.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;

public class EnemyHealth : MonoBehaviour 
{
    public Race race;
    /// <summary>
    /// Starting value becomes the bar's maximum in Start. It drops with each hit, and at zero or
    /// below it blocks further hits and lets the body sink.
    /// </summary>
    public float hp = 100f;
    public float exp = 10f;
    /// <summary>
    /// World units above the pivot at which the health bar is drawn.
    /// </summary>
    public float sliderHeight = 2f;
    /// <summary>
    /// Seconds Die waits after granting experience before the body starts to sink.
    /// </summary>
    public float beforeSink = 10f;

    /// <summary>
    /// Set by any accepted hit and cleared when the player is over 16 units away; parry and block
    /// enable those outcomes in the hit roll.
    /// </summary>
    public bool combat;
    public bool parry;
    public bool block;

    /// <summary>
    /// Set by Die near its end; from then on FixedUpdate lowers the body each step.
    /// </summary>
    bool sink;

    /// <summary>
    /// Seconds since the last accepted hit. It drives both the five-second bar hide and the
    /// half-second gap required between hits.
    /// </summary>
    float timer;
    /// <summary>
    /// Throttles the player-distance check to about once per second.
    /// </summary>
    float distTimer;
    float dist;

    Animator anim;
    NavMeshAgent nav;
    GameObject player;
    Camera cam;
    GameObject canvas;
    Slider slider;
    RectTransform sliderPosition;
    Hits hits;
    GameObject hitText;
    ItemObject itemObject;

    void Start () 
    {
        anim = GetComponent<Animator> ();
        nav = GetComponent<NavMeshAgent> ();
        player = GameObject.FindGameObjectWithTag ("Player");
        cam = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<Camera> ();
        canvas = GetComponentInChildren<Canvas> ().gameObject;
        slider = GetComponentInChildren<Slider> ();
        sliderPosition = slider.gameObject.GetComponent<RectTransform> ();
        // Max and value both start at hp, so the bar begins full and shrinks in the same units as
        // damage.
        slider.maxValue = hp;
        slider.value = hp;
        // Bar stays hidden until the first accepted hit.
        canvas.SetActive (false);
        hits = GameObject.Find ("Hits").GetComponent<Hits> ();
        hitText = GameObject.Find ("HitTextObject");
        itemObject = GetComponent<ItemObject> ();
        // Any ItemObject stays disabled while alive and is switched on by Die.
        if (itemObject != null)
        {
            itemObject.enabled = false;
        }
    }

    void FixedUpdate () 
    {
        // Stops counting at 10, but the reset at 5 below keeps it within roughly 0 to 5.
        if (timer < 10)
        {
            timer += Time.deltaTime;
        }
        if (distTimer < 2)
        {
            distTimer += Time.deltaTime;
        }
        // After 5 s without an accepted hit the bar is hidden. Because timer returns to 0, a hit
        // in the next half second is ignored.
        if (timer > 5)
        {
            timer = 0;
            canvas.SetActive (false);
        }
        if (canvas.activeSelf || combat)
        {
                // Distance is refreshed about once per second, and the last value is reused in
                // between.
                if (distTimer > 1)
            {
                distTimer = 0;
                dist = Vector3.Distance (transform.position, player.transform.position);
            }
            // The player being more than 16 units away ends combat and hides the bar, even if hit
            // recently.
            if (dist > 16)
            {
                combat = false;
                canvas.SetActive (false);
            }
        }
        if (canvas.activeSelf)
        {
            // Projects a point sliderHeight above the pivot to screen pixels; z is zeroed so only
            // the x and y position on screen is used.
            Vector3 screenPosition = cam.WorldToScreenPoint (new Vector3 (transform.position.x, transform.position.y + sliderHeight, transform.position.z));
            sliderPosition.transform.position = new Vector3 (screenPosition.x, screenPosition.y, 0);
        }
        if (canvas.activeSelf && canvas.transform.childCount > 1)
        {
            // Child 0 is skipped as the bar. Every later child, such as the numbers added by
            // HitText, is placed 2 units above the pivot, so they all share one spot.
            for (int i = 1; i < canvas.transform.childCount; i++)
            {
                GameObject text = canvas.transform.GetChild(i).gameObject;
                Vector3 screenPosition = cam.WorldToScreenPoint (new Vector3 (transform.position.x, transform.position.y + 2, transform.position.z));
                text.transform.position = new Vector3 (screenPosition.x, screenPosition.y, 0);
            }
        }
        // Moves down 0.5 units per second; with the 2 s delayed Destroy in Die, the body sinks
        // about 1 unit before removal.
        if (hp <= 0 && sink)
        {
            transform.Translate (Vector3.down * Time.deltaTime * 0.5f);
        }
    }

    /// <summary>
    /// Runs once when hp first reaches zero. Later hits are refused by the hp &gt; 0 check, so it
    /// is not restarted.
    /// </summary>
    IEnumerator Die()
    {
        nav.enabled = false;
        anim.SetBool ("walk", false);
        anim.SetBool ("run", false);
        anim.SetTrigger ("die");
        // Bar is hidden and experience granted 0.75 s after the death trigger.
        yield return new WaitForSeconds(0.75f);
        slider.gameObject.SetActive (false);
        player.GetComponent<PlayerHealth> ().AddExp (exp);
        hits.HitText (this.transform.position, "+ " + exp.ToString() + " EXP", Color.white);
        if (itemObject != null)
        {
            itemObject.enabled = true;
        }
        // Body lies still for beforeSink seconds before sinking starts.
        yield return new WaitForSeconds (beforeSink);
        sink = true;
        // Destroy is delayed 2 s so the sinking is visible; StopAllCoroutines then ends any
        // coroutine still running on this component.
        Destroy (gameObject, 2);
        StopAllCoroutines ();
    }

    /// <summary>
    /// Spawns a copy of the hitText object at the screen point 1 unit above pos, writes value in
    /// the given color into its first child's Text, and removes it after 3 s. FixedUpdate
    /// repositions it meanwhile.
    /// </summary>
    public void HitText (Vector3 pos, float value, Color color)
    {
        Vector3 position = cam.WorldToScreenPoint (new Vector3 (pos.x, pos.y + 1f, pos.z));
        Quaternion quat = Quaternion.Euler (0, 0, 0);
        GameObject textTrg = Instantiate(hitText, position, quat);
        // transform.Find looks only at direct children named EnemyCanvas.
        textTrg.transform.SetParent (transform.Find ("EnemyCanvas").transform);
        textTrg.transform.GetChild (0).GetComponent<Text> ().text = value.ToString();
        textTrg.transform.GetChild (0).GetComponent<Text>().color = color;
        Destroy (textTrg, 3);
    }

    void OnTriggerEnter (Collider other)
    {
        // Any of these four tags counts as a player weapon.
        if (other.tag == "playerWeapon" || other.tag == "axe" || other.tag == "pickaxe" || other.tag == "hoe")
        {
            // Requires the player's static attack flag, a living enemy, and over 0.5 s since the
            // last accepted hit, so repeated contacts from one swing within that gap count once.
            if (PlayerAttack.attack && hp > 0 && timer > 0.5f)
            {
                timer = 0;
                combat = true;
                canvas.SetActive (true);
                // Random.Range with int bounds returns 0 to 3. A 1 becomes a parry only if parry
                // is set, a 2 becomes a block only if block is set, and everything else is a full
                // hit. With both flags set that gives 1/4 parry, 1/4 block and 1/2 full.
                int i = Random.Range (0, 4);
                if (i == 1 && parry)
                {
                    i = 1;
                }
                else if (i == 2 && block)
                {
                    i = 2;
                }
                else
                {
                    i = 0;
                }
                if (i == 0)
                {
                    hits.Damaged (other.transform);
                    HitText (this.transform.position, PlayerAttack.value, Color.red);
                    hp -= PlayerAttack.value;
                    slider.value = hp;
                    if (hp > 0)
                    {
                        anim.SetTrigger ("damaged");
                    } 
                    else
                    {
                        StartCoroutine("Die");
                    }
                }
                else if (i == 1)
                {
                    hits.Parry (other.transform);
                    // A parried hit takes two thirds of the damage, rounded: 20 / 1.5 = 13.33,
                    // which becomes 13.
                    float value = Mathf.Round(PlayerAttack.value / 1.5f);
                    HitText (this.transform.position, value, Color.red);
                    hp -= value;
                    slider.value = hp;
                    if (hp > 0)
                    {
                        anim.SetTrigger ("parry");
                    } 
                    else
                    {
                        StartCoroutine("Die");
                    }
                }
                else if (i == 2)
                {
                    // A block deals no damage, but the timer reset above still starts the
                    // half-second gap.
                    hits.Block (other.transform);
                    anim.SetTrigger ("block");
                }
             }
        }
    }
}
