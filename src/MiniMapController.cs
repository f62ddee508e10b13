/*
 * Drives a minimap panel that cycles through three display modes on each press of its PointerDown.
 * Every physics step it moves the minimap camera over the player, turns the camera and a compass
 * ring with the main camera's yaw, and points a direction marker. Start resolves every reference
 * by tag, name or child lookup, so those objects must exist when the scene starts. Mode 1 shows
 * only the compass, mode 0 shows the camera render, and mode 2 fades the whole panel through its
 * CanvasGroup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MiniMapController : MonoBehaviour
{
    GameObject player;
    Camera main;
    Camera mini;
    public GameObject miniMap;
    RawImage rawImage;
    Transform direction;
    Image compass;
    Transform news;
    CanvasGroup cg;
    PointerDown button;
    int type;

    // Use this for initialization
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        main = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        mini = GameObject.Find("MiniMapCamera").GetComponent<Camera>();
        rawImage = miniMap.transform.Find("RawImage").GetComponent<RawImage>();
        direction = miniMap.transform.Find("Direction");
        compass = miniMap.transform.Find("Compass").GetComponent<Image>();
        news = miniMap.transform.Find("NEWS");
        cg = miniMap.GetComponent<CanvasGroup>();
        button = miniMap.GetComponent<PointerDown>();
        type = 1;
        SetType(1);
    }

    void FixedUpdate()
    {
        if (button.down)
        {
            button.down = false;
            type += 1;
            // Modes cycle 1, 2, 0, then back to 1, because any value above 2 wraps to 0.
            if (type > 2) type = 0;
            SetType(type);
        }
        // Only the player's x and z are copied and the camera keeps its own height, so the map
        // stays at a fixed altitude.
        mini.transform.position = new Vector3(player.transform.position.x, mini.transform.position.y, player.transform.position.z);
        // A pitch of 90 looks straight down, and the yaw follows the main camera so the map turns
        // with the view.
        mini.transform.rotation = Quaternion.Euler(new Vector3(90, main.transform.eulerAngles.y, 0));
        news.transform.rotation = Quaternion.Euler(new Vector3(0, 0, main.transform.eulerAngles.y));
        for (int i = 0; i < 4; i++)
        {
            // Each of the first four NEWS children is counter-rotated so its label stays upright
            // while the ring spins, which requires the ring to have at least four children.
            news.transform.GetChild(i).localRotation = Quaternion.Euler(new Vector3(0, 0, -news.transform.localEulerAngles.z));
        }
        // The marker angle is the ring's local z angle minus the player's yaw; for example, ring
        // 30 and player 30 give 0, so the marker points up.
        direction.localRotation = Quaternion.Euler(new Vector3(0, 0, news.transform.localEulerAngles.z - player.transform.eulerAngles.y));
    }

    void SetType(int i)
    {
        // The branch reads the type field, which every caller sets before calling.
        if (type == 0)
        {
            cg.alpha = 1;
            mini.enabled = true;
            rawImage.enabled = true;
            compass.enabled = false;
        }
        else if (type == 1)
        {
            mini.enabled = false;
            rawImage.enabled = false;
            compass.enabled = true;
        }
        else
        {
            // Mode 2 only fades the panel, leaving the camera and image as mode 1 set them, and
            // mode 0 restores alpha to 1 on the next press.
            cg.alpha = 0;
        }
    }
}
