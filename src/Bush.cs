/*
 * Gives a bush hit points that hoe swings wear down. Each hit shows a health bar above the bush,
 * shakes it and may drop fruit. OnTriggerEnter applies the damage and starts either the Shake or
 * the Die coroutine. Shake always ends by calling SpawnFruit. Die rewards the player with exp and
 * sets trimed, so the next FixedUpdate swaps the bush for its Trimed child; it then enables any
 * item and destroys the object a minute later. The shared timer is reset by each hit and decides
 * both how often hits can land and when the bar hides.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Bush : MonoBehaviour {
    /// <summary>
    /// Start also uses hp as the slider's maximum. With a hit value of 30, hp goes 100, 70, 40, 10,
    /// -20, and the fourth hit starts Die.
    /// </summary>
    public float hp = 100;
    public float exp = 10;
    public float sliderHeight = 2f;
    /// <summary>
    /// Percent chance, from 1 to 100, that SpawnFruit drops a fruit; at 100 it drops one every
    /// time.
    /// </summary>
    public int fruitRate = 100;

    private bool trimed;
    private float timer;
    private Vector3 targetPosition;
    private Camera cam;
    private GameObject canvas;
    private Slider slider;
    private RectTransform sliderPosition;
    private Hits hits;
    private GameObject hitText;
    public bool hasItem;
    private ItemObject itemObject;
    public GameObject fruit;
    private Transform spawner;

    public AudioClip audioDamaged;
    public AudioClip audioDie;
    private AudioSource src;

    private void Start() {
        tag = "bush";
        cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        canvas = GetComponentInChildren<Canvas>().gameObject;
        slider = GetComponentInChildren<Slider>();
        sliderPosition = slider.gameObject.GetComponent<RectTransform>();
        slider.maxValue = hp;
        slider.value = hp;
        // The Canvas component stays disabled until the first hit, while FixedUpdate checks the
        // canvas GameObject's active flag.
        canvas.GetComponent<Canvas>().enabled = false;
        hits = GameObject.Find("Hits").GetComponent<Hits>();
        hitText = GameObject.Find("HitTextObject");
        if (hasItem) {
            itemObject = GetComponent<ItemObject>();
            itemObject.enabled = false;
        }
        spawner = transform.Find("Spawner");
        src = GetComponent<AudioSource>();
        if (src == null) {
            src = gameObject.AddComponent<AudioSource>();
            src.playOnAwake = false;
        }
    }

    private void FixedUpdate() {
        // Counts up only while below 5, so between hits it stays near that cap.
        if (timer < 5) {
            timer += Time.deltaTime;
        }
        if (canvas.activeSelf) {
            Vector3 screenPos = cam.WorldToScreenPoint(new Vector3(transform.position.x, transform.position.y + sliderHeight, transform.position.z));
            sliderPosition.transform.position = new Vector3(screenPos.x, screenPos.y, 0f);
            // Hides the bar once 4 seconds have passed with no hit.
            if (timer > 4f) {
                canvas.SetActive(false);
            }
        }
        // Children after the first are kept 2 units above the bush in screen space.
        if (canvas.transform.childCount > 1) {
            for(int i = 1; i < canvas.transform.childCount; i++) {
                GameObject go = canvas.transform.GetChild(i).gameObject;
                Vector3 screenPos = cam.WorldToScreenPoint(new Vector3(transform.position.x, transform.position.y+2f, transform.position.z));
                go.transform.position = new Vector3(screenPos.x, screenPos.y, 0f);
            }
        }
        // Runs once after Die. The flag is cleared so the swap to the Trimed child, with its Grass
        // component enabled, is not repeated.
        if (trimed) {
            transform.GetComponent<Renderer>().enabled = false;
            transform.GetComponent<SphereCollider>().enabled = false;
            transform.FindChild("Trimed").GetComponent<Renderer>().enabled = true;
            transform.FindChild("Trimed").GetComponent<Grass>().enabled = true;
            trimed = false;
        }
    }

    /// <summary>
    /// Puts a copy of hitText at the screen point 1 unit above pos, under the EnemyCanvas child. It
    /// writes value into the copy's first child's Text and removes the copy after 3 seconds.
    /// </summary>
    public void HitText(Vector3 pos, float value, Color color) {
        Vector3 screenPos = cam.WorldToScreenPoint(new Vector3(pos.x, pos.y + 1f, pos.z));
        Quaternion direction = Quaternion.Euler(0, 0, 0);
        GameObject go = Instantiate(hitText, screenPos, direction);
        go.transform.SetParent(transform.Find("EnemyCanvas").transform);
        go.transform.GetChild(0).GetComponent<Text>().text = value.ToString();
        go.transform.GetChild(0).GetComponent<Text>().color = color;
        Destroy(go, 3f);
    }

    private IEnumerator Shake(int t) {
        for (int i = 0; i < t; i++) {
            Vector3 originalPosition = transform.position;
            // Integer Random.Range excludes 3, so each axis moves by -0.1 to about 0.067.
            transform.position = new Vector3(transform.position.x + Random.Range(-3, 3) / 30f, transform.position.y, transform.position.z + Random.Range(-3, 3) / 30f);
            yield return new WaitForSeconds(.02f);
            // Each step lasts at least 0.02 s and restores the position, so 10 steps shake for at
            // least 0.2 s before SpawnFruit runs.
            transform.position = originalPosition;
        }
        SpawnFruit();
    }

    private void SpawnFruit() {
        if (fruit != null) {
            // Gives 1 to 100. With fruitRate 30, values 1 through 30 spawn a fruit, a 30% chance.
            int rand = Random.Range(1, 101);
            if (rand >= 1 && rand <= fruitRate) {
                GameObject go = Instantiate(fruit, spawner.position, Quaternion.Euler(-90, 0, 0));
                // Each horizontal force part is 0 to 80 and the upward part is 200.
                go.GetComponent<Rigidbody>().AddForce(new Vector3(Random.Range(0, 5) / 10f, 1, Random.Range(0, 5) / 10f) * 200f);
            }
        }
    }

    private IEnumerator Die() {
        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerHealth>().AddExp(exp);

        trimed = true;
        // The death shake also ends in SpawnFruit.
        StartCoroutine("Shake", 20);
        slider.gameObject.SetActive(false);

        // The item is enabled only after this one-second wait.
        yield return new WaitForSeconds(1f);

        if (hasItem) {
            itemObject.enabled = true;
        }

        Destroy(gameObject, 60);
    }

    private void OnTriggerEnter(Collider other) {
        if (other.tag == "hoe") {
            // hp > 0 keeps a dead bush from starting Die again, and the 0.75 s timer spaces hits
            // apart.
            if (PlayerAttack.attack && timer > .75f && hp > 0) {
                timer = 0f;
                canvas.SetActive(true);
                canvas.GetComponent<Canvas>().enabled = true;
                src.clip = audioDamaged;
                src.Play();
                hp -= PlayerAttack.value; 
                slider.value = hp;
                if (hp > 0) { StartCoroutine("Shake", 10); }
                else { StartCoroutine("Die"); }
            }
        }
    }
}
