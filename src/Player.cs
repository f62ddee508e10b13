/*
 * Sets up the player object and holds state that other code reads through static fields. Awake
 * tags the object and adds any missing Rigidbody, CharacterController and colliders. It also adds
 * one movement controller, chosen by the keyboard and thirdPerson flags, along with health, attack
 * and audio components, and it looks up the water level and the jump button. Start drops the
 * player onto the highest active terrain. Update latches a jump press, and FixedUpdate uses that
 * press in the water logic, then clears it and runs the jump cooldown. PlayerControl switches the
 * chosen controller and the physics constraints, and Lit and Unlit swap shaders for fading.
 */
using UnityEngine;

public class Player : MonoBehaviour {
	/// <summary>
	/// Static, so other classes can read and set these flags without a reference. FixedUpdate sets
	/// jump back to true about 10 seconds after it turns false.
	/// </summary>
	public static bool run = true;
	public static bool jump = true;
	public bool keyboard = false;
	public bool thirdPerson = true;
	public bool mouseLookAround = true;
	public float walkSpeed = 3.5f;
	public Shader unlit;
	public Shader lit;
	private Renderer[] renderers;
	private Animator anim;
	private Rigidbody rb;
	private CharacterController controller;
	private PlayerHealth playerHealth;
	private PlayerAttack playerAttack;
	private PlayerAudio playerAudio;
	private PointerDown jumpButton;
	private FadeInOutObject fade;

	private PlayerTPController tpController;
	private PlayerFPController fpController;
	private TouchTPController touchTPController;
	private TouchFPController touchFPController;

	private float timer = 0;
	private bool slerp;
	private bool jumpDown;
	public static bool talking = false;
	/// <summary>
	/// This default is replaced in Awake by the y position of the object tagged water.
	/// </summary>
	public static float waterHeight = 48.5f;
	public static float groundSlope = 0.0f;
	public static bool sleep = false;
	public static bool underWater = false;

	// Awake is always called before any Start functions
	void Awake () {
		gameObject.tag = "Player";
		anim = GetComponent<Animator> ();
		anim.applyRootMotion = false;
		anim.updateMode = AnimatorUpdateMode.Normal;
		rb = GetComponent<Rigidbody> ();
		if (rb == null) {
			rb = gameObject.AddComponent<Rigidbody> ();
		}
		// All positions are frozen and gravity is off, so the Rigidbody does not move the player
		// by itself.
		rb.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
		rb.freezeRotation = true;
		rb.useGravity = false;
		rb.collisionDetectionMode = CollisionDetectionMode.Continuous;
		controller = GetComponent<CharacterController>();
		if (controller == null) {
			controller = gameObject.AddComponent<CharacterController>();
			// These sizes apply only to a controller added here; an existing one keeps its own
			// settings.
			controller.center = new Vector3(0.0f, 0.85f, 0.0f);
			controller.height = 1.5f;
			controller.radius = 0.3f;
			controller.slopeLimit = 60.0f;
			controller.stepOffset = 0.0f;
		}
		CapsuleCollider playerHitbox = GetComponent<CapsuleCollider>();
		if (playerHitbox == null) {
			playerHitbox = gameObject.AddComponent<CapsuleCollider>();
			playerHitbox.center = new Vector3 (0.0f, 0.75f, 0.0f);
			playerHitbox.height = 1.5f;
			playerHitbox.radius = 0.35f;
			// The capsule added here is a trigger, while the box added below is solid.
			playerHitbox.isTrigger = true;
		}
		if(GetComponent<BoxCollider>() == null) {
			BoxCollider playerHurtbox = gameObject.AddComponent<BoxCollider>();
			playerHurtbox.center = new Vector3 (0.0f, 0.75f, 0.0f);
			playerHurtbox.size = new Vector3 (0.5f, 1.5f, 0.5f);
		}

		// Keyboard controllers go on the player and touch controllers go on the PlayerTouchPad
		// object, which must exist in that case. PlayerControl reads the same flags to pick which
		// field to use.
		if (keyboard) {
			if (thirdPerson) {
				tpController = GetComponent<PlayerTPController> ();
				if (tpController == null) {
					tpController = gameObject.AddComponent<PlayerTPController> ();
				}
			} else {
				fpController = GetComponent<PlayerFPController> ();
				if (fpController == null) {
					fpController = gameObject.AddComponent<PlayerFPController> ();
				}
			}
		} else {
			GameObject touchPad = GameObject.Find ("PlayerTouchPad");
			if (thirdPerson) {
				touchTPController = touchPad.GetComponent<TouchTPController> ();
				if (touchTPController == null) {
					touchTPController = touchPad.AddComponent<TouchTPController> ();
				}
			} else {
				touchFPController = touchPad.GetComponent<TouchFPController> ();
				if (touchFPController == null) {
					touchFPController = touchPad.AddComponent<TouchFPController> ();
				}
			}
		}

		playerHealth = GetComponent<PlayerHealth>();
		if (playerHealth == null) {
			gameObject.AddComponent<PlayerHealth>();
		}
		playerAttack = GetComponent<PlayerAttack>();
		if (playerAttack == null) {
			gameObject.AddComponent<PlayerAttack>();
		}
		playerAudio = GetComponent<PlayerAudio>();
		if (playerAudio == null) {
			playerAudio = gameObject.AddComponent<PlayerAudio>();
		}
		fade = GetComponent<FadeInOutObject>();

		// Requires an object tagged water and an object named JumpButton with a PointerDown
		// component.
		waterHeight = GameObject.FindGameObjectWithTag ("water").transform.position.y;
		jumpButton = GameObject.Find ("JumpButton").GetComponent<PointerDown> ();
		// Includes renderers on child objects; Lit and Unlit walk this array.
		renderers = GetComponentsInChildren<Renderer> ();
	}

