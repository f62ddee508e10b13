/*
 * Orbits the camera around a target transform, which is the player by default and can be replaced
 * through SetTarget. Awake makes sure four helper objects exist under the camera and places them,
 * with SetRadius, at distances proportional to radius. Each FixedUpdate re-anchors the camera at
 * the target plus offset and applies look input scaled by SettingsController.sensitivity. A ray
 * from the look-at point then eases the camera toward either Terrain in the way or the point at
 * radius. Zoom follows, and it also moves the helpers. RotateAround, ChangeHeight and ChangeRadius
 * re-aim the camera and rewrite offset, the state shared between steps.
 */
using UnityEngine;

public class MainCameraTPController : MonoBehaviour {
	public Transform target;
	private float turnSpeed = 50.0f;
	private float followSpeed = 20.0f;
	public float radius = 6.0f;
	public float height = 1.25f;
	private GameObject right;
	private GameObject left;
	private GameObject forward;
	private GameObject back;
	private GameObject main;
	private GameObject player;
	private Canvas playerUI;
	private Canvas boatUI;
	private Vector3 offset;
	private Vector3 lookAtPosition;
	private Vector3 targetPosition;
	private bool mouse = false;
	private SettingsController settings;

	void Awake() {
		// Tagging this object first lets the MainCamera lookup below return it when it is the only
		// object with that tag.
		gameObject.tag = "MainCamera";
		right = GameObject.Find ("CameraRight");
		left = GameObject.Find ("CameraLeft");
		forward = GameObject.Find ("CameraForward");
		back = GameObject.Find ("CameraBack");
		main = GameObject.FindGameObjectWithTag ("MainCamera");
		// Each helper found by name is reused; a missing one is created as a child of the camera,
		// so its local positions in SetRadius are relative to the camera.
		if (right == null) {
			right = new GameObject ();
			right.transform.parent = main.transform;
			right.name = "CameraRight";
		}
		if (left == null) {
			left = new GameObject ();
			left.transform.parent = main.transform;
			left.name = "CameraLeft";
		}
		if (forward == null) {
			forward = new GameObject ();
			forward.transform.parent = main.transform;
			forward.name = "CameraForward";
		}
		if (back == null) {
			back = new GameObject ();
			back.transform.parent = main.transform;
			back.name = "CameraBack";
		}
		// The helpers must exist before this call, which is why they are created above.
		SetRadius ();
	}

	// Use this for initialization
	void Start () {
		// Requires objects named PlayerUI and BoatUI with Canvas components, an object named UIs
		// with a SettingsController, and a Player component on the object tagged Player.
		player = GameObject.FindGameObjectWithTag ("Player");
		playerUI = GameObject.Find ("PlayerUI").GetComponent<Canvas> ();
		boatUI = GameObject.Find ("BoatUI").GetComponent<Canvas> ();
		target = player.transform;
		// With the defaults the camera starts 1.25 up and 6 behind the target's facing.
		transform.position = target.TransformPoint (0.0f, height, -radius);
		lookAtPosition = target.TransformPoint (0.0f, height, 0.0f);
		transform.LookAt (lookAtPosition);
		offset = transform.position - lookAtPosition;
		mouse = player.GetComponent<Player> ().mouseLookAround;
		if (mouse) {
			Cursor.lockState = CursorLockMode.Locked;
		}
		settings = GameObject.Find ("UIs").GetComponent<SettingsController> ();
	}

