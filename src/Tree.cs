/*
 * A choppable tree with random health. Axe hits during a player attack, and bomb contacts, lower
 * hp, show a floating health bar and hit text, shake the tree and may spawn fruit. When hp reaches
 * zero, Die grants experience, untags the tree, tips it over, enables the item objects on its
 * Trunk and Leaves children, and later destroys it. timer counts seconds since the last hit, stops
 * growing once it passes 5, and serves as both the hit cooldown and the bar's hide delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Tree : MonoBehaviour
{
	private bool lean;
	private float timer;
	private Vector3 targetPosition;
	private Camera cam;
	private GameObject canvas;
	private Slider slider;
	private RectTransform sliderPosition;
	private Hits hits;
	private GameObject hitText;
	
	public bool hasItem;
	private ItemObject[] itemObjects;

	public GameObject fruit;
	private Transform spawner;

	public float hp = 100;
	public float exp = 5;
	public float sliderHeight = 2;
	public int fruitRate = 100;
	
	public AudioClip audioDamaged;
	public AudioClip audioDie;
	private AudioSource src;

	private void Start()
	{	
		tag = "tree";
		
		cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		
		canvas = GetComponentInChildren<Canvas>().gameObject;
		slider = GetComponentInChildren<Slider>();
		sliderPosition = slider.gameObject.GetComponent<RectTransform>();
		canvas.GetComponent<Canvas>().enabled = false;
		
		hits = GameObject.Find("Hits").GetComponent<Hits>();
		hitText = GameObject.Find("HitTextObject");
		
		if (hasItem)
		{
			itemObjects = GetComponentsInChildren<ItemObject>();
			foreach (ItemObject i in itemObjects)
				i.enabled = false;
		}
		
		spawner = transform.Find("Spawner");

		src = GetComponent<AudioSource>();
		// If no AudioSource exists, one is added with playOnAwake off, so it stays silent until a
		// hit or death plays a clip.
		if (src == null)
		{
			src = gameObject.AddComponent<AudioSource>();
			src.playOnAwake = false;
		}

		// With the default of 100, the tree starts with hp from 70 to 130, and the bar's maximum
		// is set to match.
		hp = Random.Range(hp - 30, hp + 30);
		slider.maxValue = hp;
		slider.value = hp;
	}

	private void FixedUpdate()
	{
		if (timer < 5)
			timer += Time.deltaTime;
		
		if (canvas.activeSelf)
		{
			Vector3 pos = cam.WorldToScreenPoint(new Vector3(transform.position.x, transform.position.y + sliderHeight, transform.position.z));
			sliderPosition.transform.position = new Vector3(pos.x, pos.y, 0);

			// The bar hides once more than 4 seconds pass without a hit.
			if (timer > 4)
				canvas.SetActive(false);
		}
		
		if (canvas.transform.childCount > 1)
		{
			// Every canvas child after index 0 is a hit text and follows a point 2 units above the
			// tree.
			for (int i=1; i<canvas.transform.childCount; i++)
			{
				GameObject hit = canvas.transform.GetChild(i).gameObject;
				Vector3 pos = cam.WorldToScreenPoint(new Vector3(transform.position.x, transform.position.y + 2, transform.position.z));
				hit.transform.position = new Vector3(pos.x, pos.y, 0);
			}
		}
		
		if (lean)
		{
			// A new rate of 15 to 22 degrees per second is drawn each step. Over the 4.5 s lean,
			// this tips the tree about 67 to 99 degrees around its local x axis.
			float rand = Random.Range(15.0f, 22.0f);
			transform.Rotate(Vector3.right * Time.deltaTime * rand);
		}
	}
	
	public void HitText(Vector3 pos, float value, Color color)
	{
		Vector3 texPos = cam.WorldToScreenPoint(new Vector3(pos.x, pos.y + 1, pos.z));
		Quaternion texRot = Quaternion.Euler(0, 0, 0);
		GameObject texObj = Instantiate(hitText, texPos, texRot);
		// Hit texts are parented to the child named EnemyCanvas, which must exist.
		texObj.transform.SetParent(transform.Find("EnemyCanvas").transform);
		texObj.transform.GetChild(0).GetComponent<Text>().text = value.ToString();
		texObj.transform.GetChild(0).GetComponent<Text>().color = color;
		Destroy(texObj, 3);
	}
	
	IEnumerator Shake(int t)
	{
		for (int i=0; i<t; i++)
		{
			Vector3 originalPosition = transform.position;
			// Each offset is an integer from -3 to 2, divided by 30. The tree returns to its
			// original position after each 0.02 s step.
			float x = Random.Range(-3, 3);
			x = x / 30;
			float z = Random.Range(-3, 3);
			z = z / 30;
			transform.position = new Vector3(transform.position.x +x, transform.position.y, transform.position.z + z);
			yield return new WaitForSeconds(0.02f);
			transform.position = originalPosition;
		}

		SpawnFruit();
	}
	
	private void SpawnFruit()
	{
		if (fruit != null)
		{
			// A roll from 1 to 100 against fruitRate, so 100 always spawns fruit. The fruit
			// appears at the spawner with no push.
			int percentage = Random.Range(1, 101);
			if (percentage >= 1 && percentage <= fruitRate)
				Instantiate(fruit, spawner.position, spawner.rotation);
		}
	}
	
	IEnumerator Die()
	{
		GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerHealth>().AddExp(exp);
		
		// The tag is cleared right away, so checks for the "tree" tag no longer match this tree
		// while it falls.
		tag = "Untagged";
		lean = true;

		src.pitch = 1.5f;
		src.clip = audioDie;
		src.Play();

		// Trunk and Leaves are each optional, but if present they must carry an ItemObject.
		if (hasItem)
		{
			Transform trunk = transform.Find("Trunk");
			if (trunk != null)
				trunk.GetComponent<ItemObject>().enabled = true;

			Transform leaves = transform.Find("Leaves");
			if (leaves != null)
				leaves.GetComponent<ItemObject>().enabled = true;
		}
		
		yield return new WaitForSeconds(0.5f);
		slider.gameObject.SetActive(false);

		yield return new WaitForSeconds(4);
		lean = false;
		
		yield return new WaitForSeconds(10);
		// Together with the 0.5, 4 and 10 s waits, the tree is removed about 74.5 s after death.
		Destroy(gameObject, 60);
	}
	
	private void Damaged(float val)
	{
		canvas.SetActive(true);
		canvas.GetComponent<Canvas>().enabled = true;
		
		src.pitch = 0.85f;
		src.clip = audioDamaged;
		src.Play();
		
		hp = hp -val;
		slider.value = hp;
		if(hp>0)
			StartCoroutine("Shake", 10);
		else
			StartCoroutine("Die");
	}
	
	private void OnTriggerEnter(Collider other)
	{
		// The hp check stops a dead tree from being hit again. The cooldown is 0.7 s for axes and
		// 0.5 s for bombs.
		if(other.tag == "axe" && PlayerAttack.attack && timer > 0.7f && hp > 0)
		{
			timer = 0;
			Damaged(PlayerAttack.value);
		}

		if (other.tag == "bomb" && timer > 0.5f && hp > 0)
		{
			timer = 0;
			hits.BombDamaged(transform.TransformPoint(0f, 1f, 0f));
			// Bomb damage is a whole number from 50 to 100.
			float damage = Random.Range(50, 101);
			Damaged(damage);
		}
	}
}
