using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bird friend's reward chest. BirdFriend.DropChest calls SetLevel on the inactive clone
/// before its Awake, so nothing here resets the level. A player standing at the chest gets
/// buttonName on the jump button; pressing it (or Jump) opens the chest once: it gives
/// goldsPerLevel golds and itemNumbers[i] of itemNames[i] for each level, then vanishes.
/// </summary>
public class TreasureChest : MonoBehaviour
{
	public int goldsPerLevel = 100;
	public string[] itemNames = new string[0];
	public int[] itemNumbers = new int[0];
	public string buttonName = "Open";
	public float removeSeconds = 2f;
	public bool opened;

	public int level = 1;

	Canvas playerUI;
	PointerDown jumpButton;
	Text buttonText;
	InventoryController ic;

	public void SetLevel(int l)
	{
		level = l;
	}

	void Start()
	{
		playerUI = GameObject.Find("PlayerUI").GetComponent<Canvas>();
		jumpButton = GameObject.Find("JumpButton").GetComponent<PointerDown>();
		buttonText = jumpButton.transform.Find("Text").GetComponent<Text>();
		ic = GameObject.Find("UIs").GetComponent<InventoryController>();
	}

	void OnTriggerStay(Collider other)
	{
		if (!opened && other.tag == "Player" && playerUI.enabled)
		{
			Player.jump = false;
			buttonText.text = buttonName;

			if (Input.GetButtonDown("Jump") || jumpButton.down)
			{
				jumpButton.down = false;
				Open();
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

	void Open()
	{
		opened = true;
		ic.AddItemWithText("Gold", goldsPerLevel * level);
		for (int i = 0; i < itemNames.Length; i++)
		{
			ic.AddItemWithText(itemNames[i], itemNumbers[i] * level);
		}

		Player.jump = true;
		buttonText.text = string.Empty;
		Destroy(gameObject, removeSeconds);
	}
}
