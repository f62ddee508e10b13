/*
 * Shows a chest beside the inventory. OpenChest hides the player canvas, shifts the left panel
 * aside, makes the items in the inventory and chest slots draggable, and always starts on page
 * one. CloseChest restores the panels, canvases and HUD alpha. The chest has two slot sets, only
 * one of them active, and page is always 1 or 2. Button clicks and hovers are read each physics
 * step from flags on PointerDown and PointerEnter components, and each flag is cleared once it has
 * been acted on.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestController : MonoBehaviour
{
	public bool opened;
	
	private InventoryController inventoryController;
	
	private Canvas inventoryUI;
	private Canvas playerUI;

	public GameObject icons;
	public RectTransform left;
	public RectTransform right;
	public RectTransform chest;
	
	public Transform slots_0;
	
	public Transform chestSlots_0;
	public Transform chestSlots_1;
	
	public GameObject backAndNext;
	private PointerDown back;
	private PointerDown next;
	private PointerEnter backEnter;
	private PointerEnter nextEnter;

	private int page = 1;
	private Text pageText;

	/// <summary>
	/// The button that leads nowhere from the current page is tinted dark and the other one light.
	/// </summary>
	private Color32 light = new Color32(255, 255, 255, 160);
	private Color32 dark = new Color32(160, 160, 160, 160);
	
	public GameObject information;
	private PointerDown closeChest;

	private AudioSource src;
	public AudioClip openClip;
	public AudioClip closeClip;

	private void Start()
	{
		inventoryController = GameObject.Find("UIs").GetComponent<InventoryController>();
		
		inventoryUI = GameObject.Find("InventoryUI").GetComponent<Canvas>();
		playerUI = GameObject.Find("PlayerUI").GetComponent<Canvas>();
		
		// Back, Next and Text must be direct children of backAndNext.
		back = backAndNext.transform.Find("Back").GetComponent<PointerDown>();
		next = backAndNext.transform.Find("Next").GetComponent<PointerDown>();
		backEnter = backAndNext.transform.Find("Back").GetComponent<PointerEnter>();
		nextEnter = backAndNext.transform.Find("Next").GetComponent<PointerEnter>();
		pageText = backAndNext.transform.Find("Text").GetComponent<Text>();

		closeChest = GameObject.Find("CloseChest").GetComponent<PointerDown>();
		
		src = GetComponent<AudioSource>();
		
		pageText.text = "1/2";
    }

	private void FixedUpdate() {

		if (closeChest.down)
		{
			closeChest.down = false;
			CloseChest();
		}

		// A click also clears the hover flag, so the same pointer visit cannot turn the page again
		// on the next step.
		if (back.down)
		{
			back.down = false;
			backEnter.enter = false;
			BackPage();
		}
		else if (backEnter.enter)
		{
			// Hovering turns the page only while an item is being dragged, so a dragged item can
			// be carried over to the other page.
			if (DragHandler.item != null)
			{
				backEnter.enter = false;
				BackPage();
			}
		}

		if (next.down)
		{
			next.down = false;
			nextEnter.enter = false;
			NextPage();
		}
		else if (nextEnter.enter)
		{
			if (DragHandler.item != null)
			{
				nextEnter.enter = false;
				NextPage();
			}
		}
	}
	
	/// <summary>
	/// Does nothing on page 1. From page 2 it shows the first slot set and dims Back, and NextPage
	/// mirrors this.
	/// </summary>
	private void BackPage()
	{
		if (page > 1)
		{
			page = 1;
			pageText.text = page + "/2";
			
			chestSlots_0.gameObject.SetActive(true);
			chestSlots_1.gameObject.SetActive(false);
			
			back.GetComponent<Image>().color = dark;
			next.GetComponent<Image>().color = light;
		}
	}
	
	private void NextPage()
	{
		if (page < 2)
		{
			page = 2;
			pageText.text = page + "/2";
			
			chestSlots_0.gameObject.SetActive(false);
			chestSlots_1.gameObject.SetActive(true);
			
			back.GetComponent<Image>().color = light;
			next.GetComponent<Image>().color = dark;
		}
	}

    /// <summary>
    /// Each of the three containers must have at least 16 children. The item in each occupied slot
    /// gets PointerDown turned off and DragHandler turned on, so it is dragged rather than clicked
    /// while the chest is open.
    /// </summary>
    private void SetSlots()
    {
		for (int i = 0; i < 16; i++)
		{
			Transform slot = slots_0.transform.GetChild(i);
			if (slot.childCount > 0)
			{
				GameObject obj = slot.GetChild(0).gameObject;
				obj.GetComponent<PointerDown>().enabled = false;
				obj.GetComponent<DragHandler>().enabled = true;	
			}
		}

		for (int i = 0; i < 16; i++)
		{
			Transform slot = chestSlots_0.transform.GetChild(i);
			if (slot.childCount > 0)
			{
				GameObject obj = slot.GetChild(0).gameObject;
				obj.GetComponent<PointerDown>().enabled = false;
				obj.GetComponent<DragHandler>().enabled = true;	
			}
		}
		
		for (int i = 0; i < 16; i++)
		{
			Transform slot = chestSlots_1.transform.GetChild(i);
			if (slot.childCount > 0)
			{
				GameObject obj = slot.GetChild(0).gameObject;
				obj.GetComponent<PointerDown>().enabled = false;
				obj.GetComponent<DragHandler>().enabled = true;	
			}
		}
		
    }
	
    public void OpenChest()
    {
		opened = true;

		playerUI.enabled = false;
		inventoryUI.enabled = true;
		
		inventoryController.CloseAll();
		
		left.gameObject.SetActive(true);
		chest.gameObject.SetActive(true);
		
		left.transform.localPosition = new Vector2(-175, 0);

		// Page state is reset on every open, so the previous page is not remembered.
		SetSlots();

		page = 1;
		pageText.text = "1/2";
			
		chestSlots_0.gameObject.SetActive(true);
		chestSlots_1.gameObject.SetActive(false);
			
		back.GetComponent<Image>().color = dark;
		next.GetComponent<Image>().color = light;

		src.clip = openClip;
		src.Play();
	}
    
	public void CloseChest()
	{
		opened = false;
		
		left.transform.localPosition = new Vector2(0, 0);
		
		inventoryController.CloseAll();

		// Makes the icons and both side panels visible again on close.
		icons.SetActive(true);
		left.gameObject.SetActive(true);
		right.gameObject.SetActive(true);

		inventoryUI.enabled = false;
		playerUI.enabled = true;
		playerUI.transform.GetComponent<CanvasGroup>().alpha = 1;
		
		src.clip = closeClip;
		src.Play();
	}
}
