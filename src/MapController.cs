/*
 * Shows a top-down map through a separate map camera, which takes the place of the main camera,
 * its audio listener and the HUD or boat UI while the map is open. With `mapBaking` on, the view
 * is captured once per opening into a `RenderTexture` shown in a `RawImage`. Otherwise the map
 * camera renders the Terrain layer live. While the map is open, a mouse drag or touch pans the
 * camera and the pins are moved again. The player marker is projected to screen space on every
 * physics step. Pin i under `pins` always belongs to `list[i]`, and every pin method depends on
 * that order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapController : MonoBehaviour
{
    public bool runTime = false;
    public bool turn180;

    /// <summary>
    /// Static, so it can be read without an instance. It is true only between `OpenMap` and
    /// `CloseMap`.
    /// </summary>
    public static bool opened;

    public GameObject pin;
    public GameObject pins;

    private GameObject player;
    private Canvas playerUI;

    private GameObject mapUI;
    private Camera mapCamera;
    private GameObject mapCamObject;
    private Camera texCamera;
    private Camera mainCamera;

    private PointerDown openMap;
    private PointerDown closeMap;

    private Canvas boatUI;
    private PointerDown boatOpenMap;

    private RectTransform mapPlayer;
    private Transform direction;
    private float dir;

    private GameObject planeWater;

    private RenderTexture renderTexture;
    private bool baked;

    private Player playerManager;

    public List<Transform> list = new List<Transform>();

    public bool mapBaking = true;
    public static string destinationName = string.Empty;

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        playerUI = GameObject.Find("PlayerUI").GetComponent<Canvas>();

        mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

        mapUI = GameObject.Find("MapUI");
        mapCamera = GameObject.Find("MapCamera").GetComponent<Camera>();
        mapCamObject = mapCamera.gameObject;
        texCamera = mapCamera.transform.GetChild(0).GetComponent<Camera>();
        openMap = GameObject.Find("PlayerUI").transform.Find("OpenMap").GetComponent<PointerDown>();
        closeMap = GameObject.Find("CloseMap").GetComponent<PointerDown>();

        boatUI = GameObject.Find("BoatUI").GetComponent<Canvas>();
        boatOpenMap = boatUI.transform.Find("OpenMap").GetComponent<PointerDown>();

        mapPlayer = GameObject.Find("MapPlayer").GetComponent<RectTransform>();
        direction = mapPlayer.gameObject.transform.Find("Direction");

        playerManager = player.GetComponent<Player>();

        mapCamera.rect = Rect.MinMaxRect(0, 0, Screen.width, Screen.height);

        // Flips the map camera 180 degrees around z. `OpenMap` adds 180 to the heading arrow to
        // match.
        if (turn180)
        {
            mapCamera.transform.rotation = Quaternion.Euler(mapCamera.transform.eulerAngles.x, mapCamera.transform.eulerAngles.y, mapCamera.transform.eulerAngles.z + 180);
        }

        planeWater = GameObject.Find("PlaneWater");
        // The water plane is only drawn while the map is open. `OpenMap` and `CloseMap` toggle it.
        planeWater.GetComponent<Renderer>().enabled = false;

        // Deactivated last, after all the lookups. `GameObject.Find` does not return inactive
        // objects, so the map UI and camera must still be active when they are found.
        mapUI.SetActive(false);
        mapCamera.gameObject.SetActive(false);
    }

    void FixedUpdate()
    {
        // Either the HUD's or the boat's map button opens the map. Both flags are cleared so a
        // stale press cannot reopen it.
        if (openMap.down || boatOpenMap.down)
        {
            openMap.down = false;
            boatOpenMap.down = false;

            OpenMap();
        }

        if (closeMap.down)
        {
            closeMap.down = false;
            CloseMap();
        }

        if (opened)
        {
            if (playerManager.keyboard)
            {
                if (Input.GetMouseButton(0))
                {
                    // Mouse drags scale by 30 and touch deltas by 10. Both are negated so the map
                    // follows the pointer. For example, Mouse X of 0.5 moves the camera -15 on x.
                    // The height is kept and only x and z change.
                    float x = -Input.GetAxis("Mouse X") * 30;
                    float z = -Input.GetAxis("Mouse Y") * 30;
                    mapCamObject.transform.position = new Vector3(mapCamObject.transform.position.x + x, mapCamObject.transform.position.y, mapCamObject.transform.position.z + z);
                    UpdatePins();
                }
            }
            else if (Input.touchCount > 0)
            {
                float x = -Input.touches[0].deltaPosition.x * 10;
                float z = -Input.touches[0].deltaPosition.y * 10;
                mapCamObject.transform.position = new Vector3(mapCamObject.transform.position.x + x, mapCamObject.transform.position.y, mapCamObject.transform.position.z + z);
                UpdatePins();
            }
        }

        // The marker is reprojected on every step, even while closed, and z is flattened to 0 for
        // the canvas.
        mapPlayer.transform.position = mapCamera.WorldToScreenPoint(player.transform.position);
        mapPlayer.transform.position = new Vector3(mapPlayer.transform.position.x, mapPlayer.transform.position.y, 0);
    }

    public void OpenMap()
    {
        planeWater.GetComponent<Renderer>().enabled = true;

        playerUI.enabled = false;
        boatUI.enabled = false;

        mainCamera.enabled = false;
        mainCamera.GetComponent<AudioListener>().enabled = false;

        mapUI.SetActive(true);

        mapCamera.gameObject.SetActive(true);

        // The heading comes from the main camera's yaw. The arrow is turned by -dir around z, so a
        // yaw of 90 gives -90.
        if (!turn180)
        {
            dir = mainCamera.transform.eulerAngles.y;
        }
        else
        {
            dir = mainCamera.transform.eulerAngles.y + 180;
        }

        mapPlayer.transform.position = mapCamera.WorldToScreenPoint(player.transform.position);
        mapPlayer.transform.position = new Vector3(mapPlayer.transform.position.x, mapPlayer.transform.position.y, 0);
        direction.eulerAngles = new Vector3(0, 0, -dir);

        // The map centres on the player at the camera's own height, and pins are moved to match.
        mapCamObject.transform.position = new Vector3(player.transform.position.x, mapCamObject.transform.position.y, player.transform.position.z);
        UpdatePins();

        // When baking, only the first opening after a close captures a new snapshot. The culling
        // mask of 0 then makes the map camera itself draw nothing, so the `RawImage` shows the
        // baked picture. Without baking, the camera renders straight to screen and the Terrain
        // layer is added to whatever it already culls.
        if (mapBaking)
        {
            if (!baked)
            {
                baked = true;
                // Started by name, so the string must match the coroutine method's name.
                StartCoroutine("NewRenderTexture");
            }

            mapCamera.cullingMask = 0;
        }
        else
        {
            mapCamera.targetTexture = null;
            mapCamera.cullingMask |= 1 << LayerMask.NameToLayer("Terrain");
        }

        opened = true;
    }

    public void CloseMap()
    {
        planeWater.GetComponent<Renderer>().enabled = false;

        // Shows the boat UI instead of the HUD when `PlayerBoat.sailing` is set.
        if (!PlayerBoat.sailing)
        {
            playerUI.enabled = true;
        }
        else
        {
            boatUI.enabled = true;
        }

        mapUI.SetActive(false);

        mapCamera.gameObject.SetActive(false);

        mainCamera.enabled = true;
        mainCamera.GetComponent<AudioListener>().enabled = true;

        // Reset so the next open bakes a fresh snapshot; each bake replaces the RenderTexture.
        baked = false;
        opened = false;
    }

    /// <summary>
    /// Replaces the previous snapshot. The old texture is destroyed, a screen-sized one is created,
    /// and the child texture camera renders into it. After 0.1 seconds the texture camera is
    /// disabled, so the image keeps the last frame it drew. The image tint is set to opaque white
    /// so the texture shows unchanged.
    /// </summary>
    IEnumerator NewRenderTexture()
    {
        mapCamera.enabled = true;
        texCamera.enabled = true;
        texCamera.rect = Rect.MinMaxRect(0, 0, Screen.width, Screen.height);

        Destroy(renderTexture);
        renderTexture = new RenderTexture(Screen.width, Screen.height, 1);

        texCamera.targetTexture = renderTexture;

        RawImage image = mapUI.transform.Find("RawImage").GetComponent<RawImage>();
        image.color = new Color32(255, 255, 255, 255);
        image.texture = renderTexture;

        yield return new WaitForSeconds(0.1f);
        texCamera.enabled = false;
    }

    /// <summary>
    /// Appends to `list` and creates a new child under `pins`. `Instantiate` with a parent adds the
    /// clone as the last child, which keeps indexes aligned. A non-empty `iconName` clones that
    /// named child of the map UI instead of the default pin. The pin's label and GameObject name
    /// are both set to `name`.
    /// </summary>
    public void AddPin(Transform t, string name, string iconName)
    {
        list.Add(t);
        GameObject newPin;
        if (iconName != string.Empty)
        {
            GameObject otherIcon = mapUI.transform.Find(iconName).gameObject;
            newPin = Instantiate(otherIcon, pins.transform);
        }
        else
        {
            newPin = Instantiate(pin, pins.transform);
        }
        Vector3 position = mapCamera.WorldToScreenPoint(t.position);
        newPin.transform.position = position;
        newPin.transform.GetChild(0).GetComponent<Text>().text = name;
        newPin.transform.GetComponent<CanvasGroup>().alpha = 1;
        newPin.name = name;
    }

    /// <summary>
    /// Requires `pins` to have at least `list.Count` children, in the same order as `list`.
    /// </summary>
    public void UpdatePins()
    {
        for (int i = 0; i < list.Count; i++)
        {
            Transform t = list[i];
            GameObject gO = pins.transform.GetChild(i).gameObject;
            Vector3 position = mapCamera.WorldToScreenPoint(t.position);
            gO.transform.position = position;
            gO.transform.GetComponent<CanvasGroup>().alpha = 1;
        }
    }

    public void RemovePin(Transform t)
    {
        int n = list.IndexOf(t);
        if(n > -1)
        {
            // Destroy is delayed to the frame's end, so the pin also leaves pins at once and the
            // child indexes keep matching the list.
            list.Remove(t);
            if (n < pins.transform.childCount)
            {
                GameObject pin = pins.transform.GetChild(n).gameObject;
                pin.transform.SetParent(null);
                Destroy(pin);
            }
        }
    }

    /// <summary>
    /// Hiding a pin keeps both the pin and its list entry, so the index pairing stays intact.
    /// </summary>
    public void ActivatePin(Transform t, bool b)
    {
        int n = list.IndexOf(t);
        if (n > -1)
        {
            if (n < pins.transform.childCount)
            {
                GameObject pin = pins.transform.GetChild(n).gameObject;
                pin.SetActive(b);
            }
        }
    }

    /// <summary>
    /// Returns false for a null Transform, for an empty `pins`, or when the Transform was never
    /// added.
    /// </summary>
    public bool GetPinExists(Transform t)
    {
        bool exists = false;
        if (t != null)
        {
            if (pins.transform.childCount > 0)
            {
                int n = list.IndexOf(t);
                if(n != -1)
                {
                    GameObject pin = pins.transform.GetChild(n).gameObject;

                    if (pin != null)
                    {
                        exists = true;
                    }
                    else
                    {
                        exists = false;
                    }
                }
            }
        }

        return exists;
    }

    /// <summary>
    /// `Transform.Find` with a plain name checks only direct children of `pins`, and `AddPin` names
    /// each pin after its label.
    /// </summary>
    public bool GetPinExistsByName(string name)
    {
        bool exists = false;
        if (pins.transform.Find(name) != null)
        {
            GameObject pin = pins.transform.Find(name).gameObject;

            if (pin != null)
            {
                exists = true;
            }
            else
            {
                exists = false;
            }
        }

        return exists;
    }
}
