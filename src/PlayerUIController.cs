/*
 * Runs a six-slot quick bar and its action button. Touch presses arrive as down and up flags on
 * PointerDown components and are consumed each physics step, while keys Z to N select slots and M
 * presses and releases the action. Selecting a slot highlights it, shows the name of the item
 * object parented under it on the action button, and hides every child of SetsOnTerrain. The
 * action button forwards press and release to the selected slot's first child by setting the same
 * flags on that child's PointerDown. Each click resets timer, which holds off keyboard slot and
 * press input for 0.2 seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerUIController : MonoBehaviour
{
    public int buttonNumber;
    PointerDown actionButton;
    Text actionText;
    /// <summary>
    /// Index i matches the i-th child of OutsideButtons, so Start requires that object to have at
    /// least six children.
    /// </summary>
    PointerDown[] slots = new PointerDown[6];
    Image[] images = new Image[6];
    Transform sets;
    float timer;
    /// <summary>
    /// Unselected slots are white at reduced alpha, and the selected slot is opaque yellow.
    /// </summary>
    Color defaultColor = new Color32(255, 255, 255, 100);
    Color currentColor = new Color32(255, 255, 0, 255);
    /// <summary>
    /// This is true from an M press until M is released, so holding M yields one press and one
    /// release.
    /// </summary>
    bool hold;
    // Use this for initialization
    void Start()
    {
        GameObject slotsP = GameObject.Find("OutsideButtons");
        for (int i = 0; i < 6; i++)
        {
            Transform t = slotsP.transform.GetChild(i);
            slots[i] = t.GetComponent<PointerDown>();
            images[i] = t.GetComponent<Image>();
        }
        actionButton = GameObject.Find("ActionButton").GetComponent<PointerDown>();
        actionText = actionButton.GetComponentInChildren<Text>();
        sets = GameObject.Find("SetsOnTerrain").transform;
    }

    void FixedUpdate()
    {
        for (int i = 0; i < 6; i++)
        {
            if (slots[i].down)
            {
                // The flag is cleared before handling so that each press is acted on once.
                slots[i].down = false;
                ClickSlot(i);
            }
        }

        if (actionButton.down)
        {
            actionButton.down = false;
            ClickActionButton();
        }

        if (actionButton.up)
        {
            actionButton.up = false;
            ReleaseActionButton();
        }

        // The timer is capped near 1 so the float stops growing, since only the 0.2 threshold
        // matters.
        if (timer < 1) timer += Time.deltaTime;

        if (!InventoryController.opened)
        {
            // After any click, keyboard selection and M presses wait 0.2 seconds, which is about
            // ten steps at Unity's default 0.02 fixed step.
            if (timer > 0.2f)
            {
                if (Input.GetKeyDown(KeyCode.Z)) ClickSlot(0);
                if (Input.GetKeyDown(KeyCode.X)) ClickSlot(1);
                if (Input.GetKeyDown(KeyCode.C)) ClickSlot(2);
                if (Input.GetKeyDown(KeyCode.V)) ClickSlot(3);
                if (Input.GetKeyDown(KeyCode.B)) ClickSlot(4);
                if (Input.GetKeyDown(KeyCode.N)) ClickSlot(5);
                if (Input.GetKeyDown(KeyCode.M) & !hold)
                {
                    hold = true;
                    ClickActionButton();
                }
            }
            // This release check sits outside the timer gate, so a held M gets its release as soon
            // as the key is up while the inventory is closed.
            if (!Input.GetKey(KeyCode.M) & hold)
            {
                Debug.Log("Up");
                hold = false;
                ReleaseActionButton();
            }
        }
    }

    public void ClickSlot(int i)
    {
        timer = 0;
        // buttonNumber persists after this call, and every later action press and release targets
        // this slot.
        buttonNumber = i;

        foreach (Image image in images)
        {
            image.color = defaultColor;
        }
        images[i].color = currentColor;

        Transform attachedItem = slots[buttonNumber].transform;
        if (attachedItem.childCount != 0)
        {
            // The label is the child object's name, so item objects carry their display names.
            actionText.text = attachedItem.transform.GetChild(0).name;
        }
        else
        {
            actionText.text = string.Empty;
        }
        // Every object under SetsOnTerrain is deactivated whenever a slot is chosen.
        for (int j = 0; j < sets.childCount; j++)
        {
            sets.GetChild(j).gameObject.SetActive(false);
        }
    }

    void ClickActionButton()
    {
        timer = 0;
        Transform attachedItem = slots[buttonNumber].transform;
        if (attachedItem.childCount != 0)
        {
            // Setting the item's own flag makes the item's PointerDown read as pressed the next
            // time its script checks it.
            attachedItem.transform.GetChild(0).GetComponent<PointerDown>().down = true;
            actionText.text = attachedItem.transform.GetChild(0).name;
        }
    }

    void ReleaseActionButton()
    {
        timer = 0;
        Transform attachedItem = slots[buttonNumber].transform;
        if (attachedItem.childCount != 0)
        {
            attachedItem.transform.GetChild(0).GetComponent<PointerDown>().up = true;
            actionText.text = attachedItem.transform.GetChild(0).name;
        }
    }

    void EquipWeapon(int i)
    {
        // ClickActionButton acts on the slot in buttonNumber, so i only decides whether the press
        // happens, namely when an AttackItemButton sits below slot i.
        AttackItemButton attackItem = slots[i].GetComponentInChildren<AttackItemButton>();
        if (attackItem != null)
        {
            ClickActionButton();
        }
    }
}
