using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A bundle's drop slot: takes requiredNumber of the item named requiredName from a dragged stack
/// (a larger stack keeps the rest), and sounds the complete clip once every shown slot holds what
/// it requires.
/// </summary>
public class BundleDropHandler : MonoBehaviour, IDropHandler
{
	public string requiredName;
	public int requiredNumber;

	BundleController bundle;

	public void OnDrop(PointerEventData eventData)
	{
		GameObject item = DragHandler.item;
		if (item == null || transform.childCount > 0)
		{
			return;
		}

		if (bundle == null)
		{
			bundle = FindObjectOfType<BundleController>();
		}

		ItemData id = item.GetComponent<ItemData>();
		if (item.name != requiredName || !Holds(id, requiredNumber))
		{
			bundle.infoText.color = Color.red;
			bundle.infoText.text = "Required " + requiredNumber + " " + requiredName;
			return;
		}

		GameObject taken;
		if (id.singular || id.number == requiredNumber)
		{
			taken = item;
			taken.transform.SetParent(transform);
		}
		else
		{
			InventoryController ic = GameObject.Find("UIs").GetComponent<InventoryController>();
			GameObject template = ic.FindInvisibleItem(requiredName);
			taken = Instantiate(template, transform);
			taken.name = template.name;
			taken.GetComponent<ItemData>().number = requiredNumber;
			taken.transform.GetChild(0).GetComponent<Text>().text = requiredNumber.ToString();
			// The rest of the stack goes back to its slot when the drag ends.
			ic.AddItemNumber(item, -requiredNumber);
		}
		taken.transform.localPosition = Vector3.zero;
		taken.transform.localScale = new Vector3(1, 1, 1);
		// Given items belong to the bundle now.
		taken.GetComponent<ItemData>().ScriptOff();
		bundle.infoText.text = string.Empty;

		AudioSource src = bundle.GetComponent<AudioSource>();
		src.clip = IsComplete() ? bundle.completeClip : bundle.droppedClip;
		src.Play();
	}

	bool IsComplete()
	{
		for (int i = 0; i < bundle.droppedItems.childCount; i++)
		{
			Transform slot = bundle.droppedItems.GetChild(i);
			if (!slot.gameObject.activeSelf)
			{
				continue;
			}
			if (slot.childCount == 0 || !Holds(slot.GetChild(0).GetComponent<ItemData>(), slot.GetComponent<BundleDropHandler>().requiredNumber))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// A singular item's number is its durability, so one such item is enough.
	/// </summary>
	static bool Holds(ItemData id, int number)
	{
		return id.singular || id.number >= number;
	}
}
