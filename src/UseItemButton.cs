using UnityEngine;

/// <summary>
/// On a food item: a press of the item (PlayerUIController sets its PointerDown when the action
/// button is pressed) plays its animation, restores hp and mp through PlayerHealth.UseItem and uses
/// one of the stack.
/// </summary>
public class UseItemButton : MonoBehaviour
{
	/// <summary>
	/// The Animator trigger of the use ("eat", "drink").
	/// </summary>
	public string animationName = "eat";
	/// <summary>
	/// Above 1 a flat amount, up to 1 a share of the maximum (PlayerHealth.UseItem).
	/// </summary>
	public float hp;
	public float mp;

	PointerDown button;
	PlayerHealth playerHealth;
	InventoryController ic;

	void Start()
	{
		button = GetComponent<PointerDown>();
		playerHealth = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerHealth>();
		ic = GameObject.Find("UIs").GetComponent<InventoryController>();
	}

	void FixedUpdate()
	{
		if (button.down)
		{
			button.down = false;
			playerHealth.UseItem(animationName, hp, mp);
			ic.AddItemNumber(gameObject, -1);
		}
	}
}
