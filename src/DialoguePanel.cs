/*
 * Each physics step makes the bottom image opaque white while any of the response panel's first
 * three children is active, and fully transparent otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using Fungus;

public class DialoguePanel : MonoBehaviour {

	public Transform responsePanel;
	public Image bottomImage;

	void FixedUpdate () {
		if (responsePanel.GetChild (0).gameObject.activeSelf || responsePanel.GetChild (1).gameObject.activeSelf || responsePanel.GetChild (2).gameObject.activeSelf) {
			bottomImage.color = new Color32 (255, 255, 255, 255);
		} else {
			bottomImage.color = new Color32 (255, 255, 255, 0);
		}
	}

}
