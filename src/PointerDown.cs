using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A touch button read by polling: a press sets down, the release clears down and sets up. The
/// script that reads a flag clears it, so one press acts once.
/// </summary>
public class PointerDown : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public bool down;
	public bool up;

	public void OnPointerDown(PointerEventData eventData)
	{
		down = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		down = false;
		up = true;
	}
}