	void FixedUpdate() {
		lookAtPosition = target.TransformPoint (0.0f, height, 0.0f);
		transform.position = lookAtPosition + offset;

		// Input counts while either the player or the boat canvas is enabled.
		if (playerUI.enabled || boatUI.enabled) {
			if (Input.GetKey (KeyCode.L)) {
				RotateAround (2.0f * SettingsController.sensitivity);
			}
			if (Input.GetKey (KeyCode.J)) {
				RotateAround (-2.0f * SettingsController.sensitivity);
			}
			if (Input.GetAxis ("Horizontal") != 0.0f) {
				// Horizontal movement input also orbits the camera, at half the axis value.
				RotateAround (Input.GetAxis ("Horizontal") / 2.0f);
			}
			if (Input.GetKey (KeyCode.I)) {
				ChangeHeight (-0.1f * SettingsController.sensitivity);
			}
			if (Input.GetKey (KeyCode.K)) {
				ChangeHeight (0.1f * SettingsController.sensitivity);
			}
			if (mouse && Input.GetAxis ("Mouse ScrollWheel") == 0.0f && Input.touchCount == 0) {
				if (Input.mousePosition.x > 0 && Input.mousePosition.x < Screen.width && Input.mousePosition.y > 0 && Input.mousePosition.y < Screen.height && !InventoryController.opened) {
					Debug.Log ("mpx=" + Input.mousePosition.x + " mpy=" + Input.mousePosition.y);
					RotateAround (Input.GetAxis ("Mouse X") * SettingsController.sensitivity);
					// Vertical mouse motion is negated and divided by 5, so its effect on height
					// is smaller than its effect on rotation.
					ChangeHeight (-Input.GetAxis ("Mouse Y") / 5.0f * SettingsController.sensitivity);
				} else {
					Cursor.visible = true;
				}
			}
			if (Input.touchCount > 0) {
				float touchX = Input.GetTouch (0).position.x;
				float touchY = Input.GetTouch (0).position.y;
				// Touch drags count only between 250 pixels from the left edge and 150 pixels from
				// the right. Horizontal drag turns at twice the pixel delta.
				if (touchX > 250.0f && touchX < Screen.width - 150) {
					RotateAround (Input.GetTouch (0).deltaPosition.x * 2 * SettingsController.sensitivity);
					ChangeHeight (-Input.GetTouch (0).deltaPosition.y / 5.0f * SettingsController.sensitivity);
				}
			}
		}
		Ray ray = new Ray (lookAtPosition, transform.position - lookAtPosition); // from the look-at position towards the current camera position
		RaycastHit hit;
		// Both branches move the camera by at most followSpeed*deltaTime per step. Terrain within
		// radius pulls the camera toward the hit; otherwise it eases out to the point at radius.
		// This is how a new radius from SetTarget is reached over several steps.
		if (Physics.Raycast (ray, out hit, radius, LayerMask.GetMask ("Terrain"))) {
			transform.position = Vector3.MoveTowards (transform.position, hit.point, Time.deltaTime * followSpeed);
			offset = transform.position - lookAtPosition;
		} else {
			transform.position = Vector3.MoveTowards (transform.position, ray.GetPoint (radius), Time.deltaTime * followSpeed);
			offset = transform.position - lookAtPosition;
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
	}

	// rotates the cameraAndLookAt around the player's position holding the height
	private void RotateAround (float x) {
		transform.RotateAround (lookAtPosition, Vector3.up, Time.deltaTime * turnSpeed * x);
		transform.LookAt (lookAtPosition);
		offset = transform.position - lookAtPosition;
	}

	// changes the camera's height by adding y within limits around the look-at position
	private void ChangeHeight (float y) {
		// Camera height above the look-at point after adding y, kept between -3 and 10. A camera
		// 9.95 above the point with y 0.1 would reach 10.05, so it is set to exactly 10.
		float camTPHeightDifference = transform.position.y + y - lookAtPosition.y;
		if (camTPHeightDifference >= -3.0f && camTPHeightDifference <= 10.0f) {
			transform.position = new Vector3 (transform.position.x, transform.position.y + y, transform.position.z);
		} else if (camTPHeightDifference < -3.0f) {
			transform.position = new Vector3 (transform.position.x, lookAtPosition.y - 3.0f, transform.position.z);
		} else if (camTPHeightDifference > 10.0f) {
			transform.position = new Vector3 (transform.position.x, lookAtPosition.y + 10.0f, transform.position.z);
		}
		transform.LookAt (lookAtPosition);
		offset = transform.position - lookAtPosition;
	}

	// changes the camera's zoom depending on value f
	private void ChangeRadius (Ray ray, float f) {
		// The radius is kept between 0.5 and 20: 19.8*1.02 = 20.196, so the camera goes to 20
		// along the ray and radius becomes 20.
		float rad = radius * f;
		if (rad >= 0.5f && rad <= 20.0f) { // change the camera distance only if the new radius is between 0.5 and 20
			transform.position = ray.GetPoint (rad);
			radius = rad;
		} else if (rad < 0.5f) {
			transform.position = ray.GetPoint (0.5f);
			radius = 0.5f;
		} else if (rad > 20.0f) {
			transform.position = ray.GetPoint (20.0f);
			radius = 20.0f;
		}
		transform.LookAt (lookAtPosition); // the camera still looks at the player
		offset = transform.position - lookAtPosition;
		// Moves the helper objects so they follow the new radius.
		SetRadius ();
	}

	// only if the gameObject exists sets the alpha for all its materials
	private void SetAlpha (GameObject go, float a) {
		if (go != null) {
			// Materials are fetched again on each access; only alpha is replaced.
			for (int i = 0; i < go.GetComponent<MeshRenderer>().materials.Length; i++) {
				Color tmp = go.GetComponent<MeshRenderer>().materials [i].color;
				go.GetComponent<MeshRenderer>().materials [i].color = new Color (tmp.r, tmp.g, tmp.b, a);
			}
		}
	}

	private void SetRadius () {
		// Positions are local to the camera and spread around a point radius ahead of it. With
		// radius 6, left is at (-12,0,6), right at (12,0,6), forward at (0,0,18) and back at
		// (0,0,-6).
		float f = 2.0f;
		left.transform.localPosition = new Vector3 (-radius * f, 0, radius);
		right.transform.localPosition = new Vector3 (radius * f, 0, radius);
		forward.transform.localPosition = new Vector3 (0, 0, radius + radius * f);
		back.transform.localPosition = new Vector3 (0, 0, radius - radius * f);
	}

	/// <summary>
	/// Stores the values and spreads the helpers for the new radius; the camera moves to the new
	/// target over the following FixedUpdates.
	/// </summary>
	public void SetTarget (Transform t, float r, float h) {
		target = t;
		radius = r;
		height = h;
		SetRadius ();
	}
}
