using UnityEngine;

/// <summary>
/// A pick-up in the world. Its owner (a tree, rock, bush, enemy...) keeps it off while it stands
/// and switches it on when it falls; then the player reaching it puts number of itemName into the
/// inventory, and the pick-up is gone.
/// </summary>
public class ItemObject : MonoBehaviour
{
	public string itemName;
	public int number = 1;

	InventoryController ic;
	/// <summary>
	/// Set when the inventory had no room, so "Inventory Full..." shows once until the player
	/// steps out and back in.
	/// </summary>
	bool refused;

	// Stay rather than Enter: the player often already stands in the trigger when the owner
	// falls. Trigger messages reach disabled scripts too, so enabled is checked here.
	void OnTriggerStay(Collider other)
	{
		if (enabled && !refused && other.tag == "Player")
		{
			if (ic == null)
			{
				ic = GameObject.Find("UIs").GetComponent<InventoryController>();
			}

			if (ic.AddItemWithText(itemName, number))
			{
				enabled = false;
				Destroy(gameObject);
			}
			else
			{
				refused = true;
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player")
		{
			refused = false;
		}
	}
}
