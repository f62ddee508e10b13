/*
 * Moves the first-person player with a CharacterController from FixedUpdate. Shift doubles speed,
 * ground or water contact lets input set horizontal motion and jumps, and a downward pull is added
 * each step. InWater switches between land and swim values once per change, using the animator's
 * swim flag to tell which mode is current.
 */
using UnityEngine;

public class PlayerFPController : MonoBehaviour 
{
	#region vars
	private CharacterController controller;

	private Animator anim;

	private float walkSpeed = 3.5f;
	private float runSpeed = 1;

	private float turnSpeed = 50;

	private float inputH;
	private float inputV;

	private float jumpSpeed = 10;
	private float gravity = 25;

	private Vector3 moveDirection = Vector3.zero;

	private float defaultSpeed;

	private GameObject playerUI;


	private bool touched = false;

	private float x, y;
	private float osx, osy;

	private float groundSlope = 0;
	private bool spaceDown;
    #endregion

	void Awake()
	{
		if(GameObject.FindGameObjectWithTag("MainCamera").GetComponent<MainCameraFPController>() == null)
		{
			GameObject.FindGameObjectWithTag("MainCamera").AddComponent<MainCameraFPController>();
		}
	}		
	
	void Start () 
	{
		controller = GetComponent<CharacterController>();
		anim = GetComponent<Animator>();
	
		playerUI = GameObject.Find("PlayerUI");
	
		walkSpeed = GetComponent<Player>().walkSpeed;
		defaultSpeed = walkSpeed;
	}
	
	// A press shows for one frame, which may run no physics step: it is kept for the next FixedUpdate.
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Space))
			spaceDown = true;
	}
	
	void FixedUpdate() 
	{
		// run
		if(Input.GetKey(KeyCode.LeftShift)) 
		{
			anim.SetBool("run", true);
			runSpeed = 2;
		} 
		else 
		{
			anim.SetBool("run", false);
			runSpeed = 1;
		}
		
		// horizontal and vertical input
		inputH = Input.GetAxis("Horizontal");
		inputV = Input.GetAxis("Vertical");
		
		// walk or idling
		if(inputV != 0 || inputH != 0)
		{
			anim.SetBool("walk", true);
		}
		else 
		{
			anim.SetBool("walk", false);
		}


		// Vertical speed is set aside so rebuilding the horizontal vector does not cancel a fall
		// or rise in progress.
		float y = moveDirection.y;

		if(controller.isGrounded || Player.underWater)
		{
			moveDirection = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
			
			moveDirection = transform.TransformDirection(moveDirection);
			moveDirection *= walkSpeed * runSpeed;
			moveDirection.y = y;

			if(Input.GetButton("Jump") && Player.jump && Player.groundSlope < 55)
			{
				if(!Player.underWater)
					anim.SetTrigger("jump");

				if(!anim.GetBool("run"))
				{
					moveDirection.y = jumpSpeed;
				}
				else
				{
					// Running jumps start 1.5 times faster: 15 on land with the default jumpSpeed
					// of 10.
					moveDirection.y = jumpSpeed * 1.5f;
				}
			}
		}

		// check water
		InWater();

		// Gravity stops adding once the fall reaches -gravity; on land with a 0.02 step each step
		// subtracts 0.5 until -25.
		if(moveDirection.y > -gravity)
		{
			moveDirection.y -= gravity * Time.deltaTime;
		}

		controller.Move(moveDirection * Time.deltaTime);
		spaceDown = false;
	}

	void InWater()
	{
		// set water state
		if(Player.underWater)
		{
			if(!anim.GetBool("swim"))
			{
				// Entering water sets a slow sink of -2 and light gravity; leaving restores the
				// land values, with walk speed taken from the Player component.
				moveDirection.y = -2;
				walkSpeed = 2.5f;
				jumpSpeed = 2f;
				gravity = 0.8f;
				anim.SetBool("swim", true);
			}
		}
		else 
		{
			if(anim.GetBool("swim"))
			{
				walkSpeed = defaultSpeed;
				jumpSpeed = 10;
				gravity = 25;
				anim.SetBool("swim", false);
			}
		}

		// control in water
		if(Player.underWater && spaceDown && Player.jump)
		{
			// Swim strokes use the press kept by Update, so holding Space does not lift again on
			// every step.
			moveDirection.y = jumpSpeed;
		}
	}
}
