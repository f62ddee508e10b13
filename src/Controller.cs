/*
 * Swaps two scene objects on key release: E shows winter, Q shows spring, with spring shown at
 * start.
 */
using UnityEngine;

public class Controller : MonoBehaviour {
	public GameObject spring,winter;
	bool seasonState,springState,winterState;
	// Use this for initialization
	void Start () {
		seasonState = false;

	}
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyUp("e") && !seasonState) {
			seasonState = true;
		}
		if (Input.GetKeyUp("q") && seasonState) {
			seasonState = false;
		}
		// Applied every frame, so exactly one season object stays active.
		if (!seasonState) {
			spring.SetActive(true);
			winter.SetActive(false);
		}
		if (seasonState) {
			spring.SetActive(false);
			winter.SetActive(true);
		}
	}
}
