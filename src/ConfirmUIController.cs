/*
 * Manages one confirmation dialog. Open fills in the message and button caption and shows it,
 * Close empties both and hides it, and the close control is polled each physics step.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmUIController : MonoBehaviour
{
    private GameObject confirmUI;
    private PointerDown close;
    private Text text;
    private Button button;

    private void Start()
    {
        // GameObject.Find only finds active objects, so ConfirmUI must be active when Start runs.
        // It is hidden only after its parts are cached.
        confirmUI = GameObject.Find("ConfirmUI");
        close = confirmUI.GetComponentInChildren<PointerDown>();
        text = confirmUI.transform.GetChild(0).Find("Message").GetComponent<Text>();
        button = confirmUI.GetComponentInChildren<Button>();
        
        confirmUI.SetActive(false);
    }

    private void FixedUpdate()
    {
        if (close.down)
        {
            close.down = false;
            Close();
        }
    }

    public void Open(string message, string buttonName)
    {
        confirmUI.SetActive(true);
        text.text = message;
        button.GetComponentInChildren<Text>().text = buttonName;
    }

    public void Close()
    {
        text.text = string.Empty;
        button.GetComponentInChildren<Text>().text = string.Empty;
        confirmUI.SetActive(false);
    }

    public Button GetButton()
    {
        return button;
    }
}
