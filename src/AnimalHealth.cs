using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;

/// <summary>
/// Health of an animal (the boar): player weapon hits take hp off and show it on the child Slider;
/// at 0 it dies, pays exp, switches on its ItemObject and the body is removed beforeRemove seconds
/// later.
/// </summary>
public class AnimalHealth : MonoBehaviour
{
	public float hp = 100f;
	public float exp = 10f;
	public float sliderHeight = 1.5f;
	public float beforeRemove = 30f;

	float timer;

	Animation anim;
	NavMeshAgent nav;
	GameObject player;
	Camera cam;
	Canvas canvas;
	Slider slider;
	Hits hits;
	ItemObject itemObject;

	/// <summary>
	/// The bar is hidden through its Canvas, not its object, so the Slider stays findable (Boar's
	/// Win looks it up).
	/// </summary>
	void Start()
	{
		anim = GetComponent<Animation>();
		nav = GetComponent<NavMeshAgent>();
		player = GameObject.FindGameObjectWithTag("Player");
		cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		slider = GetComponentInChildren<Slider>();
		canvas = slider.GetComponentInParent<Canvas>();
		slider.maxValue = hp;
		slider.value = hp;
		canvas.enabled = false;
		hits = GameObject.Find("Hits").GetComponent<Hits>();
		itemObject = GetComponent<ItemObject>();
	}

	/// <summary>
	/// As with EnemyHealth, timer spaces hits 0.5 s apart and hides the bar 5 s after the last
	/// hit.
	/// </summary>
	void FixedUpdate()
	{
		if (timer < 10)
		{
			timer += Time.deltaTime;
		}
		if (timer > 5 && canvas.enabled)
		{
			canvas.enabled = false;
		}
		if (canvas.enabled)
		{
			Vector3 screenPosition = cam.WorldToScreenPoint(new Vector3(transform.position.x, transform.position.y + sliderHeight, transform.position.z));
			slider.transform.position = new Vector3(screenPosition.x, screenPosition.y, 0);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "playerWeapon" || other.tag == "axe" || other.tag == "pickaxe" || other.tag == "hoe")
		{
			if (PlayerAttack.attack && hp > 0 && timer > 0.5f)
			{
				timer = 0;
				canvas.enabled = true;
				hits.OnAnimal(other.transform);
				hits.HitText(transform.position, PlayerAttack.value.ToString(), Color.red);
				hp -= PlayerAttack.value;
				slider.value = hp;
				if (hp <= 0)
				{
					// The hp check above rejects later hits, so Die starts once.
					StartCoroutine("Die");
				}
			}
		}
	}

	IEnumerator Die()
	{
		nav.enabled = false;
		anim.CrossFade("die");
		yield return new WaitForSeconds(0.75f);
		canvas.enabled = false;
		player.GetComponent<PlayerHealth>().AddExp(exp);
		hits.HitText(transform.position, "+ " + exp.ToString() + " EXP", Color.white);
		if (itemObject != null)
		{
			itemObject.enabled = true;
		}
		yield return new WaitForSeconds(beforeRemove);
		Destroy(gameObject);
	}
}
