/*
 * Shows a list of craftable item names, building one panel per name from a prefab under content.
 * FixedUpdate polls PointerDown flags to open, close or pick an entry. Picking an entry runs
 * ClickItemButton, which flashes the panel, hides the list and passes the name to
 * CraftController.OpenCraft. itemButtons stays index-aligned with the panels, and Clear empties
 * both together. The title decides where closing returns: "Craft List" reopens the inventory, and
 * any other title closes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CraftListController : MonoBehaviour {

    public string[] craftItems;
    public bool opened;
    InventoryController ic;
    CraftController cc;
    public GameObject craftList;
    public GameObject craftItemPanel;
    public GameObject content;
    PointerDown openCraftList;
    PointerDown closeCraftList;
    List<PointerDown> itemButtons;
    Text titleText;
    UIAudio uiAudio;

    void Start() {
        GameObject UIs = GameObject.Find("UIs");
        ic = UIs.GetComponent<InventoryController> ();
        cc = UIs.GetComponent<CraftController> ();
        uiAudio = UIs.GetComponent<UIAudio> ();
        openCraftList = GameObject.Find ("OpenCraftList").GetComponent<PointerDown> ();
        closeCraftList = GameObject.Find ("CloseCraftList").GetComponent<PointerDown> ();
        itemButtons = new List<PointerDown> ();
        titleText = craftList.transform.Find("Title").GetChild(0).GetComponent<Text>();
    }

    void FixedUpdate () {
        if (openCraftList.down && !opened) {
            openCraftList.down = false;
            // The list button always shows these three items and sets the crafting sound type to
            // wood.
            craftItems = new string[] { "Tent", "Campfire", "Torch" };
            OpenCraftList ("Craft List", craftItems);
            CraftController.type = "wood";
        }
        if (closeCraftList.down && opened) {
            closeCraftList.down = false;
            CloseCraftList ();
        }
        if (opened) {
            // The index is passed to the coroutine, which reads itemButtons[i] again after its
            // delay.
            for (int i = 0; i < itemButtons.Count; i++) {
                if (itemButtons [i].down) {
                    itemButtons [i].down = false;
                    StartCoroutine ("ClickItemButton", i);
                }
            }
        }
    }

    public void OpenCraftList(string title, string[] items) {
        opened = true;
        ic.CloseAll ();
        ic.leftPanel.SetActive (false);
        craftList.SetActive (true);
        // Null items leave the title and panels untouched, which is how CraftController.CloseCraft
        // returns to the same list.
        if (items != null)
        {
            titleText.text = title;
            Clear();
            SetCraftItems(items);
        }
        uiAudio.OK();
    }

    public void CloseCraftList() {
        opened = false;
        Clear ();
        if (titleText.text != "Craft List")
        {
            ic.CloseInventory();
        }
        else
        {
            craftList.SetActive(false);
            ic.OpenInventory();
        }
        uiAudio.Cancel ();
    }

    void Clear() {
        // Destroy is deferred until the end of the frame, so childCount stays fixed during the
        // loop and every child is visited.
        for (int i = 0; i < content.transform.childCount; i++) {
            Destroy (content.transform.GetChild (i).gameObject);
        }
        // A ClickItemButton still in its flash would index the emptied list, so it is dropped.
        StopCoroutine ("ClickItemButton");
        itemButtons.Clear ();
    }

    public void SetCraftItems(string[] items) {
        for (int i = 0; i < items.Length; i++) {
            // Each copy is made visible and clickable, and its PointerDown is added at the same
            // index as its panel.
            GameObject panel = Instantiate (craftItemPanel, content.transform);
            panel.GetComponent<CanvasGroup> ().alpha = 1f;
            panel.GetComponent<CanvasGroup>().blocksRaycasts = true;
            GameObject invisibleItem = ic.FindInvisibleItem (items [i]);
            RawImage icon = panel.transform.FindChild ("Icon").GetChild (0).GetComponent<RawImage> ();
            icon.texture = invisibleItem.transform.GetComponent<RawImage> ().texture;
            panel.transform.FindChild ("Name").GetComponent<Text> ().text = items [i];
            itemButtons.Add (panel.GetComponent<PointerDown> ());
        }
    }

    IEnumerator ClickItemButton(int i) {
        // button color change
        itemButtons [i].GetComponent<Image> ().color = new Color32 (255, 255, 255, 100);
        yield return new WaitForSeconds (0.1f);
        itemButtons [i].GetComponent<Image> ().color = new Color32 (0, 0, 0, 100);
        // close ui
        craftList.SetActive(false);
        opened = false;
        // The item name is read back from the panel's Name text, which SetCraftItems set from the
        // items array.
        cc.OpenCraft(itemButtons[i].transform.FindChild("Name").GetComponent<Text>().text);
    }

}
