/*
 * Runs the crafting panel. OpenCraft shows one recipe's icon, name and requirement rows.
 * FixedUpdate then polls the shared PointerDown flags every physics step. While the craft button
 * is held, it grows a timer, and once the timer passes the recipe's craft time it checks resources
 * and crafts. Display, validation and spending all read the same parallel
 * resourceNames/resourceNumbers arrays from the recipe's ItemData, found through
 * InventoryController.FindInvisibleItem. Button flags are reset here after they are handled, so
 * each press acts once, and CloseCraft hands control back to CraftListController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CraftController : MonoBehaviour {

    public bool opened;
    public RectTransform left;
    public RectTransform craft;
    public PointerDown craftButton;
    public Text craftName;
    public GameObject craftImage;
    public GameObject[] requirements;
    InventoryController ic;
    CraftListController cl;
    Canvas inventoryUI;
    Canvas playerUI;
    PointerDown closeCraft;
    /// <summary>
    /// Seconds the craft button must be held before a craft attempt; SetCraftItem overwrites it
    /// with the recipe's ItemData.craftTime.
    /// </summary>
    float craftTime = 0.1f;
    float timer = 0f;
    Image buttonImage;
    public Text infoText;
    public Text goldText;
    UIAudio uiAudio;
    /// <summary>
    /// Static so CraftListController can set it before a recipe is opened; UIAudio.Craft receives
    /// it to pick the crafting sound.
    /// </summary>
    public static string type = "wood";

    void Start() {
        GameObject UIs = GameObject.Find("UIs");
        ic = UIs.GetComponent<InventoryController> ();
        cl = UIs.GetComponent<CraftListController> ();
        uiAudio = UIs.GetComponent<UIAudio> ();
        inventoryUI = GameObject.Find ("InventoryUI").GetComponent<Canvas> ();
        playerUI = GameObject.Find ("PlayerUI").GetComponent<Canvas> ();
        closeCraft = GameObject.Find ("CloseCraft").GetComponent<PointerDown> ();
        buttonImage = craftImage.GetComponent<Image> ();
        buttonImage.color = new Color (1f, 1f, 1f, 1f);
    }

	void FixedUpdate () {
        // Closing only acts while the panel is open, and the flag is cleared so one press closes
        // once.
        if (closeCraft.down && opened)
        {
            closeCraft.down = false;
            CloseCraft();
        }
        if (craftButton.down) // craft
        {
            timer += Time.deltaTime;
            // The button brightens from black to white over two seconds of holding; for example,
            // 0.5 s held gives 0.25 grey, and anything past 2 s clamps at 1.
            float col = timer / 2f;
            if (col > 1f)
                col = 1f;
            buttonImage.color = new Color(col, col, col, 1f);
            // A delayed gold-text refresh from an earlier release is cancelled while a new hold is
            // in progress.
            StopCoroutine("ShowGolds");
            infoText.color = Color.white;
            infoText.text = "Creating...";
            // Resetting both the timer and the down flag means one hold attempts at most one
            // craft; another item needs a fresh press.
            if (timer > craftTime) // craft 1
            {
                Debug.Log("current");
                timer = 0f;
                craftButton.down = false;
                if (CheckResourcesExist(craftName.text))
                    CreateCraftItem(craftName.text);
            }
        }
        // Restores the idle look when not held. The checks avoid reassigning every step, and only
        // the in-progress message is erased, so success or error text stays visible.
        if (!craftButton.down)
        {
            if (timer != 0f)
                timer = 0f;
            if (buttonImage.color.r != 1f)
                buttonImage.color = new Color(1f, 1f, 1f, 1f);
            if (infoText.text == "Creating...")
                infoText.text = string.Empty;
        }
        // On release, the gold total is redrawn two seconds later via ShowGolds.
        if (craftButton.up)
        {
            craftButton.up = false;
            StartCoroutine("ShowGolds");
        }
    }

    public void OpenCraft(string name) {
        opened = true;
        playerUI.transform.GetComponent<CanvasGroup>().alpha = 0f;
        inventoryUI.enabled = true;
        ic.CloseAll ();
        left.gameObject.SetActive (true);
        craft.gameObject.SetActive (true);
        // The left panel is shifted aside while crafting; CloseCraft moves it back to the origin.
        left.localPosition = new Vector2 (-175f, 0f);
        // Clearing first ensures rows left over from a previous recipe with more requirements do
        // not remain.
        Clear ();
        goldText.text = InventoryController.golds.ToString() + " Golds";
        infoText.color = Color.yellow;
        infoText.text = "Tap and hold the top item ->";
        uiAudio.OK();
        SetCraftItem (name);
    }

    public void CloseCraft() {
        opened = false;
        Clear ();
        left.localPosition = new Vector2 (0f, 0f);
        ic.CloseAll ();
        // Null items reopen the list with its existing entries and title instead of rebuilding it.
        cl.OpenCraftList (null, null);
        uiAudio.Cancel();
    }

    void Clear() {
        craftName.text = string.Empty;
        craftImage.transform.GetChild (0).GetComponent<RawImage> ().texture = null;
        // Blanks exactly four requirement rows, whatever the next recipe uses; an icon is hidden
        // by zero alpha rather than deactivation.
        for (int i = 0; i < 4; i++) {
            RawImage icon = requirements[i].transform.FindChild("Icon").GetChild(0).GetComponent<RawImage>();
            Text rname = requirements[i].transform.FindChild("Name").GetComponent<Text>();
            Text rnum = requirements[i].transform.FindChild("Number").GetComponent<Text>();
            icon.color = new Color (255f, 255f, 255f, 0f);
            rname.text = string.Empty;
            rnum.text = string.Empty;
        }
        infoText.color = Color.white;
    }

    /// <summary>
    /// The recipe's icon, craft time and requirements all come from the hidden template item with
    /// this name.
    /// </summary>
    public void SetCraftItem(string name) {
        GameObject invisibleItem = ic.FindInvisibleItem (name);
        RawImage icon = craftImage.transform.GetChild (0).GetComponent<RawImage> ();
        icon.texture = invisibleItem.transform.GetComponent<RawImage> ().texture;
        craftName.text = name;
        ItemData data = invisibleItem.GetComponent<ItemData> ();
        craftTime = data.craftTime;
        SetRequirements(data);
    }

    /// <summary>
    /// Rows are filled by index up to resourceNames.Length, which must not exceed
    /// requirements.Length. Gold entries only write the amount into the name field, so their icon
    /// stays hidden from Clear.
    /// </summary>
    void SetRequirements(ItemData itemData) {
        for (int i = 0; i < itemData.resourceNames.Length; i++) {
            RawImage icon = requirements [i].transform.FindChild ("Icon").GetChild (0).GetComponent<RawImage> ();
			Text rname = requirements [i].transform.FindChild ("Name").GetComponent<Text> ();
			Text rnum = requirements [i].transform.FindChild ("Number").GetComponent<Text> ();
            if (itemData.resourceNames[i] != "Gold")
            {
                GameObject item = ic.FindInvisibleItem(itemData.resourceNames[i]);
                icon.texture = item.GetComponent<RawImage>().texture;
                icon.color = new Color32(255, 255, 255, 255);
                rname.text = itemData.resourceNames[i];
                rnum.text = "x" + itemData.resourceNumbers[i].ToString();
            }
            else {
                rname.text = itemData.resourceNumbers[i].ToString() + " Golds";
            }
        }
    }

    /// <summary>
    /// Walks requirements in order, writes the first failure reason into infoText and stops at the
    /// first missing or short item; a gold shortfall does not stop the loop.
    /// </summary>
    bool CheckResourcesExist(string name) {
        bool check = true;
        GameObject invisibleItem = ic.FindInvisibleItem (name);
        ItemData data = invisibleItem.GetComponent<ItemData> ();
        for (int i = 0; i < data.resourceNames.Length; i++) {
            string r_name = data.resourceNames [i];
            int r_num = data.resourceNumbers [i];
            if (r_name != "Gold")
            {
                // A null here means none of the resource is held, giving "Required X"; otherwise
                // FindRequiredItem checks the quantity.
                if (ic.FindOnlyInventory(r_name, false) == null)
                {
                    check = false;
                    infoText.color = Color.red;
                    infoText.text = "Required " + r_name;
                    break;
                }
                else
                {
                    GameObject foundItem = ic.FindRequiredItem(r_name, r_num);
                    if (foundItem == null)
                    {
                        string tname = r_name;
                        // Builds a plural for the message, which needs a non-empty name: "Berry"
                        // with 3 gives "Required 3 Berries", "Torch" gives "Torches", "Rock" gives
                        // "Rocks".
                        string ending = tname.Substring(tname.Length - 1);
                        if (ending == "y")
                        {
                            tname = tname.Remove(tname.Length - 1);
                            ending = "ies";
                        }
                        else if (ending == "s")
                        {
                            ending = "es";
                        }
                        else if (ending == "h")
                        {
                            ending = "es";
                        }
                        else
                        {
                            ending = "s";
                        }
                        infoText.color = Color.red;
                        infoText.text = "Required " + r_num + " " + tname + ending;
                        check = false;
                        break;
                    }
                }
            }
            else
            {
                // Gold is compared against the static inventory total rather than an inventory
                // item.
                if (InventoryController.golds >= r_num)
                {
                    check = true;
                }
                else
                {
                    check = false;
                    infoText.color = Color.red;
                    infoText.text = "It must be paid " + r_num + " Golds";
                }
            }
        }
        return check;
    }

    /// <summary>
    /// Reached only from FixedUpdate after CheckResourcesExist returned true, so each
    /// FindRequiredItem lookup here is expected to find a stack.
    /// </summary>
    void CreateCraftItem(string name) {
        GameObject invisibleItem = ic.FindInvisibleItem (name);
        ItemData data = invisibleItem.GetComponent<ItemData> ();
        // check inventory space
        if (ic.Count () < 16 || ic.FindOnlyInventory(name, true)) { // inventory is remaining
            for (int i = 0; i < data.resourceNames.Length; i++) {
                string r_name = data.resourceNames [i];
                int r_num = data.resourceNumbers [i];
                if (r_name != "Gold")
                {
                    GameObject foundItem = ic.FindRequiredItem(r_name, r_num);
                    // A negative amount consumes the resource from the found stack; gold is
                    // deducted from the static total instead.
                    ic.AddItemNumber(foundItem, -r_num);
                }
                else
                {
                    InventoryController.golds -= r_num;
                }
            }
            ic.AddItem(name, 1);
        	infoText.color = Color.white;
        	// The char '"' is concatenated as a quote, so "Tent" shows as Created "Tent".
        	infoText.text = "Created " + '"' + name + '"';
            uiAudio.Craft(type);
        }
        else {
            infoText.color = Color.red;
            infoText.text = "Inventory Full...";
        }
    }

    /// <summary>
    /// Started by string name so FixedUpdate can cancel it with StopCoroutine("ShowGolds").
    /// </summary>
    IEnumerator ShowGolds() {
        yield return new WaitForSeconds (2f);
        goldText.color = Color.white;
        goldText.text = InventoryController.golds.ToString () + " Golds";
    }

}
