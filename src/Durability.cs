using UnityEngine;

/// <summary>
/// On a singular item (a tool): its number is its durability, and InventoryController.SetItem caps
/// it at max.
/// </summary>
public class Durability : MonoBehaviour
{
	public int max = 100;
}
