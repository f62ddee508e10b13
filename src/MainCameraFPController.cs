/*
 * Keeps the camera behind and above the player, and switches to a first-person view close to the
 * player's head when zoomed in below a radius of 1.5. Start places the camera relative to the
 * player and records offset, which is the camera position minus the look-at point. Every
 * FixedUpdate re-anchors the camera to the player, applies key, mouse and touch look input, and
 * then pulls the camera in front of anything on the Default layer. After that it applies zoom and
 * decides first person for the next step. RotateAround, ChangeHeight and ChangeRadius each re-aim
 * the camera and rewrite offset, so their changes carry over while the player moves.
 */
using UnityEngine;

public class MainCameraFPController : MonoBehaviour {
	private float turnSpeed = 100.0f;
	private float followSpeed = 20.0f;
	public float radius = 4.0f;
	public float height = 1.7f;
	/// <summary>
	/// Height of the first-person look target in player space; it starts equal to height and is
	/// changed only by ChangeHeight while in first person.
	/// </summary>
	private float lookAtHeight;
	private GameObject right;
	private GameObject left;
	private GameObject forward;
	private GameObject back;
	private GameObject main;
	private GameObject player;
	private GameObject playerUI;
	private Vector3 offset;
	private Vector3 lookAtPosition;
	private bool mouse;
	private bool fp;

	void Awake () {
		gameObject.tag = "MainCamera";
	}
	
	void Start () {
		playerUI = GameObject.Find ("PlayerUI");
		player = GameObject.FindGameObjectWithTag ("Player");
		// Point in the player's local space: with the defaults the camera sits 1.7 up and 4 behind
		// the player's facing.
		transform.position = player.transform.TransformPoint (0.0f, height, -radius);
		lookAtHeight = height;
		lookAtPosition = player.transform.TransformPoint (0.0f, height, 0.0f);
		transform.LookAt (lookAtPosition);
		offset = transform.position - lookAtPosition;
		// Requires a Player component on the object tagged Player.
		mouse = player.GetComponent<Player> ().mouseLookAround;
		if (mouse) {
			Cursor.lockState = CursorLockMode.Locked;
		}
	}

	void FixedUpdate () {
		// In third person offset is reapplied to the new look-at point. In first person offset is
		// ignored: the camera sits 0.2 ahead at eye height and looks at a point 0.6 ahead at
		// lookAtHeight.
		if (!fp) {
			lookAtPosition = player.transform.TransformPoint (0.0f, height, 0.0f);
			transform.position = lookAtPosition + offset;
		} else {
			lookAtPosition = player.transform.TransformPoint (0.0f, lookAtHeight, 0.6f);
			transform.position = player.transform.TransformPoint (0.0f, height, 0.2f);
		}
		// Look input counts only while the PlayerUI canvas is enabled and the inventory is closed.
		if (playerUI.GetComponent<Canvas> ().enabled && !InventoryController.opened) {
			if (Input.GetKey (KeyCode.L)) {
				RotateAround (2.0f);
			}
			if (Input.GetKey (KeyCode.J)) {
				RotateAround (-2.0f);
			}
			if (Input.GetKey (KeyCode.I)) {
				ChangeHeight (-0.05f);
			}
			if (Input.GetKey (KeyCode.K)) {
				ChangeHeight (0.05f);
			}
			// Mouse look runs only with the wheel idle, no touches and the pointer inside the
			// screen. Vertical motion is negated and divided by 5 before it changes height.
			if (mouse && Input.GetAxis ("Mouse ScrollWheel") == 0.0f && Input.touchCount == 0) {
				if (Input.mousePosition.x > 0 && Input.mousePosition.x < Screen.width && Input.mousePosition.y > 0 && Input.mousePosition.y < Screen.height && !InventoryController.opened) {
					Debug.Log ("mpx=" + Input.mousePosition.x + " mpy=" + Input.mousePosition.y);
					RotateAround (Input.GetAxis ("Mouse X"));
					ChangeHeight (-Input.GetAxis ("Mouse Y") / 5.0f);
				} else {
					Cursor.visible = true;
				}
			}
			if (Input.touchCount > 0) {
				float touchX = Input.GetTouch (0).position.x;
				float touchY = Input.GetTouch (0).position.y;
				// Touch drags count only between 200 pixels from the left edge and 150 pixels from
				// the right edge, and only while TouchFPController.touched is false.
				if (touchX > 200.0f && touchX < Screen.width - 150 && !TouchFPController.touched) {
					RotateAround (Input.GetTouch (0).deltaPosition.x);
					ChangeHeight (-Input.GetTouch (0).deltaPosition.y / 5.0f);
				}
			}
		}
		Ray ray = new Ray (lookAtPosition, transform.position - lookAtPosition); // from the look-at position towards the current camera position
		Debug.DrawRay (ray.origin, ray.direction * 10);
		RaycastHit hit;
		// If Default-layer geometry lies within radius between the look-at point and the camera,
		// the camera eases toward the hit by at most followSpeed*deltaTime (0.4 units when
		// deltaTime is 0.02), and offset is rebased so the step sticks.
		if (Physics.Raycast (ray, out hit, radius, LayerMask.GetMask ("Default"))) {
			transform.position = Vector3.MoveTowards (transform.position, hit.point, Time.deltaTime * followSpeed);
			offset = transform.position - lookAtPosition;
		} else {
			// With nothing in the way, a factor of 1.0 puts the camera back at the full radius
			// along the ray.
			if (!fp)
				ChangeRadius (ray, 1.0f);
		}
		if (Input.GetKey (KeyCode.P)) {
			ChangeRadius (ray, 0.98f);
		}
		if (Input.GetKey (KeyCode.O)) {
			ChangeRadius (ray, 1.02f);
		}
		if (mouse && Input.GetAxis ("Mouse ScrollWheel") != 0.0f) {
			if (Input.GetAxis ("Mouse ScrollWheel") > 0.0f) {
				ChangeRadius (ray, 0.98f);
			} else {
				ChangeRadius (ray, 1.02f);
			}
		}
		// The zoom above decides the mode: a radius of 1.52 zoomed by 0.98 gives 1.49, so fp turns
		// on. The first-person placement applies from the next step.
		if (radius < 1.5f) {
			fp = true;
		} else {
			fp = false;
		}
		if (Input.GetAxis ("Horizontal") != 0.0f || Input.GetAxis ("Vertical") != 0.0f || fp) {
			// Turns the player to the camera's yaw, keeping its own pitch and roll, while there is
			// movement input or in first person.
			player.transform.rotation = Quaternion.Euler (player.transform.eulerAngles.x, transform.eulerAngles.y, player.transform.eulerAngles.z);
		}
	}

