using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// An inventory slot that lights up when pressed; pressing one puts every other slot's colour
/// back, and InventoryController clears them all with ResetColor when the inventory opens.
/// </summary>
public class ButtonColor : MonoBehaviour, IPointerDownHandler
{
	public Color pressedColor = new Color32(255, 255, 0, 255);

	Image image;
	Color defaultColor;

	void Awake()
	{
		image = GetComponent<Image>();
		defaultColor = image.color;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		foreach (ButtonColor b in FindObjectsOfType<ButtonColor>())
		{
			b.ResetColor();
		}
		image.color = pressedColor;
	}

	public void ResetColor()
	{
		image.color = defaultColor;
	}
}
