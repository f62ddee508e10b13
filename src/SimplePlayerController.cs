/*
 * Moves the player with a CharacterController in the camera's frame: each direction input picks
 * one of the camera's marker objects, and the player turns toward it and walks along its own
 * forward. Awake makes sure the camera has SimpleCameraController and that the player has a
 * frozen, gravity-free Rigidbody, a CharacterController, two AudioSources and PlayerAudio. Start
 * fetches the markers by name, so the camera's Awake must already have created them. Jump presses
 * are latched in Update and consumed in FixedUpdate, which applies gravity and calls Move once.
 * Static Player flags decide whether running is allowed and whether turning works off the ground.
 */
using UnityEngine;

public class SimplePlayerController : MonoBehaviour {

	private CharacterController controller;

	private Vector3 moveDirection, jumpDirection;
	public float walkSpeed = 4f;
	private float runSpeed = 1f;
	private float turnSpeed = 7f;
	private float jumpSpeed = 10f;
	private float gravity = 25f;
	private Animator anim;
	private AnimatorStateInfo state;
	private Rigidbody rb;

	private GameObject right;
	private GameObject left;
	private GameObject forward;
	private GameObject back;
	private bool jumpDown;

	void Awake(){
		this.gameObject.tag = "Player";
		// The camera controller is added only when the tagged camera lacks one; its Awake then
		// tags the camera and creates the markers.
		var camera = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<SimpleCameraController>();
		if (camera == null)
			GameObject.FindGameObjectWithTag ("MainCamera").AddComponent<SimpleCameraController> ();
		
		anim = this.GetComponent<Animator> ();
		anim.applyRootMotion = false;
		anim.updateMode = AnimatorUpdateMode.Normal;

		rb = this.GetComponent<Rigidbody> ();
		if (rb == null) {
			rb = this.gameObject.AddComponent<Rigidbody> ();
		}

		// With position frozen and gravity off, only the CharacterController moves the body.
		rb.constraints = RigidbodyConstraints.FreezePosition;
		rb.freezeRotation = true;
		rb.useGravity = false;

		controller = GetComponent<CharacterController> ();
		if ( controller == null ) {
			// These defaults apply only to a controller added here; an existing one keeps its
			// settings.
			this.gameObject.AddComponent<CharacterController> ();
			controller = GetComponent<CharacterController> ();
			controller.center = new Vector3 (0, 1.07f, 0);
			controller.radius = 0.35f;
			controller.slopeLimit = 50f;
		}

		this.gameObject.AddComponent<AudioSource> ();
		this.gameObject.AddComponent<AudioSource> ();
		this.gameObject.AddComponent<PlayerAudio> ();
	}


	void Start () {
		controller = GetComponent<CharacterController> ();
		anim = GetComponent<Animator> ();

		right = GameObject.Find ("CameraRight");
		left = GameObject.Find ("CameraLeft");
		forward = GameObject.Find ("CameraForward");
		back = GameObject.Find ("CameraBack");
	}

	// A press shows for one frame, which may run no physics step: it is kept for the next FixedUpdate.
	void Update () {
		if (Input.GetButtonDown ("Jump"))
			jumpDown = true;
	}

	void FixedUpdate () {

		if (Input.GetAxis ("Horizontal") > 0f) {
			// The destination uses the marker's x and z with the player's own y, so the rotation
			// stays level. When both axes are held, each target turns the rotation in turn and
			// moveDirection comes from the last call.
			Vector3 destination = new Vector3 (right.transform.position.x, transform.position.y, right.transform.position.z);
			SlerpForward (transform.position, destination);
		}

		if (Input.GetAxis ("Horizontal") < 0f) {
			Vector3 destination = new Vector3 (left.transform.position.x, transform.position.y, left.transform.position.z);
			SlerpForward (transform.position, destination);
		}

		if (Input.GetAxis ("Vertical") > 0f) {
			Vector3 destination = new Vector3 (forward.transform.position.x, transform.position.y, forward.transform.position.z);
			SlerpForward (transform.position, destination);
		}

		if (Input.GetAxis ("Vertical") < 0f) {
			Vector3 destination = new Vector3 (back.transform.position.x, transform.position.y, back.transform.position.z);
			SlerpForward (transform.position, destination);
		}

		// Idle and walking
		if (Input.GetAxis ("Horizontal") == 0 && Input.GetAxis ("Vertical") == 0) {
			anim.SetBool ("walk", false);
			anim.SetBool ("run", false);
			moveDirection = new Vector3 (0, moveDirection.y, 0f);
		}

		// Running
		if (Input.GetKey (KeyCode.LeftShift)) {
			// A runSpeed of 2.5 needs both Shift and Player.run. Sneaking below runs later and
			// overrides it with 0.5.
			if (Player.run == true)
				runSpeed = 2.5f;
			else
				runSpeed = 1f;
		}

		if (!Input.GetKey (KeyCode.LeftShift))
			runSpeed = 1f;

		// sneaking
		if (Input.GetKey (KeyCode.RightShift)) {
			runSpeed = 0.5f;
			anim.SetBool("sneak", true);
		}
		else if (anim.GetBool ("sneak")) {
			runSpeed = 1f;
			anim.SetBool ("sneak", false);
		}

		//jumping
		if ( controller.isGrounded && jumpDown) {
			anim.SetTrigger ("jump");
			if (!anim.GetBool ("run"))
				moveDirection.y = jumpSpeed;
			else
				moveDirection.y = jumpSpeed * 1.5f;
		}
			

		// Gravity
		if (moveDirection.y > -gravity)
			moveDirection.y -= gravity * Time.deltaTime;

		// Apply move
		controller.Move (moveDirection * Time.deltaTime);
		// The latch clears every step, so a press made while airborne is dropped, not buffered.
		jumpDown = false;
	}


	// Rotation
	public void SlerpForward(Vector3 a, Vector3 b){
		// This reads as (!underWater && isGrounded) || underWater, so turning works when grounded
		// or underwater.
		if (!Player.underWater && controller.isGrounded || Player.underWater){	
			Vector3 direction = b - a;
			Quaternion rotation = Quaternion.LookRotation (direction);
			transform.rotation = Quaternion.Slerp (transform.rotation, rotation, Time.deltaTime * turnSpeed);
			float moveY = moveDirection.y;
			// Speed is walkSpeed × runSpeed: 4 when walking, 10 when running, 2 when sneaking. Any
			// runSpeed other than 1, sneaking included, also sets run to true.
			moveDirection = transform.forward * walkSpeed * runSpeed;
			moveDirection.y = moveY;
			if (runSpeed == 1) {
				anim.SetBool ("walk", true);
				anim.SetBool ("run", false);
			} else  {			
				anim.SetBool ("walk", true);
				anim.SetBool ("run", true);
			}
		}
	}
}
