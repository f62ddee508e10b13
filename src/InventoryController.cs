/*
 * Keeps the player's items in three groups of slots: a grid under `inventory`, six quick slots on
 * the HUD under `outsideButtons`, and six matching slots under `insideButtons` on the inventory
 * screen. Opening the inventory moves the quick-slot items inside and switches them from tapping
 * (`PointerDown`) to dragging (`DragHandler`). Closing moves them back out and switches them back.
 * New items are cloned from template objects under `invisibleItems` and found again by their exact
 * GameObject name. Stacks hold up to 99, and any overflow spills into the grid. `FixedUpdate`
 * polls the open and close buttons and turns the camera blur on while this screen or the save
 * screen is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class InventoryController : MonoBehaviour
{
    private Canvas playerUI;
    private Canvas inventoryUI;

    private PointerDown openInventory;
    private PointerDown closeInventory;
    private BlurOptimized blur;
    private Hits hits;
    private GameObject player;

    public PlayerData inventoryData;
    public GameObject inventory;
    public GameObject insideButtons;
    public GameObject outsideButtons;
    public GameObject invisibleItems;

    public GameObject icons;
    public GameObject leftPanel;
    public GameObject rightPanel;
    public GameObject chestPanel;
    public GameObject craftPanel;
    public GameObject craftList;
    public GameObject shopPanel;
    public GameObject sellPanel;
    public GameObject bundlePanel;

    public Text infoText;
    public Text goldText;
    /// <summary>
    /// Static, so every instance shares one gold total. `AddGolds` changes it, and `OpenInventory`
    /// prints it.
    /// </summary>
    public static int golds;

    private PlayerUIController puc;
    private UIAudio uiAudio;

    /// <summary>
    /// Static, so it can be read without an instance. While it is true, `FixedUpdate` hides the
    /// player HUD again on every step.
    /// </summary>
    public static bool opened = false;

    void Start()
    {
        playerUI = GameObject.Find("PlayerUI").GetComponent<Canvas>();
        inventoryUI = GameObject.Find("InventoryUI").GetComponent<Canvas>();

        openInventory = GameObject.Find("OpenInventory").GetComponent<PointerDown>();
        closeInventory = GameObject.Find("CloseInventory").GetComponent<PointerDown>();

        blur = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<BlurOptimized>();
        hits = GameObject.Find("Hits").GetComponent<Hits>();
        player = GameObject.FindGameObjectWithTag("Player");

        // Static fields keep their values between scene loads, so `opened` is reset here as well
        // as the canvas being hidden.
        inventoryUI.enabled = false;
        opened = false;

        puc = GameObject.Find("UIs").GetComponent<PlayerUIController>();
        uiAudio = GameObject.Find("UIs").GetComponent<UIAudio>();

        // The starting items go straight into HUD quick slots 0 to 3. This needs templates with
        // these exact names under `invisibleItems`, and at least four slot children under
        // `outsideButtons`.
        SetItem("Axe", 1, outsideButtons, 0);
        SetItem("Pickaxe", 1, outsideButtons, 1);
        SetItem("Hoe", 1, outsideButtons, 2);
        SetItem("Apple", 10, outsideButtons, 3);
    }

    void FixedUpdate()
    {
        // If anything turns the HUD back on while the inventory is open, it is switched off again
        // on the next physics step.
        if(opened && playerUI.enabled)
        {
            playerUI.enabled = false;
        }

        // `down` acts as a latched press flag. Clearing it before the call makes each press open
        // the inventory only once.
        if (openInventory.down)
        {
            openInventory.down = false;
            OpenInventory();
        }

        if (closeInventory.down)
        {
            closeInventory.down = false;
            CloseInventory();
        }

        // Blur is tied to two screens at once, so it is only switched off when neither the
        // inventory canvas nor the save screen is showing.
        if (inventoryUI.enabled || SaveGameController.opened)
        {
            blur.enabled = true;
        }
        else
        {
            blur.enabled = false;
        }
    }

    /// <summary>
    /// Order matters here. `CloseAll` first hides every sub-panel, including icons and the right
    /// panel, and then this method shows the icons and both main panels again. The left panel is
    /// lifted to y 20 while open, and `CloseInventory` puts it back at 0. After that, grid and
    /// quick items are switched into drag mode.
    /// </summary>
    public void OpenInventory()
    {
        opened = true;

        playerUI.enabled = false;
        inventoryUI.enabled = true;

        CloseAll();

        icons.SetActive(true);

        leftPanel.GetComponent<RectTransform>().localPosition = new Vector2(0, 20);

        leftPanel.SetActive(true);
        rightPanel.SetActive(true);

        SetInventory();
        SetInsideButtons();
        infoText.text = string.Empty;

        // For example, with `golds` at 150 the label reads "150 Golds".
        goldText.text = golds + " Golds";

        uiAudio.Open();

        ButtonColor[] items = icons.GetComponentsInChildren<ButtonColor>();
        foreach(ButtonColor b in items)
        {
            b.ResetColor();
        }
    }

    /// <summary>
    /// Undoes `OpenInventory`. The quick items are moved back to the HUD, and the left panel and
    /// the inventory container's parent are reset to the origin. `inventory` is made active again
    /// in case a sub-panel hid it. Then `puc.ClickSlot` is called with `puc`'s current
    /// `buttonNumber`. `opened` is cleared first so `FixedUpdate` stops hiding the HUD.
    /// </summary>
    public void CloseInventory()
    {
        opened = false;

        inventoryUI.enabled = false;
        playerUI.enabled = true;

        // The HUD's `CanvasGroup` may have been faded elsewhere, so full opacity is restored when
        // it is shown again.
        playerUI.GetComponent<CanvasGroup>().alpha = 1;

        SetOutsideButtons();

        leftPanel.GetComponent<RectTransform>().localPosition = new Vector2(0, 0);
        inventory.transform.parent.GetComponent<RectTransform>().localPosition = new Vector2(0, 0);
        inventory.SetActive(true);

        puc.ClickSlot(puc.buttonNumber);

        uiAudio.Close();
    }

    /// <summary>
    /// Assumes the grid has at least 16 slot children, and treats a slot's first child as its item.
    /// Only drag mode is turned on here; `CloseInventory` never turns it back off for grid items.
    /// </summary>
    void SetInventory()
    {
        for (int i = 0; i < 16; i++)
        {
            Transform t = inventory.transform.GetChild(i);

            if (t.childCount > 0)
            {
                GameObject item = t.GetChild(0).gameObject;

                item.GetComponent<PointerDown>().enabled = false;
                item.GetComponent<DragHandler>().enabled = true;
            }
        }
    }

    /// <summary>
    /// Each occupied HUD slot i moves its item into inside slot i, so both groups need six children
    /// in the same order. `SetParent` keeps world scale by default, so the scale is reset to 1. The
    /// image is made a raycast target so the item can be dragged.
    /// </summary>
    void SetInsideButtons()
    {
        for (int i = 0; i < 6; i++)
        {
            Transform oB = outsideButtons.transform.GetChild(i);

            if (oB.childCount > 0)
            {
                GameObject item = oB.GetChild(0).gameObject;

                item.transform.SetParent(insideButtons.transform.GetChild(i));

                item.GetComponent<PointerDown>().enabled = false;
                item.GetComponent<DragHandler>().enabled = true;

                item.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                item.GetComponent<RawImage>().raycastTarget = true;
            }
        }

    }

    /// <summary>
    /// The mirror of `SetInsideButtons`: inside slot i goes back to HUD slot i, with tapping
    /// enabled and dragging disabled. Turning off raycast targets on the item's image and its count
    /// label keeps them out of UI hit tests while the item sits on the HUD.
    /// </summary>
    void SetOutsideButtons()
    {
        for (int i = 0; i < 6; i++)
        {
            Transform iB = insideButtons.transform.GetChild(i);

            if (iB.childCount > 0)
            {
                GameObject item = iB.GetChild(0).gameObject;

                item.transform.SetParent(outsideButtons.transform.GetChild(i));

                item.GetComponent<PointerDown>().enabled = true;
                item.GetComponent<DragHandler>().enabled = false;

                item.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                item.GetComponent<RawImage>().raycastTarget = false;
                if(item.GetComponentInChildren<Text>() != null)
                {
                    item.GetComponentInChildren<Text>().raycastTarget = false;
                }
            }
        }

    }

    /// <summary>
    /// Finds a template by exact name. `GetComponentsInChildren&lt;Transform&gt;` includes
    /// `invisibleItems` itself and every descendant, so the same `ItemData` can be checked from
    /// several ancestors. The first match ends both loops. If nothing matches, the result is null.
    /// </summary>
    public GameObject FindInvisibleItem(string name)
    {
        GameObject item = null;

        Transform[] chests = invisibleItems.GetComponentsInChildren<Transform>();

        foreach(Transform t in chests)
        {
            ItemData[] arr = t.GetComponentsInChildren<ItemData>();
            for (int i = 0; i <arr.Length; i++)
            {
                if (arr[i].gameObject.name == name)
                {
                    item = arr[i].gameObject;
                    break;
                }
            }
            
            if(item != null)
            {
                break;
            }
        }

        if (item != null)
        {
            return item;
        }

        return null;
    }

    /// <summary>
    /// Returns the first item with this name, searching the grid, then the inside slots, then the
    /// HUD slots. The stack count is not considered, and null is returned if no slot holds it.
    /// </summary>
    public GameObject FindVisibleItem(string name)
    {
        GameObject item = null;

        bool found = false;

        for (int i = 0; i < inventory.transform.childCount; i++)
        {
            if(inventory.transform.GetChild(i).childCount != 0)
            {
                GameObject slotItem = (inventory.transform.GetChild(i).GetChild(0)).gameObject;
                if (slotItem.name == name)
                {
                    item = slotItem;
                    found = true;
                    break;
                }
            }
        }

        if (!found)
        {
            for (int j = 0; j < insideButtons.transform.childCount; j++)
            {
                if (insideButtons.transform.GetChild(j).childCount != 0)
                {
                    GameObject slotItem = insideButtons.transform.GetChild(j).GetChild(0).gameObject;
                    if (slotItem.name == name)
                    {
                        item = slotItem;
                        found = true;
                        break;
                    }
                }
            }
        }

        if (!found)
        {
            for (int k = 0; k < outsideButtons.transform.childCount; k++)
            {
                if (outsideButtons.transform.GetChild(k).childCount != 0)
                {
                    GameObject slotItem = outsideButtons.transform.GetChild(k).GetChild(0).gameObject;
                    if (slotItem.name == name)
                    {
                        item = slotItem;
                        found = true;
                        break;
                    }
                }
            }
        }

        if(item != null)
        {
            return item;
        }

        return null;
    }

    /// <summary>
    /// Collects every same-named item in grid, inside and HUD order, then returns the first one
    /// below 99. For example, stacks of 99 and 40 return the 40. If the first match is singular,
    /// the loop stops and null is returned, so singular items are never stacked.
    /// </summary>
    public GameObject FindAvailableItem(string name)
    {
        GameObject item = null;
        List<ItemData> vItems = new List<ItemData>();

        for (int i = 0; i < inventory.transform.childCount; i++)
        {
            if (inventory.transform.GetChild(i).childCount != 0)
            {
                GameObject slotItem = (inventory.transform.GetChild(i).GetChild(0)).gameObject;
                if (slotItem.name == name)
                {
                    vItems.Add(slotItem.GetComponent<ItemData>());
                }
            }
        }

        for (int j = 0; j < insideButtons.transform.childCount; j++)
        {
            if (insideButtons.transform.GetChild(j).childCount != 0)
            {
                GameObject slotItem = insideButtons.transform.GetChild(j).GetChild(0).gameObject;
                if (slotItem.name == name)
                {
                    vItems.Add(slotItem.GetComponent<ItemData>());
                }
            }
        }

        for (int k = 0; k < outsideButtons.transform.childCount; k++)
        {
            if (outsideButtons.transform.GetChild(k).childCount != 0)
            {
                GameObject slotItem = outsideButtons.transform.GetChild(k).GetChild(0).gameObject;
                if (slotItem.name == name)
                {
                    vItems.Add(slotItem.GetComponent<ItemData>());
                }
            }
        }

        if(vItems != null)
        {
            for (int i = 0; i < vItems.Count; i++)
            {
                if (vItems[i].singular)
                {
                    break;
                }

                if (vItems[i].number < 99)
                {
                    item = vItems[i].gameObject;
                    break;
                }
            }
        }

        if(item != null)
        {
            return item;
        }

        return null;
    }

    public void AddGolds(int number)
    {
        golds += number;
    }

    /// <summary>
    /// Returns true when the items were placed. A partial stack is topped up through
    /// `AddItemNumber`, which handles any overflow. Otherwise a template is cloned into the first
    /// empty grid slot. If the grid has no empty slot, the clone goes into the first quick-slot
    /// index that is empty both outside and inside.
    /// </summary>
    public bool AddItem(string name, int number)
    {
        bool complete = false;

        GameObject item = FindAvailableItem(name);
        if (item != null)
        {
            ItemData id = item.GetComponent<ItemData>();
            if(id.number < 99)
            {
                AddItemNumber(item, number);
                complete = true;
            }

        }
        else
        {
            for (int i = 0; i < inventory.transform.childCount; i++)
            {
                if (inventory.transform.GetChild(i).childCount == 0)
                {
                    GameObject go = FindInvisibleItem(name);
                    // Clones get "(Clone)" added to their name, and every lookup here compares
                    // exact names, so the template's name is copied back onto the clone.
                    item = Instantiate(go, inventory.transform.GetChild(i));
                    item.name = go.name;
                    AddItemNumber(item, number);
                    complete = true;
                    break;
                }
            }

            if (!complete)
            {
                for (int i = 0; i < outsideButtons.transform.childCount; i++)
                {
                    // While the inventory is open the quick items sit in the inside slot of the same index.
                    if (outsideButtons.transform.GetChild(i).childCount == 0 && insideButtons.transform.GetChild(i).childCount == 0)
                    {
                        GameObject go = FindInvisibleItem(name);
                        item = Instantiate(go, outsideButtons.transform.GetChild(i));
                        item.name = go.name;
                        AddItemNumber(item, number);
                        complete = true;
                        break;
                    }
                }
            }
        }

        return complete;
    }

    /// <summary>
    /// Singular items are left unchanged. A negative number removes items. For example, a stack of
    /// 3 with -3 added reaches 0 and is destroyed. Going over 99 caps the stack: 95 + 10 gives 99,
    /// and the extra 6 go to `AddOnlyInventory`, but only while fewer than 16 grid slots are
    /// filled.
    /// </summary>
    public void AddItemNumber(GameObject item, int number)
    {
        ItemData id = item.GetComponent<ItemData>();

        if (!id.singular)
        {
            int n = id.number + number;

            if (n > 99)
            {
                id.number = 99;
                // The item's first child holds the count label, both here and in `SetItemNumber`.
                item.transform.GetChild(0).GetComponent<Text>().text = id.number.ToString();

                if (Count() < 16)
                {
                    AddOnlyInventory(item.name, n - 99);
                }
            }
            else
            {
                id.number = n;
                item.transform.GetChild(0).GetComponent<Text>().text = id.number.ToString();

                if (id.number <= 0)
                {
                    Destroy(id.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Stores the number with no clamp. For singular items the value is kept, but no label is
    /// updated.
    /// </summary>
    public void SetItemNumber(GameObject item, int number)
    {
        ItemData id = item.GetComponent<ItemData>();

        id.number = number;
        if (!id.singular)
        {
            item.transform.GetChild(0).GetComponent<Text>().text = id.number.ToString();
        }
    }

    public void SetItem(string name, int number, GameObject parent, int place)
    {
        /// Only use when setting items the game starts.

        GameObject go = FindInvisibleItem(name);
        // `place` must be a valid child index of `parent`, and the template must exist under
        // `invisibleItems`.
        GameObject item = Instantiate(go, parent.transform.GetChild(place));
        item.name = go.name;
        ItemData id = item.GetComponent<ItemData>();

        if (!id.singular)
        {
            SetItemNumber(item, number);
        }
        else
        {
            // For a singular item, `number` is treated as its starting value and is capped at
            // `Durability.max` when that component is present. For example, a max of 50 turns 80
            // into 50.
            Durability du = item.GetComponent<Durability>();

            if(du != null)
            {
                if (number >= du.max)
                {
                    number = du.max;
                }
            }

            SetItemNumber(item, number);
        }

        // Matches the HUD group by its GameObject name. Items placed there are left out of
        // raycasts, just as `SetOutsideButtons` does.
        if (parent.name == "OutsideButtons")
        {
            item.GetComponent<RawImage>().raycastTarget = false;
            if (item.GetComponentInChildren<Text>() != null)
            {
                item.GetComponentInChildren<Text>().raycastTarget = false;
            }
        }
    }

    /// <summary>
    /// Counts the occupied grid slots. `AddItemNumber` compares this against 16 as the grid's
    /// capacity.
    /// </summary>
    public int Count()
    {
        int n = 0;
        for (int i = 0; i < inventory.transform.childCount; i++)
        {
            if (inventory.transform.GetChild(i).childCount > 0)
            {
                n++;
            }
        }

        return n;
    }

    /// <summary>
    /// Searches the grid only and ignores singular items. With `findAvailable` set, it skips full
    /// stacks of 99; without it, the first same-named stack is returned.
    /// </summary>
    public GameObject FindOnlyInventory(string name, bool findAvailable)
    {
        GameObject item = null;

        for (int i = 0; i < inventory.transform.childCount; i++)
        {
            if (inventory.transform.GetChild(i).childCount != 0)
            {
                GameObject slotItem = (inventory.transform.GetChild(i).GetChild(0)).gameObject;
                if (slotItem.name == name)
                {
                    ItemData id = slotItem.GetComponent<ItemData>();
                    if (!id.singular)
                    {
                        if (findAvailable)
                        {
                            if (id.number < 99)
                            {
                                item = slotItem;
                                break;
                            }
                        }
                        else
                        {
                            item = slotItem;
                            break;
                        }
                    }
                }
            }
        }

        if (item != null)
        {
            return item;
        }

        return null;
    }

    /// <summary>
    /// Spreads `number` over grid stacks by recursion. For example, with a stack of 97 and an empty
    /// slot, adding 10 gives n = 107. The stack is set to 99 and the call recurses with 8. No
    /// partial stack remains, so a new stack of 8 is cloned into the empty slot. If the grid has no
    /// empty slot, the remainder is not placed.
    /// </summary>
    public void AddOnlyInventory(string name, int number)
    {
        GameObject item = FindOnlyInventory(name, true);
        if (item != null)
        {
            ItemData id = item.GetComponent<ItemData>();
            int n = id.number + number;
            if (n < 99)
            {
                AddItemNumber(item, number);
            }
            else
            {
                SetItemNumber(item, 99);

                AddOnlyInventory(item.name, n - 99);
            }
        }

        if (item == null)
        {
            GameObject inv = FindInvisibleItem(name);

            for (int i = 0; i < inventory.transform.childCount; i++)
            {
                if (inventory.transform.GetChild(i).childCount == 0)
                {
                    item = Instantiate(inv, inventory.transform.GetChild(i));
                    item.name = inv.name;
                    AddItemNumber(item, number);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Returns the first grid stack that alone holds at least `number`; counts across stacks are
    /// not added up. For example, needing 5 from stacks of 3 and 4 returns null.
    /// </summary>
    public GameObject FindRequiredItem(string name, int number)
    {
        GameObject item = null;
        List<ItemData> vItems = new List<ItemData>();

        for (int i = 0; i < inventory.transform.childCount; i++)
        {
            if (inventory.transform.GetChild(i).childCount != 0)
            {
                GameObject slotItem = (inventory.transform.GetChild(i).GetChild(0)).gameObject;
                if (slotItem.name == name)
                {
                    vItems.Add(slotItem.GetComponent<ItemData>());
                }
            }
        }

        for (int i = 0; i < vItems.Count; i++)
        {
            if (vItems[i].number >= number)
            {
                item = vItems[i].gameObject;
                break;
            }
        }

        if (item != null)
        {
            return item;
        }

        return null;
    }

    public void SetInfoText(string s, Color c)
    {
        infoText.color = c;
        infoText.text = s;
    }

    /// <summary>
    /// Hides every sub-panel and clears the info text back to white. `leftPanel` and the inventory
    /// grid are left as they are.
    /// </summary>
    public void CloseAll()
    {
        icons.SetActive(false);
        rightPanel.SetActive(false);
        chestPanel.SetActive(false);
        craftPanel.SetActive(false);
        craftList.SetActive(false);
        shopPanel.SetActive(false);
        sellPanel.SetActive(false);
        bundlePanel.SetActive(false);

        infoText.text = string.Empty;
        infoText.color = Color.white;
    }

    public void ShowPlayerUI(bool b)
    {
        playerUI.enabled = b;
    }

    /// <summary>
    /// Returns false without doing anything when `number` is zero or negative. The name "Gold" goes
    /// to the gold counter instead of a slot. A single item shows "+ Name", and larger amounts get
    /// a plural from `AddText`. The given clip plays on success, or the default pickup sound when
    /// none is given. A failed add shows "Inventory Full..." in yellow.
    /// </summary>
    public bool AddItemWithText(string name, int number, AudioClip clip = null)
    {
        bool complete = false;
        if (number > 0)
        {
            if (name == "Gold")
            {
                AddGolds(number);
                AddText(name, number);

                if (clip != null)
                {
                    hits.Audio2D(clip);
                }
                else
                {
                    hits.AudioAddItem();
                }
                complete = true;
            }
            else
            {     
                if (AddItem(name, number))
                {
                    if (number == 1)
                    {
                        hits.HitText(player.transform.position, "+ " + name, Color.white);
                    }
                    else
                    {
                        AddText(name, number);
                    }

                    if (clip != null)
                    {
                        hits.Audio2D(clip);
                    }
                    else
                    {
                        hits.AudioAddItem();
                    }
                    complete = true;
                }
                else
                {
                    hits.HitText(player.transform.position, "Inventory Full...", Color.yellow);
                }
            }
        }
        

        return complete;
    }

    /// <summary>
    /// Builds the floating pickup text from the last letter of the name. For example, "Apple" with
    /// 10 falls to the default case and shows "+ 10 Apples".
    /// </summary>
    void AddText(string name, int number)
    {
        string n = name;
        string o = n.Substring(n.Length - 1);
        if (o == "y") /// The old y is replaced with an ies (Berry -> Berries)
        {
            n = n.Remove(n.Length - 1);
            o = "ies";
        }
        else if (o == "s") /// The old s is replaced with an es (Bus -> Buses)
        {
            o = "es";
        }
        else if (o == "h") /// es is added (Dish -> Dishes)
        {
            o = "es";
        }
        else
        {
            o = "s";
        }
        hits.HitText(player.transform.position, "+ " + number + " " + n + o, Color.white);
    }
}
