using UnityEngine;

/// <summary>
/// On a weapon or tool item: a press of the item (PlayerUIController sets its PointerDown when the
/// action button is pressed) draws the weapon, and the next press attacks with it.
/// </summary>
public class AttackItemButton : MonoBehaviour
{
	/// <summary>
	/// The weapon's object under PlayerWeapons.
	/// </summary>
	public string weaponName;
	/// <summary>
	/// The Animator trigger of the attack.
	/// </summary>
	public string animationName = "attack";
	/// <summary>
	/// The damage before PlayerAttack's random spread.
	/// </summary>
	public float value = 10f;

	PointerDown button;
	PlayerAttack playerAttack;

	void Start()
	{
		button = GetComponent<PointerDown>();
		playerAttack = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerAttack>();
	}

	void FixedUpdate()
	{
		if (button.down)
		{
			button.down = false;
			playerAttack.Attack(weaponName, animationName, value);
		}
	}
}
