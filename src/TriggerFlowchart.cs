/*
 * Runs a flowchart's New Block when the player enters this trigger and stops it on exit, hiding
 * the PlayerUI canvas meanwhile. With onTriggerEnter off, the player must press Jump or the
 * on-screen button while inside, labelled buttonName.
 */
using UnityEngine;
using UnityEngine.UI;
using Fungus;

public class TriggerFlowchart : MonoBehaviour 
{
	public Flowchart flowchart;

	public bool onTriggerEnter = true;
	public bool onTriggerExit = true;

	public string buttonName = "Talk";

	private Canvas playerUI;

	private PointerDown jumpButton;
	private Text buttonText;

	private float timer;

	void Start ()
	{
		playerUI = GameObject.Find ("PlayerUI").GetComponent<Canvas> ();

		jumpButton = GameObject.Find ("JumpButton").GetComponent<PointerDown>();
		buttonText = jumpButton.transform.Find ("Text").GetComponent<Text> ();
	}

	void FixedUpdate () 
	{
		// Only the half-second test in OnTriggerExit reads this, so counting stops once it passes
		// one second.
		if (timer < 1f)
			timer += Time.deltaTime;
	}

	public void StopFlowchart ()
	{
		GameObject menu = GameObject.Find ("MenuDialog");
		if (menu != null) menu.SetActive (false);
		flowchart.StopAllBlocks();
		playerUI.enabled = true;
	}

	void StartFlowchart ()
	{
		playerUI.enabled = false;
		flowchart.ExecuteBlock ("New Block");
	}

	void OnTriggerEnter (Collider other) 
	{
		// playerUI.enabled serves as a not-running flag: StartFlowchart clears it and
		// StopFlowchart sets it again.
		if (onTriggerEnter && other.tag == "Player" && playerUI.enabled)
		{
			timer = 0f;
			StartFlowchart ();
		}

	}

	void OnTriggerExit (Collider other)
	{
		// A start resets timer, so an exit within half a second of it does not stop the flowchart.
		if (onTriggerExit && other.tag == "Player" && timer > 0.5f)
		{
			timer = 0f;
			StopFlowchart ();
		}

		if (other.tag == "Player")
		{
			Player.jump = true;
			buttonText.text = string.Empty;
		}
	}

	void OnTriggerStay (Collider other)
	{
		if (other.tag == "Player" && !onTriggerEnter)
		{
			Player.jump = false;

			if (!Player.jump && playerUI.enabled)
			{
				buttonText.text = buttonName;

				if (Input.GetButtonDown ("Jump") || jumpButton.down)
				{
					// Clearing the press keeps one tap from restarting the flowchart on later
					// physics steps.
					jumpButton.down = false;
					StartFlowchart ();
				}
			}
		}
	}
}