	// rotates the cameraAndLookAt around the player's position holding the height
	private void RotateAround (float x) {
		// The angle in degrees is deltaTime*turnSpeed*x, for example 0.02*100*2 = 4 degrees per
		// step while L is held.
		transform.RotateAround (lookAtPosition, Vector3.up, Time.deltaTime * turnSpeed * x);
		transform.LookAt (lookAtPosition);
		offset = transform.position - lookAtPosition;
	}

	// changes the camera's height by adding y, or the look-at height in first person, within limits
	private void ChangeHeight (float y) {
		// This is the camera's height above the look-at point after adding y. In third person it
		// is clamped to between -1 and 4: a camera 3.9 above the point with y 0.2 gives 4.1 and is
		// set to exactly 4. In first person the camera stays put and lookAtHeight moves by half of
		// y, opposite in sign.
		float camFPHeightDifference = transform.position.y + y - lookAtPosition.y;
		if (!fp) {
			if (camFPHeightDifference >= -1.0f && camFPHeightDifference <= 4.0f) {
				transform.position = new Vector3 (transform.position.x, transform.position.y + y, transform.position.z);
			} else if (camFPHeightDifference < -1.0f) {
				transform.position = new Vector3 (transform.position.x, lookAtPosition.y - 1.0f, transform.position.z);
			} else if (camFPHeightDifference > 4.0f) {
				transform.position = new Vector3 (transform.position.x, lookAtPosition.y + 4.0f, transform.position.z);
			}
		} else {
			if (camFPHeightDifference <= 5.0f && camFPHeightDifference >= -5.0f)
				lookAtHeight -= y / 2;
		}
		transform.LookAt (lookAtPosition);
		offset = transform.position - lookAtPosition;
	}

	// changes the camera's zoom depending on value f
	private void ChangeRadius (Ray ray, float f) {
		// A factor of 0.98 zooms in and 1.02 zooms out. Below 1.3 the radius is set to 1.3 but the
		// camera is not moved in this call.
		float rad = radius * f;
		if (rad >= 1.3f && rad <= 10.0f) { // change the camera distance only if the new radius is between 1.3 and 10
			transform.position = ray.GetPoint (rad);
			radius = rad;
		} else if (rad < 1.3f) {
			radius = 1.3f;
		} else if (rad > 10.0f) {
			transform.position = ray.GetPoint (10.0f);
			radius = 10.0f;
		}
		transform.LookAt (lookAtPosition); // the camera still looks at the player
		offset = transform.position - lookAtPosition;
	}

	// only if the gameObject exists sets the alpha for all its materials
	private void SetAlpha (GameObject go, float a) {
		// Materials are fetched again on each access. Only the alpha of each color is replaced;
		// red, green and blue are kept.
		if (go != null) {
			for (int i = 0; i < go.GetComponent<MeshRenderer>().materials.Length; i++) {
				Color tmp = go.GetComponent<MeshRenderer>().materials [i].color;
				go.GetComponent<MeshRenderer>().materials [i].color = new Color (tmp.r, tmp.g, tmp.b, a);
			}
		}
	}
}
