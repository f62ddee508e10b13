/*
 * Runs a sell screen in which one item dropped into itemPanel is sold for sellingPrice gold.
 * OpenSell hides the player UI, shows the inventory canvas with the sell panel, shifts the left
 * panel, refreshes the gold text, empties the slot and stores the accepted item names. FixedUpdate
 * consumes the button PointerDown flags: Sell destroys the item and counts the gold display up,
 * while CloseSell returns any item still in the slot before restoring the normal UI. The gold
 * total lives in the static InventoryController.golds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SellController : MonoBehaviour
{
    public bool opened;
    public RectTransform leftPanel;
    public RectTransform sellPanel;
    public RectTransform itemPanel;
    public PointerDown sellButton;
    public Text goldText;
    public Text priceText;
    public Text infoText;
    /// <summary>
    /// This list is refilled from the argument on each OpenSell, keeping any duplicates, and
    /// emptied on close.
    /// </summary>
    public List<string> acceptedItems;
    public int sellingPrice;
    InventoryController inventoryController;
    Canvas inventoryUI;
    Canvas playerUI;
    PointerDown closeSell;
    GameObject preParent;
    UIAudio uiAudio;

    // Use this for initialization
    void Start()
    {
        GameObject uis = GameObject.Find("UIs");
        inventoryController = uis.GetComponent<InventoryController>();
        uiAudio = uis.GetComponent<UIAudio>();
        inventoryUI = GameObject.Find("InventoryUI").GetComponent<Canvas>();
        playerUI = GameObject.Find("PlayerUI").GetComponent<Canvas>();
        closeSell = GameObject.Find("CloseSell").GetComponent<PointerDown>();
    }

    void FixedUpdate()
    {
        if (closeSell.down)
        {
            closeSell.down = false;
            CloseSell();
        }

        if (sellButton.down)
        {
            sellButton.down = false;
            Sell();
        }

        // when the sell item placed nothing, the text should be empty
        if (itemPanel.childCount == 0 && priceText.text != string.Empty) priceText.text = string.Empty;


        if (opened)
        {
            // The player UI is hidden again every step while the screen is open, overriding
            // anything that re-enables it.
            playerUI.enabled = false;
        }
    }

    public void OpenSell(string[] names)
    {
        opened = true;
        playerUI.enabled = false;
        inventoryUI.enabled = true;
        inventoryController.CloseAll();
        sellPanel.gameObject.SetActive(true);
        leftPanel.gameObject.SetActive(true);
        // The panel moves 175 units left to make room for the sell panel, and BackToPreParent
        // moves it back to 0.
        leftPanel.transform.localPosition = new Vector2(-175, 0);

        goldText.text = InventoryController.golds.ToString() + " Golds";
        Clear();
        uiAudio.Open();

        acceptedItems.Clear();
        for (int i = 0; i < names.Length; i++)
        {
            acceptedItems.Add(names[i]);
        }
    }

    public void CloseSell()
    {
        opened = false;
        StartCoroutine("BackToPreParent");
        acceptedItems.Clear();
    }

    void Clear()
    {
        // Destroy takes effect at the end of the frame, so childCount still counts the item until
        // then.
        if (itemPanel.childCount > 0) Destroy(itemPanel.GetChild(0).gameObject);
        priceText.text = string.Empty;
    }

    IEnumerator BackToPreParent()
    {
        if (itemPanel.childCount > 0)
        {
            Transform item = itemPanel.GetChild(0);
            // This is the slot the item came from; if that slot is empty the item moves back into
            // it, otherwise the item is added to the inventory by name and count and then
            // destroyed.
            Transform preParent = itemPanel.GetComponent<SellDropHandler>().preParent;
            if (preParent.childCount == 0)
            {
                item.SetParent(preParent);
            }
            else
            {
                inventoryController.AddOnlyInventory(item.name, item.GetComponent<ItemData>().number);
                Destroy(itemPanel.GetChild(0).gameObject);
            }
            // A returned item is followed by a 0.3 second pause before the UI switches back.
            yield return new WaitForSeconds(0.3f);
        }
        else
        {
            // A zero-second wait still yields, so in both branches the cleanup runs in a later
            // frame.
            yield return new WaitForSeconds(0);
        }
        Clear();
        inventoryController.CloseAll();
        leftPanel.transform.localPosition = new Vector2(0, 0);
        inventoryUI.enabled = false;
        playerUI.enabled = true;
        uiAudio.Close();
    }

    void Sell()
    {
        if (itemPanel.childCount > 0)
        {
            // A coroutine runs synchronously up to its first yield, so golds is already credited
            // when this call returns.
            StartCoroutine("UpdateGolds", sellingPrice);
            Destroy(itemPanel.GetChild(0).gameObject);
            uiAudio.Sell();
        }
    }

    IEnumerator UpdateGolds(int price)
    {
        //set start and end point
        int start = InventoryController.golds;
        int end = InventoryController.golds + price;
        InventoryController.golds += price;
        int length = end - start;
        // The loop runs once per gold; for example, a price of 50 takes 50 steps of at least 0.01
        // s each, the gold text rises from the old total and the price text falls from 50 to 1. A
        // zero or negative price skips the loop.
        for (int i = 0; i < length; i++)
        {
            goldText.text = start.ToString() + " Golds";
            start++;
            priceText.text = "Selling Price: " + price.ToString() + " Golds";
            price--;
            yield return new WaitForSeconds(0.01f);
        }
        // The loop's last step prints one below the new total, so the real total is written here.
        goldText.text = InventoryController.golds.ToString() + " Golds";
        priceText.text = string.Empty;
    }
}
