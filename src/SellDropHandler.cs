using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The sell panel's item slot: takes a dragged item that the seller accepts, remembers the slot it
/// came from for SellController.CloseSell, and shows what it sells for.
/// </summary>
public class SellDropHandler : MonoBehaviour, IDropHandler
{
	public Transform preParent;

	SellController sellController;

	public void OnDrop(PointerEventData eventData)
	{
		GameObject item = DragHandler.item;
		if (item == null || transform.childCount > 0)
		{
			return;
		}

		if (sellController == null)
		{
			sellController = FindObjectOfType<SellController>();
		}

		if (!sellController.acceptedItems.Contains(item.name))
		{
			sellController.infoText.color = Color.red;
			sellController.infoText.text = "Not for sale here.";
			return;
		}

		// Dragging the item out of this slot and back again keeps the inventory slot it first
		// came from.
		Transform from = item.GetComponent<DragHandler>().preParent;
		if (from != transform)
		{
			preParent = from;
		}

		item.transform.SetParent(transform);
		item.transform.localPosition = Vector3.zero;
		item.transform.localScale = new Vector3(1, 1, 1);

		// A stack sells for price times its count; a singular item's number is its durability,
		// so it sells for its price alone.
		ItemData id = item.GetComponent<ItemData>();
		sellController.sellingPrice = id.singular ? id.price : id.price * id.number;
		sellController.priceText.text = "Selling Price: " + sellController.sellingPrice + " Golds";
		sellController.infoText.text = string.Empty;
	}
}
