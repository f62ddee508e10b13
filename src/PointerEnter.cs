using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Sets enter while the pointer moves onto this object (ChestController turns the page when a
/// dragged item hovers Back or Next); the reader clears it, and leaving clears it too.
/// </summary>
public class PointerEnter : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public bool enter;

	public void OnPointerEnter(PointerEventData eventData)
	{
		enter = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		enter = false;
	}
}
