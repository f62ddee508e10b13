/*
 * Shows a rate-the-app prompt after a delay. WaitForPopup starts a coroutine that sets rateApp
 * after the given seconds, and the next physics step opens the shared confirm dialog with its
 * button wired to Rate. Rate opens the store page URL and closes the dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RateAppController : MonoBehaviour
{
    ConfirmUIController confirm;
    public bool rateApp;
    bool never;
    GameManager manager;
    // Use this for initialization
    void Start()
    {
        confirm = GameObject.Find("UIs").GetComponent<ConfirmUIController>();
        manager = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    void FixedUpdate()
    {
        if (rateApp)
        {
            // The flag is cleared first so that the dialog opens once per request.
            rateApp = false;
            confirm.Open("Please take a moment to rate Green Hills in the Play Store.", "OK");
            // The earlier prompt's listener is taken off, so one OK runs Rate once.
            confirm.GetButton().onClick.RemoveListener(Rate);
            confirm.GetButton().onClick.AddListener(Rate);
        }
    }

    void Rate()
    {
        Application.OpenURL("http://play.google.com/store/apps/details?id=com.example.greenhills");
        confirm.Close();
    }

    public void WaitForPopup(float sec)
    {
        // Because the coroutine is started by name, StopCoroutine("Wait") can cancel it; repeated
        // calls run side by side, and each one sets the flag.
        StartCoroutine("Wait", sec);
    }

    IEnumerator Wait(float sec)
    {
        yield return new WaitForSeconds(sec);
        rateApp = true;
    }
}
