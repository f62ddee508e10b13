/*
 * Ties a Fungus Flowchart to the player's contact with this trigger. It starts on entry when
 * onTriggerEnter is set, or on Jump or the jump button while the player stands inside. Starting
 * hides PlayerUI, runs New Block and can stop the agent. FixedUpdate resumes the agent whenever
 * PlayerUI is visible, and the jump button is relabelled and Player.jump turned off while the
 * player is inside.
 */
using Fungus;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class NPCFlowchart : MonoBehaviour 
{
	public Flowchart flowchart;
	public bool onTriggerEnter;
	public bool onTriggerExit;
	public string buttonName = "Talk";
	public bool navStop = true;

	private Canvas playerUI;
	private PointerDown jumpButton;
	private Text buttonText;
	private NavMeshAgent nav;
	/// <summary>
	/// This is capped at 1 s and zeroed on each start or stop. An exit stops the flowchart only
	/// after more than 0.5 s.
	/// </summary>
	private float timer;

	private void Start () 
	{
		playerUI = GameObject.Find ("PlayerUI").GetComponent<Canvas> ();
		jumpButton = GameObject.Find ("JumpButton").GetComponent<PointerDown> ();
		buttonText = jumpButton.transform.Find ("Text").GetComponent<Text>();
		nav = this.GetComponent<NavMeshAgent> ();
	}

	/* FlowChartはPlayerUIの下層にあるので、PlayerUI(表示/非表示)で、条件分けする
	 * PlayerUIが表示されている間は、Navを再開する
	 */
	private void FixedUpdate () 
	{
		if (timer < 1) {
			timer += Time.deltaTime;
		}
		if (playerUI.enabled == true && navStop == true && nav.enabled && nav.isOnNavMesh) 
		{
			nav.Resume ();
		}
	}

	// FlowChartを強制終了(PlayerのOnTrigger.Stayで利用OR別ボタン利用時)
	public void StopFlowchart () 
	{
		// GameObject.Find returns only active objects, so this hides the dialog only while it is
		// showing.
		GameObject dialog = GameObject.Find ("MenuDialog");
		if (dialog != null) {
			dialog.SetActive (false);
		}
		flowchart.StopAllBlocks ();
		playerUI.enabled = true;
	}

	// FlowChartを実行(Trigerのユーザー設定ボタン利用時)
	private void StartFlowchart () 
	{
		playerUI.enabled = false;
		flowchart.ExecuteBlock ("New Block");
		if (navStop == true && nav.enabled && nav.isOnNavMesh) 
		{
			nav.Stop ();
		}		
	}

	/* onTriggerEnter && ボタン利用 -> PlayerのTriggerにより、FlowchartをStart 
	 * onTriggerExit -> PlayerのTriggerボタンを削除 
	 * onTriggerStay -> PlayerのTriggerボタンを表示 */
	private void OnTriggerEnter (Collider other) 
	{
		if (onTriggerEnter == true && other.tag == "Player" && playerUI.enabled == true) 
		{
			timer = 0;
			StartFlowchart ();
		}
	}

	private void OnTriggerExit (Collider other) 
	{
		if (onTriggerExit == true && other.tag == "Player" && timer > 0.5f) 
		{
			timer = 0;
			StopFlowchart ();
		}
		if (other.tag == "Player") 
		{
			Player.jump = true;
			buttonText.text = string.Empty;
		}
	}

	private void OnTriggerStay (Collider other) 
	{
		// 所定の位置 && 地形
		if (other.tag == "Player" && onTriggerEnter == false) 
		{
			Player.jump = false;
			// 会話状態 (所定の位置＆地形の時のみ)
			if (Player.jump == false && playerUI.enabled == true) {
				buttonText.text = buttonName;
				if (Input.GetButtonDown ("Jump") || jumpButton.down) 
				{
					// Clearing the flag makes one press start one flowchart.
					jumpButton.down = false;
					StartFlowchart ();
				}
			}
		}
	}
}
