/*
 * A destructible tent with hit points. Player weapons and bombs that enter its trigger lower hp,
 * which is shown on a health slider that follows it on screen. At zero hp it gives experience,
 * releases the children of its Spawner, tilts and sinks, then destroys itself. Start finds the
 * camera, canvas, slider, hit effects and player, and scales hp and exp by the player's rate.
 * FixedUpdate drives one timer that hides the bar 4 s after a hit and limits damage to one hit per
 * 0.5 s; it also keeps the UI over the tent and applies the lean motion. Damaged is the only path
 * into Shake or Die.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnemyTent : MonoBehaviour {
    /// <summary>
    /// Base values; Start multiplies both by PlayerHealth.rate and rounds, e.g. hp 150 with rate
    /// 1.3 gives 195.
    /// </summary>
    public float hp = 150f;
    public float exp = 10f;

    [Header("UI")]
    public float sliderHeight = 2f;
    Camera cam;
    GameObject canvas;
    Slider slider;
    RectTransform sliderPosition;

    Hits hits;
    GameObject hitText;

    [Header("Item Object")]
    public bool hasItem;
    ItemObject itemObject;

    /// <summary>
    /// Child named "Spawner"; on death its children are moved to the tent's parent before it is
    /// hidden.
    /// </summary>
    Transform spawner;  // Just for spawner like bird's nest...

    [Header("Audio")]
    public AudioClip audioDamaged;
    public AudioClip audioDie;
    AudioSource src;

    /// <summary>
    /// Time since the last accepted hit, counting up to just over 5; it hides the bar after 4 s and
    /// gates damage at 0.5 s.
    /// </summary>
    float timer;
    /// <summary>
    /// Set by Die for about 4.5 s, during which FixedUpdate rotates and lowers the tent.
    /// </summary>
    bool lean;
    
    /// <summary>
    /// Start is called before the first frame update
    /// </summary>
    void Start() {
        tag = "enemy";

        // Set UI setting
        cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        // The canvas, slider and slider rect are all found among this tent's children, so the
        // prefab must contain them.
        canvas = GetComponentInChildren<Canvas>().gameObject;
        slider = GetComponentInChildren<Slider>();
        sliderPosition = slider.gameObject.GetComponent<RectTransform>();
        slider.maxValue = hp;
        slider.value = hp;
        // Only the Canvas component is disabled; its GameObject stays active until FixedUpdate
        // hides it, and Damaged turns both back on.
        canvas.GetComponent<Canvas>().enabled = false;

        // Hit effects setting...
        hits = GameObject.Find("Hits").GetComponent<Hits>();
        hitText = GameObject.Find("HitTextObject");

        // ItemObject setting...
        if (hasItem) {
            itemObject = GetComponent<ItemObject>();
            itemObject.enabled = false;
        }

        // Spawner setting...
        spawner = transform.Find("Spawner");

        // Speacial AudioSource...?
        src = GetComponent<AudioSource>();
        // When the object has no AudioSource, a fully 3D one that does not play on awake is added.
        if (src == null) {
            src = gameObject.AddComponent<AudioSource>();
            src.playOnAwake = false;
            src.spatialBlend = 1f;
        }

        PlayerHealth ph = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerHealth>();
        hp = Mathf.Round(hp * ph.rate);
        exp = Mathf.Round(exp * ph.rate);
        // The slider range is set again because hp has just been rescaled.
        slider.maxValue = hp;
        slider.value = hp;
    }

    /// <summary>
    /// Update is called every fixed framerate frame
    /// </summary>
    void FixedUpdate() {
        if (timer < 5f) {
            timer += Time.deltaTime;
        }

        // While the canvas is active, the slider is moved each step to the screen point
        // sliderHeight above the tent.
        if (canvas.activeSelf) {
            Vector3 point = cam.WorldToScreenPoint(new Vector3(transform.position.x, transform.position.y + sliderHeight, transform.position.z));
            sliderPosition.transform.position = new Vector3(point.x, point.y, 0f);

            // The canvas hides once 4 s pass without an accepted hit; Damaged shows it again.
            if (timer > 4f) {
                canvas.SetActive(false);
            }
        }

        // Every canvas child after the first is kept at the screen point 2 units above the tent.
        if (canvas.transform.childCount > 1) {
            for (int i = 1; i < canvas.transform.childCount; i++) {
                GameObject hitText = canvas.transform.GetChild(i).gameObject;
                Vector3 point = cam.WorldToScreenPoint(new Vector3(transform.position.x, transform.position.y + 2f, transform.position.z));
                hitText.transform.position = new Vector3(point.x, point.y, 0f);
            }
        }

        if (lean) {
            // A new speed is picked each step, so the tent tips about its local x at 22–32 degrees
            // per second while sinking 0.5 units per second.
            float speed = Random.Range(22f, 32f);
            transform.Rotate(Vector3.right * Time.deltaTime * speed);
            transform.Translate(Vector3.down * Time.deltaTime / 2);
        }
    }

    /// <summary>
    /// Repeats t times: shifts x and z by an integer from -3 to 2 (the int Range excludes its max)
    /// divided by 30, at most 0.1 units, then restores the position 0.02 s later.
    /// </summary>
    IEnumerator Shake(int t) {
        for (int i = 0; i < t; i++) {
            Vector3 originalPosition = transform.position;
            float offsetX, offsetZ;
            offsetX = Random.Range(-3, 3);
            offsetX = offsetX / 30f;
            offsetZ = Random.Range(-3, 3);
            offsetZ = offsetZ / 30f;
            transform.position = new Vector3(transform.position.x + offsetX, transform.position.y, transform.position.z + offsetZ);
            yield return new WaitForSeconds(0.02f);
            transform.position = originalPosition;
        }
    }

    IEnumerator Die() {
        // Detach Spanwer's children...
        for (int i = spawner.childCount - 1; i >= 0; i--) {
            spawner.GetChild(i).SetParent(transform.parent);
        }
        spawner.gameObject.SetActive(false);

        // Get player's exp!
        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerHealth>().AddExp(exp);
        hits.HitText(transform.position, "+ " + exp.ToString() + " EXP", Color.white);

        // Drops the "enemy" tag that Start assigned.
        tag = "Untagged";

        // Lean...
        lean = true;
        src.pitch = 1.5f;
        src.clip = audioDie;
        src.Play();
        // After 0.5 s of leaning the item is enabled and the slider hidden; leaning goes on 4 s
        // more, then the object is destroyed 0.5 s later.
        yield return new WaitForSeconds(0.5f);
        // Get an item
        if (hasItem) {
            itemObject.enabled = true;
        }
        slider.gameObject.SetActive(false);
        yield return new WaitForSeconds(4f);

        lean = false;
        yield return new WaitForSeconds(0.5f);
        Destroy(gameObject);
    }

    /// <summary>
    /// Shows the bar, plays the hit sound at pitch 0.85 and subtracts val from hp; it then shakes
    /// the tent for 10 cycles if hp is still above zero, or starts Die otherwise.
    /// </summary>
    void Damaged(float val) {
        canvas.SetActive(true);
        canvas.GetComponent<Canvas>().enabled = true;
        src.pitch = 0.85f;
        src.clip = audioDamaged;
        src.Play();
        hp -= val;
        slider.value = hp;

        // Once hp is at or below zero, OnTriggerEnter's hp > 0 check blocks further hits, so Die
        // starts only once.
        if (hp > 0f) {
            StartCoroutine("Shake", 10);
        }
        else {
            StartCoroutine("Die");
        }
    }

    void OnTriggerEnter(Collider other) {
        if (other.tag=="playerWeapon" || other.tag=="axe" || other.tag == "pickaxe" || other.tag == "hoe") {
            // Weapon hits count only while the static PlayerAttack.attack is set and at least 0.5
            // s have passed since the last accepted hit.
            if (PlayerAttack.attack && timer > 0.5f && hp > 0f) {
                timer = 0f;
                Damaged(PlayerAttack.value);
            }
        }

        if (other.tag == "bomb" && timer > 0.5f && hp > 0f) {
            timer = 0f;
            hits.BombDamaged(transform.TransformPoint(0f, 1f, 0f));
            // Int Range excludes its max, so bomb damage is a whole number from 40 to 60.
            float val = Random.Range(40, 61);
            Damaged(val);
        }
    }
}
