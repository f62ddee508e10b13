/*
 * Touch joystick for a first-person player. The drag offset from the touch origin becomes turn and
 * forward inputs of -1, 0 or 1 beyond a 30 px dead zone, and large drags switch to running. Each
 * physics step rotates the player, builds a grounded move vector along its facing, handles a jump
 * request from the JumpButton's PointerDown flag, applies gravity and calls Move once. touched is
 * public and static, so every instance shares it. Awake attaches MainCameraFPController to the
 * camera if it is missing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TouchFPController : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler {

	private CharacterController controller;
	private Vector3 moveDirection;
	private float walkSpeed = 3.5f;
	private float runSpeed = 1f;
	private float turnSpeed = 35f;
	private float jumpSpeed = 8f;
	private float gravity = 20f;
	private float radiusX = 30f, radiusY = 30f;
	private float inputH, inputV;

	private GameObject player;
	private Animator anim;

	private RawImage circle;
	private RawImage point;
	private byte alpha = 0;
	public static bool touched;
	private float x, y, osx, osy;
	private PointerDown jumpButton;
	private float timer = 0;

	void Awake(){

		if (GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<MainCameraFPController> () == null)
			GameObject.FindGameObjectWithTag ("MainCamera").AddComponent<MainCameraFPController> ();
		
	}

	void Start () {
		player = GameObject.FindGameObjectWithTag ("Player");
		anim = player.GetComponent<Animator> ();

		circle = transform.GetChild (0).gameObject.GetComponent<RawImage> ();
		point = circle.gameObject.transform.GetChild (0).gameObject.GetComponent<RawImage> ();

		controller = player.GetComponent<CharacterController> ();
		jumpButton = GameObject.Find ("JumpButton").GetComponent<PointerDown> ();

		walkSpeed = player.GetComponent<Player> ().walkSpeed;
	}


	void FixedUpdate () {
		if (timer < 3)
			timer += Time.deltaTime;
		
		if (touched == true) {
			// Each axis gives ±1 beyond ±30 px and 0 inside; for example, x = 45 gives inputH 1
			// and x = -10 gives 0.
			if (x > radiusX) {
				inputH = 1f;
			} else if (x <= radiusX && x >= 0f) {
				inputH = 0f;
			}
			if (x < -radiusX) {
				inputH = -1f;
			} else if (x >= -radiusX && x <= 0f) {
				inputH = 0f;
			}
			if (y > radiusY) {
				inputV = 1f;
			} else if (y <= radiusY && y >= 0f) {
				inputV = 0f;
			}
			if (y < -radiusY) {
				inputV = -1f;
			} else if (y >= -radiusY && y <= 0f) {
				inputV = 0f;
			}

			// Running starts when the drag goes more than 60 px up, or more than 60 px sideways
			// without going more than 30 px down. So (70, -20) runs and (70, -40) walks.
			if (y > radiusY*2 || (x > radiusX*2 && y > -radiusY) || (x < -radiusX*2 && y > -radiusY) ) {
				runSpeed = 2f;
				anim.SetBool ("run", true);
			} else {
				runSpeed = 1f;
				anim.SetBool ("run", false);
			}
		}

		// Idle and walking
		if (touched == false) {
			anim.SetBool ("walk", false);
			anim.SetBool ("run", false);
			// Releasing clears both inputs so no turn or walk carries over.
			moveDirection = new Vector3 (0, moveDirection.y, 0f);
			inputH = 0;
			inputV = 0;
		}

		// rotate
		if (inputH != 0)
			player.transform.Rotate (Vector3.up * inputH, Time.deltaTime * turnSpeed * runSpeed);
		if (inputV != 0 || inputH != 0) {
			anim.SetBool ("walk", true);
		} else {
			anim.SetBool ("walk", false);
		}

		// Velocity is rebuilt only on the ground, so a jump keeps its launch vector in the air; y
		// is reset to 0 here before gravity.
		if (controller.isGrounded) {
			moveDirection = Vector3.forward * inputV;
			moveDirection = player.transform.TransformDirection (moveDirection);
			moveDirection *= walkSpeed * runSpeed;

			// jumping
			if (jumpButton.down == true && Player.jump == true && Player.groundSlope < 45f) {
				jumpButton.down = false;
				anim.SetTrigger ("jump");
				if (!anim.GetBool ("run"))
					moveDirection.y = jumpSpeed;
				else
					moveDirection.y = jumpSpeed * 1.5f;
			} 
		}

		// Applying gravity to the controller
		moveDirection.y -= gravity * Time.deltaTime;

		// Making the character move
		controller.Move (moveDirection * Time.deltaTime);
	}



	// Controller
	public void OnPointerDown (PointerEventData data){
		touched = true;
		osx = data.position.x;
		osy = data.position.y;
		circle.rectTransform.position = new Vector3 (osx, osy, 0);
	}

	public void OnDrag(PointerEventData data){
		if (touched == true) {
			x = data.position.x - osx;
			y = data.position.y - osy;
			if (alpha < 255) {
				// Steps of 15 reach exactly 255 after 17 drag events, which ends the fade.
				alpha += 15; 
				circle.color = new Color32 (255, 255, 255, alpha);
				point.color = new Color32 (255, 255, 255, alpha);
			}

			float pwrRange = Vector2.Distance(new Vector2(osx, osy), new Vector2(data.position.x, data.position.y));
			// The knob sits 42 px from the origin toward the finger, or under the finger when the
			// drag is shorter.
			Vector2 fixedToTouch = Vector2.Lerp(new Vector2(osx, osy), new Vector2(data.position.x, data.position.y), 42f / pwrRange);
			point.rectTransform.position = new Vector3(fixedToTouch.x, fixedToTouch.y, 0);
		}
	}

	/// <summary>
	/// x and y are reset here, so a later touch without a drag gives no input.
	/// </summary>
	public void OnPointerUp(PointerEventData data){	
		touched = false;
		x = 0;
		y = 0;
		alpha = 0;
		circle.color = new Color32 (255, 255, 255, alpha);
		point.color = new Color32 (255, 255, 255, alpha);
	}
}
