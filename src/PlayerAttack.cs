/*
 * Drives the player's attacks through Animator parameters. Attack, called from outside, plays the
 * named animation when that weapon is already out, or runs WeaponOut to draw it first; calls that
 * come before the cooldown ends set the combo flag instead. FixedUpdate advances the shared
 * timers, clears combo after 0.4 seconds and combat after five quiet seconds, and mirrors the
 * animator's attack tag into root motion, the static attack flag and the weapon trail.
 */
using UnityEngine;
using System.Collections;

public class PlayerAttack : MonoBehaviour 
{
	private GameObject player;
	private Animator anim;
	private AnimatorStateInfo state;
	private PlayerHealth playerHealth;
	private float nextAttack = 0.5f;
	private float timer;
	/// <summary>
	/// Static so other scripts can read it without a reference; true only while an attack-tagged
	/// state is current.
	/// </summary>
	public static bool attack;
	public string currentWeapon = string.Empty;

	public static float value;

	private float comboTimer = 0f;

	private GameObject xTrail;
	private GameObject weapons;
	private GameObject leftWeapons;
	private GameObject bow;

	public GameObject buttons;

	private float buttonTimer = 0;

	void Start ()
	{
		player = GameObject.FindGameObjectWithTag("Player");
		weapons = GameObject.Find("PlayerWeapons");
		leftWeapons = GameObject.FindGameObjectWithTag("leftWeapons");
		bow = leftWeapons.transform.Find("Bow").gameObject;
		anim = GetComponent<Animator>();
		playerHealth = GetComponent<PlayerHealth>();
		xTrail = GameObject.Find("X-WeaponTrail");
		buttons = GameObject.Find("OutsideButtons");

		UnequipWeapons();
	}

	Transform target;

	void FixedUpdate() 
	{
		// Each timer stops growing at its cap, so it stays bounded; 6 is above both the 5-second
		// combat timeout and the 0.5 cooldown, so those checks keep passing.
		if(timer < 6)
		{
			timer += Time.deltaTime;
		}

		if(buttonTimer < 3)
		{
			buttonTimer += Time.deltaTime;
		}


		if(comboTimer < 3)
		{
			comboTimer += Time.deltaTime;
		}

		if(comboTimer > 0.4f)
		{
			anim.SetBool("combo", false);
		}

		state = anim.GetCurrentAnimatorStateInfo(0);
		
		if(state.IsTag("attack"))
		{
			anim.applyRootMotion = true;
			attack = true;
			if(xTrail == null)
			{
				xTrail = GameObject.Find("X-WeaponTrail");
			}
			else 
				xTrail.SetActive(true);
		}
		else 
		{
			anim.applyRootMotion = false;
			attack = false;
			target = null;
			if(xTrail == null)
			{
				xTrail = GameObject.Find("X-WeaponTrail");
			}
			else 
				xTrail.SetActive(false);
		}

		if(state.IsTag("idle") && anim.GetBool("combo"))
		{
			anim.SetBool("combo", false);
		}

		if(timer > 5)
		{
			anim.SetBool("combat", false);
		}
	}

	public void Attack(string name, string animation, float f)
	{
		if(timer > nextAttack && !anim.GetBool("combo"))
		{
			timer = 0;
			// Asking for a different weapon only draws it on this call; a later call performs the
			// attack.
			if(currentWeapon == name)
			{
				value = RandomValue(f);
				anim.SetTrigger(animation);
				anim.SetBool("combat", true);
				StartCoroutine("ReduceMp", 5);
			}
			else 
				StartCoroutine("WeaponOut", name); 
		}
		else 
		{
			comboTimer = 0;
			anim.SetBool("combo", true);
		}
	}

	IEnumerator ReduceMp(float f)
	{
		yield return new WaitForSeconds(1);
		playerHealth.AddMp(-f);
	}

	IEnumerator WeaponOut(string name)
	{   
		timer = 0;
		currentWeapon = name;

		EquipWeapon(currentWeapon);
		
		anim.SetTrigger("weaponOut");

		yield return new WaitForSeconds(0.5f);	
	}

	void EquipWeapon(string name)
	{
		if(weapons != null)
		{
			// UnequipWeapons
			UnequipWeapons();

			// Unequip weapons
			bow.SetActive(false);

			// Equip
			if(name != string.Empty)
				weapons.transform.Find(name).gameObject.SetActive(true);
		}
	}

	public void UnequipWeapons()
	{
		for(int i=0; i<weapons.transform.childCount; i++)
		{
			weapons.transform.GetChild(i).gameObject.SetActive(false);
		}
	}

	IEnumerator WeaponBack()
	{   
		timer = 0;

		anim.SetTrigger("weaponBack") ;

		yield return new WaitForSeconds(0.5f);		

		currentWeapon = string.Empty;

		EquipWeapon(string.Empty);
	}

	float RandomValue(float v)
	{
		// Int Range excludes its max, so i is 7 to 12; e.g. f = 100 with i = 10 gives y = 10 and a
		// result from 90 to 110.
		int i = Random.Range(7, 13);
		float y = Mathf.Round(v / i);
		return Mathf.Round(v - Random.Range(-y, y));
	}
}
