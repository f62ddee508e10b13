using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On a campfire: while on, a player standing at the fire gets buttonName on the jump button, and
/// pressing it (or Jump) opens the craft list with the fire's recipes. EnemyCamp switches it off
/// when the camp is destroyed.
/// </summary>
public class Crafter : MonoBehaviour
{
	public string title = "Campfire";
	public string[] items = new string[0];
	/// <summary>
	/// The craft sound type, handed to CraftController.type.
	/// </summary>
	public string type = "fire";
	public string buttonName = "Craft";

	Canvas playerUI;
	PointerDown jumpButton;
	Text buttonText;
	InventoryController ic;
	CraftListController cl;

	void Start()
	{
		playerUI = GameObject.Find("PlayerUI").GetComponent<Canvas>();
		jumpButton = GameObject.Find("JumpButton").GetComponent<PointerDown>();
		buttonText = jumpButton.transform.Find("Text").GetComponent<Text>();
		GameObject uis = GameObject.Find("UIs");
		ic = uis.GetComponent<InventoryController>();
		cl = uis.GetComponent<CraftListController>();
	}

	// Trigger messages reach disabled scripts too, so enabled is checked here.
	void OnTriggerStay(Collider other)
	{
		if (enabled && other.tag == "Player" && playerUI.enabled)
		{
			// Inside the trigger the jump button is the craft button.
			Player.jump = false;
			buttonText.text = buttonName;

			if (Input.GetButtonDown("Jump") || jumpButton.down)
			{
				jumpButton.down = false;
				// The list needs the inventory screen open; a title other than "Craft List"
				// closes the inventory again with the list.
				ic.OpenInventory();
				CraftController.type = type;
				cl.OpenCraftList(title, items);
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player")
		{
			Player.jump = true;
			buttonText.text = string.Empty;
		}
	}
}
