/*
 * Keeps a third-person camera orbiting a point above the object tagged "Player". Each physics step
 * it re-anchors to that point using a stored offset and turns keyboard, mouse and touch input into
 * rotation, height and zoom changes. It then casts a ray back from the look point so that terrain
 * or default-layer geometry pulls the camera in. Every helper that moves the camera recomputes
 * offset afterwards, because the next step rebuilds the position from it. Four child marker
 * objects are placed around the camera by SetRadius, and SimplePlayerController finds them by name
 * and uses them as movement targets.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleCameraController : MonoBehaviour {

	public bool mouse;
	private GameObject right;
	private GameObject left;
	private GameObject forward;
	private GameObject back;

	private GameObject main;
	private GameObject player;

	private Vector3 offset;
	private Vector3 lookAtPosition, targetPosition;
	public float sensitivity = 1f;

	private float turnSpeed = 50f;
	private float followSpeed = 20f;
	private SettingsController settings;

	public float radius = 4f;
	public float height = 1f;

	void Awake () {
		// Tagging comes first so the tag lookup below finds a MainCamera-tagged object even if the
		// scene tagged none.
		this.gameObject.tag = "MainCamera";
		right = GameObject.Find ("CameraRight");
		left = GameObject.Find ("CameraLeft");
		forward = GameObject.Find ("CameraForward");
		back = GameObject.Find ("CameraBack");

		main = GameObject.FindGameObjectWithTag ("MainCamera");

		// A missing marker is created as a child of the main camera so it moves and turns with it.
		// Its name must match the name looked up here and in SimplePlayerController.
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

		// The markers exist and are placed during Awake, before SimplePlayerController.Start looks
		// them up by name.
		SetRadius ();
	}


	void Start () {
		player = GameObject.FindGameObjectWithTag ("Player");
		// The camera starts radius units behind and height units above the player's origin in the
		// player's local space. With radius 4 and height 1 that is local (0, 1, -4).
		transform.position = player.transform.TransformPoint(0, height, -radius);
		lookAtPosition = player.transform.TransformPoint(0, height, 0);
		transform.LookAt (lookAtPosition);
		// offset is the only state carried between steps for where the camera sits relative to the
		// look point.
		offset = transform.position - lookAtPosition;
		if (mouse)
			Cursor.lockState = CursorLockMode.Locked;
	}


	void FixedUpdate () {
		lookAtPosition = player.transform.TransformPoint(0, height, 0);
		// Following is by translation only; orientation stays as the last LookAt left it.
		transform.position = lookAtPosition + offset;

		// rotate around
		if (Input.GetKey (KeyCode.L)) {
			RotateAround (2 * sensitivity);
		}

		if (Input.GetKey (KeyCode.J)) {
			RotateAround (-2 * sensitivity);
		}

		if (Input.GetAxis ("Horizontal") != 0) {
			// SimplePlayerController also reads this axis, so the same input swings the camera as
			// well; half the axis value is used as the turn factor.
			RotateAround (Input.GetAxis ("Horizontal")/2f);
		}

		// change height
		if (Input.GetKey (KeyCode.I)) {
			ChangeHeight (-0.1f * sensitivity);
		}

		if (Input.GetKey (KeyCode.K)) {
			ChangeHeight (0.1f * sensitivity);
		}

		// mouse control
		if ( mouse && Input.GetAxis("Mouse ScrollWheel") == 0 && Input.touchCount == 0) {
			if (Input.mousePosition.x > 0 && Input.mousePosition.x < Screen.width && Input.mousePosition.y > 0 && Input.mousePosition.y < Screen.height  && !InventoryController.opened) {
				Debug.Log ("mpx=" + Input.mousePosition.x + " mpy=" + Input.mousePosition.y);
				RotateAround (Input.GetAxis ("Mouse X") * SettingsController.sensitivity);
				ChangeHeight (-Input.GetAxis ("Mouse Y") / 5f * SettingsController.sensitivity);
			} else
				Cursor.visible = true;
		}





		// android camera control
		if (Input.touchCount > 0) {
			float x = Input.GetTouch(0).position.x;
			float y = Input.GetTouch(0).position.y;

			// Touches within 250 px of the left edge or 150 px of the right edge do not move the
			// camera.
			if (x > 250 && x < Screen.width - 150) {
				RotateAround (Input.GetTouch (0).deltaPosition.x * 2 * sensitivity);
				ChangeHeight (-Input.GetTouch (0).deltaPosition.y / 5f * sensitivity);
			}
		}

		// check if camera view is out of bounds
		Ray ray = new Ray(lookAtPosition, transform.position - lookAtPosition);
		Debug.DrawRay (ray.origin, ray.direction * 10);

		RaycastHit hit;
		if (Physics.Raycast (ray, out hit, radius, LayerMask.GetMask(new [] {"Terrain", "Default"}))) {
			transform.position = Vector3.MoveTowards (transform.position, hit.point, Time.deltaTime * followSpeed);
			offset = transform.position - lookAtPosition;
		} else {
			transform.position = Vector3.MoveTowards (transform.position, ray.GetPoint(radius), Time.deltaTime * followSpeed);
			offset = transform.position - lookAtPosition;
		}

		// zoom
		if (Input.GetKey(KeyCode.P)){
			// P shrinks the radius by 2% per step and O grows it by 2%; the scroll wheel does the
			// same. Both use the ray built before zooming.
			ChangeRadius(ray, 0.98f);
		}

		if (Input.GetKey(KeyCode.O)){
			ChangeRadius(ray, 1.02f);
		}

		if (mouse && Input.GetAxis ("Mouse ScrollWheel") != 0) {
			if (Input.GetAxis ("Mouse ScrollWheel") > 0) {
				ChangeRadius (ray, 0.98f);
			} else {
				ChangeRadius (ray, 1.02f);
			}		
		}
	}


	/// <summary>
	/// The angle in degrees is deltaTime × turnSpeed × x, so x = 2 at deltaTime 0.02 turns 2
	/// degrees about world up through the look point.
	/// </summary>
	private void RotateAround(float x){
		transform.RotateAround (lookAtPosition, Vector3.up, Time.deltaTime * turnSpeed * x);
		transform.LookAt (lookAtPosition);
		offset = transform.position - lookAtPosition;
	}

	private void ChangeHeight(float y){
		// h is the camera's height above the look point after the change, kept within [-3, 5]. For
		// example, 4.95 plus 0.1 gives 5.05, so the camera is set to exactly 5 above.
		float h = transform.position.y + y - lookAtPosition.y;
		if ( h >= -3 && h <= 5 )
			transform.position = new Vector3 (transform.position.x, transform.position.y+y, transform.position.z);
		else if (h < -3) {
			transform.position = new Vector3 (transform.position.x, lookAtPosition.y-3, transform.position.z);
		} else if (h > 5) {
			transform.position = new Vector3 (transform.position.x, lookAtPosition.y+5, transform.position.z);
		}

		transform.LookAt (lookAtPosition);
		offset = transform.position - lookAtPosition;
	}

	private void ChangeRadius(Ray ray, float f){
		// The radius is kept within [0.5, 10]; for example, 0.5 × 0.98 = 0.49 snaps to 0.5. The
		// camera is then placed on the ray at that distance and SetRadius spreads the markers for
		// the new radius.
		float r = radius * f;
		if (r >= 0.5f && r <= 10f) {
			transform.position = ray.GetPoint (r);
			radius = r;
		} else if (r < 0.5f) {
			transform.position = ray.GetPoint (0.5f);
			radius = 0.5f;
		} else if (r > 10f){
			transform.position = ray.GetPoint (10f);
			radius = 10f;
		}
		transform.LookAt (lookAtPosition);
		offset = transform.position - lookAtPosition;
		SetRadius ();
	}

	/// <summary>
	/// Replaces only the alpha of every material on the object's MeshRenderer and keeps RGB; a null
	/// object is left alone.
	/// </summary>
	private void SetAlpha(GameObject go, float a){
		if ( go != null ) {
			for (int i = 0; i < go.GetComponent<MeshRenderer> ().materials.Length; i++) {
				Color rColor = go.GetComponent<MeshRenderer> ().materials [i].color;
				go.GetComponent<MeshRenderer> ().materials [i].color =  new Color (rColor.r, rColor.g, rColor.b, a);
			}
		}
	}

	/// <summary>
	/// Marker positions are in camera-local space and scale with radius. With radius 4 they are
	/// left (-8, 0, 4), right (8, 0, 4), forward (0, 0, 12) and back (0, 0, -4). The player script
	/// uses only their x and z.
	/// </summary>
	private void SetRadius(){
		float x = 2;
		left.transform.localPosition = new Vector3 (-radius*x, 0, radius);
		right.transform.localPosition = new Vector3 (radius*x, 0, radius);
		forward.transform.localPosition = new Vector3 (0, 0, radius+radius*x);
		back.transform.localPosition = new Vector3 (0, 0, radius-radius*x);
	}
}
