using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Drags an item icon between slots. While dragged the icon rides on the InventoryUI canvas, so
/// turning a chest page does not hide it. A drop target (SellDropHandler, BundleDropHandler) may
/// take it first; otherwise a release over an empty inventory, quick or chest slot moves it there,
/// and anywhere else sends it back to its slot.
/// </summary>
public class DragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	/// <summary>
	/// The icon being dragged, or null when no drag is on.
	/// </summary>
	public static GameObject item;

	/// <summary>
	/// The slot the icon was dragged from.
	/// </summary>
	[HideInInspector]
	public Transform preParent;

	Transform dragLayer;
	RawImage image;

	public void OnBeginDrag(PointerEventData eventData)
	{
		item = gameObject;
		preParent = transform.parent;

		dragLayer = GameObject.Find("InventoryUI").transform;
		transform.SetParent(dragLayer);
		transform.position = eventData.position;

		// The icon must not catch the release itself, or the slot below would never see it.
		image = GetComponent<RawImage>();
		image.raycastTarget = false;
	}

	public void OnDrag(PointerEventData eventData)
	{
		transform.position = eventData.position;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		// Still on the drag layer means no drop target took the icon.
		if (transform.parent == dragLayer)
		{
			Transform target = eventData.pointerEnter != null ? eventData.pointerEnter.transform : null;
			if (IsEmptySlot(target))
			{
				PutInto(target);
			}
			else
			{
				PutInto(preParent);
			}
		}
		EndDrag();
	}

	void OnDisable()
	{
		// A drop target may switch the icon off before the drag ends; the drag is over then.
		if (item == gameObject)
		{
			EndDrag();
		}
	}

	void EndDrag()
	{
		item = null;
		if (image != null)
		{
			image.raycastTarget = true;
		}
	}

	void PutInto(Transform slot)
	{
		transform.SetParent(slot);
		transform.localPosition = Vector3.zero;
		transform.localScale = new Vector3(1, 1, 1);
	}

	/// <summary>
	/// An empty slot is a childless child of the inventory, the inside quick bar or a chest page.
	/// </summary>
	bool IsEmptySlot(Transform t)
	{
		if (t == null || t.childCount > 0 || t.parent == null)
		{
			return false;
		}

		InventoryController ic = GameObject.Find("UIs").GetComponent<InventoryController>();
		if (t.parent == ic.inventory.transform || t.parent == ic.insideButtons.transform)
		{
			return true;
		}

		ChestController chest = FindObjectOfType<ChestController>();
		return chest != null && (t.parent == chest.slots_0 || t.parent == chest.chestSlots_0 || t.parent == chest.chestSlots_1);
	}
}
