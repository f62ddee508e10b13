using UnityEngine;

/// <summary>
/// The data of an item icon: its count (durability for singular items), its recipe and its
/// price. The templates under the inventory's invisible items carry the recipe and price.
/// </summary>
public class ItemData : MonoBehaviour
{
	public int number;
	public bool singular;

	[Header("Craft")]
	public float craftTime = 1f;
	public string[] resourceNames = new string[0];
	public int[] resourceNumbers = new int[0];

	[Header("Shop")]
	public int price;
	[TextArea]
	public string info;

	/// <summary>
	/// Turns off the icon's interactive scripts, so a shown-only icon (a bundle's required item)
	/// can be neither dragged nor used.
	/// </summary>
	public void ScriptOff()
	{
		PointerDown pointerDown = GetComponent<PointerDown>();
		if (pointerDown != null)
		{
			pointerDown.enabled = false;
		}

		DragHandler dragHandler = GetComponent<DragHandler>();
		if (dragHandler != null)
		{
			dragHandler.enabled = false;
		}

		AttackItemButton attackItemButton = GetComponent<AttackItemButton>();
		if (attackItemButton != null)
		{
			attackItemButton.enabled = false;
		}
	}
}