	// Start is called just before any of the Update methods is called the first time
	void Start () {
		// Places the player on the highest terrain surface under its x and z position.
		transform.position = new Vector3 (transform.position.x, GetHighestSample (transform.position), transform.position.z);
	}

	// A press shows for one frame, which may run no physics step: it is kept for the next FixedUpdate.
	void Update () {
		if (Input.GetButtonDown ("Jump"))
			jumpDown = true;
	}

	// FixedUpdate is lastly called during the physics update
	void FixedUpdate () {
		if (!underWater) {
			// Entering the water uses a lower threshold than leaving it: with waterHeight 48.5 the
			// player is under water below 47.5.
			if (transform.position.y < waterHeight - 1.0f) {
				underWater = true;
			}
		}
		if (underWater) {
			// Above 47.54 (for 48.5) the player is pushed down 0.04 per step. A jump press there
			// is consumed, starts the treading animation and blocks running.
			if (transform.position.y > waterHeight - 0.96f) {
				if (jumpButton.down || jumpDown) {
					jumpButton.down = false;
					anim.SetBool ("treadingWater", true);
					run = false;
				}
				transform.position = new Vector3 (transform.position.x, transform.position.y - 0.04f, transform.position.z);
			} if (transform.position.y < waterHeight - 1.0f) {
				anim.SetBool ("treadingWater", false);
				run = true;
			} if (transform.position.y > waterHeight - 1.0f) {
				Ray ray = new Ray (new Vector3 (transform.position.x, transform.position.y + 0.5f, transform.position.z), -Vector3.up);
				if (Physics.Raycast (ray, 2.0f, LayerMask.GetMask ("Terrain"))) {
					underWater = false;
					run = true;
				}
			}
		}
		if (!jump) {
			// Counts physics time until jump is allowed again.
			timer += Time.deltaTime;
			if (timer > 10.0f) {
				timer = 0.0f;
				jump = true;
			}
		}
		// Cleared after every step so a press is used at most once.
		jumpDown = false;
	}

	private float GetHighestSample (Vector3 position) {
		// The result starts at 0, so it is 0 when there is no active terrain or when every surface
		// is below zero. Two terrains sampling 12 and 30, with y positions 0 and 5, give 12 and
		// 35, and 35 is returned.
		float h = 0;
		float[] heights = new float[Terrain.activeTerrains.Length];
		for (int i = 0; i < Terrain.activeTerrains.Length; i++) {
			heights [i] = Terrain.activeTerrains [i].SampleHeight (position) + Terrain.activeTerrains [i].transform.position.y;
			if (h < heights [i])
				h = heights [i];
		}
		return h;
	}

	// fades in and out the object with the key h and g
	private void FadeInOut () {
		// Calls StartFading with -1 for H and with 1 for G, both with 0.1. A FadeInOutObject
		// component must be present.
		if (Input.GetKeyDown (KeyCode.H)) {
			fade.StartFading (-1, 0.1f);
		}
		if (Input.GetKeyDown (KeyCode.G)) {
			fade.StartFading (1, 0.1f);
		}
	}

	// changes the shader of the player to unlit for the fading in
	public void Unlit () {
		if (renderers != null) {
			for (int i = 0; i < renderers.Length; i++) {
				// Skips renderers whose parent is named PlayerWeapons and those with the listed
				// tags. Reading material gives each remaining renderer its own material instance
				// before the shader is set.
				if (renderers [i].transform.parent.name != "PlayerWeapons") {
					if (renderers [i].tag != "torchFire" && renderers [i].tag != "campfire" && renderers [i].tag != "tent" && renderers [i].tag != "particle" && renderers [i].tag != "shield") {
						renderers [i].material.shader = unlit;
					}
				}
			}
		}
	}

	// changes the shader of the player to lit for the fading out
	public void Lit () {
		if (renderers != null) {
			for (int i = 0; i < renderers.Length; i++) {
				// Uses the same filter as Unlit, so the two calls affect the same renderers.
				if (renderers [i].transform.parent.name != "PlayerWeapons") {
					if (renderers [i].tag != "torchFire" && renderers [i].tag != "campfire" && renderers [i].tag != "tent" && renderers [i].tag != "particle" && renderers [i].tag != "shield") {
						renderers [i].material.shader = lit;
					}
				}
			}
		}
	}

	// switching off and on the player controlling scripts
	public void PlayerControl (bool b) {
		// Uses the same flags as Awake, so it targets the controller that Awake set up.
		if (keyboard) {
			if (thirdPerson)
				tpController.enabled = b;
			else
				fpController.enabled = b;
		} else {
			if (thirdPerson)
				touchTPController.enabled = b;
			else
				touchFPController.enabled = b;
		}
		// When enabled, everything is frozen again; when disabled, only rotation stays frozen, so
		// the Rigidbody may move the player.
		controller.enabled = b;
		if (b) {
			rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
		} else {
			rb.constraints = RigidbodyConstraints.None;
			rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
		}
	}

	public void SetPosition (Transform t) {
		// Copies the world position and rotation of the given transform.
		transform.position = t.position;
		transform.rotation = t.rotation;
	}

	public void CameraTowardsPlayer (bool b) {
		// Requires a child named CameraTowardsPlayer with a Camera component; CameraTowardsNPC
		// likewise needs a child with that name.
		transform.Find ("CameraTowardsPlayer").GetComponent<Camera> ().enabled = b;
	}

	public void CameraTowardsNPC (bool b) {
		transform.Find ("CameraTowardsNPC").GetComponent<Camera> ().enabled = b;
	}
}
