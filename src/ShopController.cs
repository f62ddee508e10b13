/*
 * Runs a shop screen that lists items by name, icon and price and sells them one unit at a time
 * for gold. OpenShop and CloseShop swap the player UI for the inventory canvas, slide the left
 * panel and clear the list; because OpenShop clears it, SetShopItems must be called afterward to
 * fill content. Each panel's PointerDown is kept in itemButtons in creation order, and FixedUpdate
 * turns a press into a Buy coroutine. Buy checks gold and inventory space, then subtracts the
 * price and animates the gold text down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShopController : MonoBehaviour
{
    public bool opened;
    public RectTransform leftPanel;
    public RectTransform shopPanel;
    public GameObject content;
    public Text goldText;
    public Text infoText;
    public GameObject shopItemPanel;
    InventoryController ic;
    Canvas inventoryUI;
    Canvas playerUI;
    PointerDown closeShop;
    /// <summary>
    /// itemButtons[i] belongs to the i-th panel added by SetShopItems since the last Clear.
    /// </summary>
    List<PointerDown> itemButtons;
    List<GameObject> objectPool;
    UIAudio uiAudio;

    // Use this for initialization
    void Start()
    {
        GameObject uis = GameObject.Find("UIs");
        ic = uis.GetComponent<InventoryController>();
        uiAudio = uis.GetComponent<UIAudio>();
        inventoryUI = GameObject.Find("InventoryUI").GetComponent<Canvas>();
        playerUI = GameObject.Find("PlayerUI").GetComponent<Canvas>();
        closeShop = GameObject.Find("CloseShop").GetComponent<PointerDown>();
        itemButtons = new List<PointerDown>();
        objectPool = new List<GameObject>();
    }

    void FixedUpdate()
    {
        if (closeShop.down)
        {
            closeShop.down = false;
            CloseShop();
        }
        // Item presses are handled only while the shop is open.
        if(opened)
        {
            playerUI.enabled = false;
            for (int i = 0; i < itemButtons.Count; i++)
            {
                if(itemButtons[i].down)
                {
                    itemButtons[i].down = false;
                    // Because the coroutine is started by name, Clear can stop it with
                    // StopCoroutine("Buy"), which stops every running Buy on this component.
                    StartCoroutine("Buy", i);
                }
            }
        }
    }

    public void OpenShop()
    {
        opened = true;
        playerUI.enabled = false;
        inventoryUI.enabled = true;
        ic.CloseAll();
        shopPanel.gameObject.SetActive(true);
        leftPanel.gameObject.SetActive(true);

        // This is the same 175-unit shift the sell screen uses, and CloseShop moves the panel back
        // to 0.
        leftPanel.transform.localPosition = new Vector2(-175, 0);
        goldText.text = InventoryController.golds.ToString() + " Golds";
        Clear();
        uiAudio.Open();
    }

    public void CloseShop()
    {
        opened = false;
        Clear();
        ic.CloseAll();
        leftPanel.transform.localPosition = new Vector2(0, 0);
        inventoryUI.enabled = false;
        playerUI.enabled = true;
        uiAudio.Close();
    }

    void Clear()
    {
        // Destroy is deferred to the end of the frame, so childCount and GetChild stay valid for
        // the whole loop.
        for (int i = 0; i < content.transform.childCount; i++)
        {
            Destroy(content.transform.GetChild(i).gameObject);
        }
        // A Buy still in its flash would index the emptied list, so the pending buy is dropped.
        StopCoroutine("Buy");
        itemButtons.Clear();
    }

    public void SetShopItems(string[] itemNames)
    {
        for (int i = 0; i < itemNames.Length; i++)
        {
            // Each panel is a copy of the template, made visible and clickable through its
            // CanvasGroup.
            GameObject panelGo = Instantiate(shopItemPanel, content.transform);
            panelGo.GetComponent<CanvasGroup>().alpha = 1;
            panelGo.GetComponent<CanvasGroup>().blocksRaycasts = true;
            // The icon texture, price and later the info text come from the inventory's hidden
            // object of the same name.
            GameObject go = ic.FindInvisibleItem(itemNames[i]);
            RawImage item = panelGo.transform.FindChild("Icon").GetChild(0).GetComponent<RawImage>();
            item.texture = go.transform.GetComponent<RawImage>().texture;
            ItemData itemData = go.GetComponent<ItemData>();
            panelGo.transform.FindChild("Name").GetComponent<Text>().text = itemNames[i];
            panelGo.transform.FindChild("Price").GetComponent<Text>().text = itemData.price.ToString() + "G";
            itemButtons.Add(panelGo.GetComponent<PointerDown>());
        }
    }

    IEnumerator Buy(int i)
    {
        // The panel flashes light for 0.1 seconds, then is set to translucent black.
        itemButtons[i].GetComponent<Image>().color = new Color32(255, 255, 255, 100);
        yield return new WaitForSeconds(0.1f);
        itemButtons[i].GetComponent<Image>().color = new Color32(0, 0, 0, 100);
        // The item is looked up again by the panel's Name text, so that text must match the hidden
        // object's name.
        string name = itemButtons[i].gameObject.transform.FindChild("Name").GetComponent<Text>().text;
        GameObject go = ic.FindInvisibleItem(name);
        ItemData itemData = go.GetComponent<ItemData>();

        if (InventoryController.golds >= itemData.price)
        {
            // A buy proceeds when Count is below 16 or when FindOnlyInventory finds the name; for
            // example, at 16 a new kind of item is refused while one already held can still be
            // bought.
            if (ic.Count() < 16 || ic.FindOnlyInventory(name, true))//check inventory full with stackable items
            {
                // golds drops before the coroutine's first yield, so a second Buy in the same step
                // checks the reduced total.
                StartCoroutine("UpdateGolds", itemData.price);
                ic.AddOnlyInventory(name, 1);
                infoText.color = Color.white;
                infoText.text = itemData.info;
                uiAudio.Buy();
            }
            else
            {
                infoText.color = Color.red;
                infoText.text = "Inventory Full.";
            }
        }
        else
        {
            infoText.color = Color.red;
            infoText.text = "Not much having golds.";
        }
    }

    IEnumerator UpdateGolds(int price)
    {
        //set start and end point
        int start = InventoryController.golds;
        int end = InventoryController.golds - price;
        InventoryController.golds -= price;
        // The loop runs once per gold; for example, a price of 30 from 100 shows 100 down to 71
        // over at least 0.3 s, then the final text shows 70.
        int length = start - end;
        for (int i = 0; i < length; i++)
        {
            goldText.text = start.ToString() + " Golds";
            start--;
            yield return new WaitForSeconds(0.01f);
        }
        goldText.text = InventoryController.golds.ToString() + " Golds";
    }
}
