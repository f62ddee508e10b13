/*
 * Runs a bundle panel inside the inventory canvas. OpenBundle hides the player HUD, shows the
 * bundle panel and shifts the left panel aside, and CloseBundle resets the slots and undoes this.
 * SetRequiredItems fills the required slots with cloned item icons and tells the drop slot at the
 * same child index what it must receive. SetDroppedItems then shows any counts already dropped.
 */
using UnityEngine;
using UnityEngine.UI;

public class BundleController : MonoBehaviour
{
    public bool opened;

    public RectTransform leftPanel;
    public RectTransform bundlePanel;
    
    public RectTransform requiredItems;
    public RectTransform droppedItems;

    public PointerDown closeBundle;
    
    public Text infoText;

    private InventoryController inventoryController;
    
    private Canvas inventoryUI;
    private Canvas playerUI;

    private AudioSource src;
    public AudioClip openClip;
    public AudioClip closeClip;
    public AudioClip droppedClip;
    public AudioClip completeClip;

    private void Start()
    {
        inventoryController = GameObject.Find("UIs").GetComponent<InventoryController>();
        
        inventoryUI = GameObject.Find("InventoryUI").GetComponent<Canvas>();
        playerUI = GameObject.Find("PlayerUI").GetComponent<Canvas>();

        src = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Polls the close button's flag and clears it before closing, so one press closes the bundle
    /// only once.
    /// </summary>
    private void FixedUpdate()
    {
        if (closeBundle.down)
        {
            closeBundle.down = false;
            CloseBundle();
        }
    }
    
    public void OpenBundle()
    {
        opened = true;
        
        // The HUD canvas stays enabled but invisible at alpha 0, and CloseBundle sets it back to
        // 1.
        playerUI.transform.GetComponent<CanvasGroup>().alpha = 0;
        inventoryUI.enabled = true;
        
        inventoryController.CloseAll();
        bundlePanel.gameObject.SetActive(true);
        // Moves the left panel 175 units left to make room for the bundle panel, and CloseBundle
        // returns it to the origin.
        leftPanel.transform.localPosition = new Vector2(-175, 0);
        
        src.clip = openClip;
        src.Play();
    }

    public void CloseBundle()
    {
        opened = false;
        
        Clear();
        inventoryController.CloseAll();
        
        leftPanel.transform.localPosition = new Vector2(0, 0);
        inventoryUI.enabled = false;
        playerUI.transform.GetComponent<CanvasGroup>().alpha = 1;
        
        src.clip = closeClip;
        src.Play();
    }

    /// <summary>
    /// Reactivates every required slot and the dropped slot at the same index, and destroys the
    /// first icon under each required slot. droppedItems needs at least as many children as
    /// requiredItems.
    /// </summary>
    private void Clear()
    {
        for (int i=0; i<requiredItems.childCount; i++)
        {
            if (!requiredItems.GetChild(i).gameObject.activeSelf)
                requiredItems.GetChild(i).gameObject.SetActive(true);
            droppedItems.GetChild(i).gameObject.SetActive(true);
                
            if (requiredItems.GetChild(i).childCount > 0)
                Destroy(requiredItems.GetChild(i).GetChild(0).gameObject);
        }
    }

    /// <summary>
    /// names and numbers are parallel arrays. For example, with four slots and two names, slots 0
    /// and 1 get icons showing numbers[0] and numbers[1], and slots 2 and 3 are hidden in both
    /// containers.
    /// </summary>
    public void SetRequiredItems(string[] names, int[] numbers)
    {
        Clear();

        for (int i = 0; i < requiredItems.childCount; i++)
        {
            if (i < names.Length)
            {
                if (requiredItems.GetChild(i).childCount == 0)
                {
                    GameObject obj = inventoryController.FindInvisibleItem(names[i]);
                    GameObject item = Instantiate(obj, requiredItems.GetChild(i));
                    item.name = names[i];
                    item.GetComponent<RectTransform>().localPosition = new Vector2(0, 0);
                    // The clone is only for display, so its ItemData script is switched off and
                    // its first child Text shows the required count.
                    item.GetComponent<ItemData>().ScriptOff();
                    item.transform.GetChild(0).GetComponent<Text>().text = numbers[i].ToString();

                    BundleDropHandler d = droppedItems.GetChild(i).GetComponent<BundleDropHandler>();
                    d.requiredName = names[i];
                    d.requiredNumber = numbers[i];
                }
            }    
            else
            {
                requiredItems.GetChild(i).gameObject.SetActive(false);
                droppedItems.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Does not clear first. A count of zero leaves that slot empty, and slots past names.Length
    /// are left untouched.
    /// </summary>
    public void SetDroppedItems(string[] names, int[] numbers)
    {
        for (int i = 0; i < droppedItems.childCount; i++)
        {
            if (i < names.Length)
            {
                if (numbers[i] != 0)
                {
                    GameObject obj = inventoryController.FindInvisibleItem(names[i]);
                    GameObject item = Instantiate(obj, droppedItems.GetChild(i));
                    item.GetComponent<ItemData>().number = numbers[i];
                    item.transform.GetChild(0).GetComponent<Text>().text = numbers[i].ToString();
                }
            }
        }
    }
}
