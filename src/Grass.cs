/*
 * Makes grass that any single hoe hit clears. OnTriggerEnter plays the hit sound and starts Die.
 * Die gives the player exp, may drop a fruit and hides the grass, then enables any item after 1.5
 * seconds and destroys the object a minute later. FixedUpdate keeps timer counting and, while
 * vanish is set, disables the renderer and collider.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Grass : MonoBehaviour {
    private bool vanish;
    private float timer;
    private Vector3 targetPosition;
    private Camera cam;
    private Hits hits;
    private GameObject hitText;
    public bool hasItem;
    private ItemObject itemObject;
    public GameObject fruit;
    private Transform spawner;

    public AudioClip audioDamaged;
    private AudioSource src;

    public float exp = 10;
    /// <summary>
    /// With the default 10, SpawnFruit drops a fruit on about one death in ten.
    /// </summary>
    public int fruitRate = 10;

    void Start () {
        tag = "grass";
        cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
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
            // Sources added here blend halfway between 2D and 3D sound.
            src.spatialBlend = .5f;
        }
    }

    void FixedUpdate () {
        if (timer < 5) {
            timer += Time.deltaTime;
        }
        // Clearing vanish later only stops this step; nothing here turns the renderer and collider
        // back on.
        if (vanish) {
            transform.GetComponent<Renderer>().enabled = false;
            GetComponent<SphereCollider>().enabled = false;
        }
    }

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
            transform.position = new Vector3(transform.position.x + Random.Range(-3, 3) / 30f, transform.position.y, transform.position.z + Random.Range(-3, 3) / 30f);
            yield return new WaitForSeconds(.02f);
            transform.position = originalPosition;
        }
        SpawnFruit();
    }

    private void SpawnFruit() {
        if (fruit != null) {
            // Values run from 1 to 100, so fruitRate acts as the percent chance.
            int rand = Random.Range(1, 101);
            if (rand >= 1 && rand <= fruitRate) {
                // Unlike Bush, the fruit takes the spawner's rotation.
                GameObject go = Instantiate(fruit, spawner.position, spawner.rotation);
                go.GetComponent<Rigidbody>().AddForce(new Vector3(Random.Range(0, 5) / 10f, 1, Random.Range(0, 5) / 10f) * 200f);
            }
        }
    }

    private IEnumerator Die() {
        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerHealth>().AddExp(exp);
        SpawnFruit();
        vanish = true;
        yield return new WaitForSeconds(1.5f);
        vanish = false;

        if (hasItem) {
            itemObject.enabled = true;
        }

        Destroy(gameObject, 60);
    }

    private void OnTriggerEnter(Collider other) {
        if (other.tag == "hoe") {
            // There is no hp here. The timer resets, and the collider is disabled on the next
            // FixedUpdate, so a second hit cannot restart Die.
            if (PlayerAttack.attack && timer > .75f) {
                timer = 0f;
                src.clip = audioDamaged;
                src.Play();
                StartCoroutine("Die");
            }
        }
    }
}
