/*
 * Turns touch drags on this UI element into third-person movement. Pointer down fixes the joystick
 * origin, dragging stores the offset in x and y and fades in the knob, and pointer up resets both.
 * Each physics step reads the offset: past the dead zone the player turns toward one of four
 * camera marker objects and walks, far past it may run, then jumping, injury, eating, swimming and
 * gravity adjust moveDirection before the CharacterController moves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TouchTPController : MonoBehaviour,IPointerDownHandler,IDragHandler,IPointerUpHandler {

	CharacterController controller;

	Vector3 moveDirection;
	float walkSpeed = 3.5f;
	float runSpeed=1;
	float customSpeed=1;
	float turnSpeed=30;
	float jumpSpeed=8;
	float gravity=25;

	float defaultSpeed;

	GameObject player;
	CanvasScaler canvasScaler;
	Animator anim;
	AnimatorStateInfo state;
	RawImage circle,point;
	byte alpha;

	public static bool touched;




	float radius=20;
	float x,y;
	float osx, osy;
	GameObject right, left, forward, back;

	PointerDown jumpButton;

	void Awake()
	{
		
		if(GameObject.FindGameObjectWithTag("MainCamera").GetComponent<MainCameraTPController>()==null)
		{
			GameObject.FindGameObjectWithTag("MainCamera").AddComponent<MainCameraTPController>();
		}
	}
	// Use this for initialization
	void Start () {

		player = GameObject.FindGameObjectWithTag("Player");
		canvasScaler = GameObject.Find("PlayerUI").GetComponent<CanvasScaler>();
		anim = player.GetComponent<Animator>();

		circle = transform.GetChild(0).gameObject.GetComponent<RawImage>();
		point = circle.gameObject.transform.GetChild(0).gameObject.GetComponent<RawImage>();

		controller = player.GetComponent<CharacterController>();

		jumpButton = GameObject.Find("JumpButton").GetComponent<PointerDown>();



		left = GameObject.Find("CameraLeft");
		right = GameObject.Find("CameraRight");
		forward = GameObject.Find("CameraForward");
		back = GameObject.Find("CameraBack");



		walkSpeed = player.GetComponent<Player>().walkSpeed;
		defaultSpeed = walkSpeed;

	}


	Vector3 destination;
	float timer;
	void FixedUpdate () {



		// Dead zone in screen pixels scaled from the reference width: a 1920-pixel screen with a
		// 960 reference gives 32, so running needs more than 76.8.
		radius=(16*Screen.width/canvasScaler.referenceResolution.x);

		if (touched) {

			if(x>radius)
			{
				destination = new Vector3 (right.transform.position.x, player.transform.position.y, right.transform.position.z);
				SlerpForward (player.transform.position, destination);
			}

			if(x<-radius)
			{
				destination = new Vector3 (left.transform.position.x, player.transform.position.y, left.transform.position.z);
				SlerpForward (player.transform.position, destination);
			}

			// When both axes pass the dead zone, both branches run in order, so the later y branch
			// sets the final move direction.
			if(y>radius)
			{
				destination = new Vector3 (forward.transform.position.x, player.transform.position.y, forward.transform.position.z);
				SlerpForward (player.transform.position, destination);
			}

			if(y<-radius)
			{
				destination = new Vector3 (back.transform.position.x, player.transform.position.y, back.transform.position.z);
				SlerpForward (player.transform.position, destination);
			}

			

			// Inside the dead-zone square horizontal motion stops but vertical speed is kept, so a
			// fall continues.
			if (x<=radius && x>=-radius && y<=radius && y>=-radius) {
				anim.SetBool ("walk", false);
				anim.SetBool ("run", false);
				moveDirection = new Vector3 (0, moveDirection.y, 0);
	
			}

			// Running needs the drag beyond 2.4 times the dead zone on some axis and Player.run
			// set; otherwise speed stays at walk.
			if (x > radius*2.4f || x < -radius*2.4f || y > radius*2.4f || y < -radius*2.4f) {
				if (Player.run) {
					runSpeed = 2;
				} else {
					runSpeed = 1;
				}

			}
			else
			{
				runSpeed = 1;
			}
		} else {
			anim.SetBool ("walk", false);
			anim.SetBool ("run", false);
			moveDirection = new Vector3 (0, moveDirection.y, 0);
		}

		if(controller.isGrounded)
		{
			if(jumpButton.down==true)
			{	
				if(!Player.underWater)
				{
					// The press is consumed only when the jump happens; a running jump uses 1.5
					// times jumpSpeed, 12 on land.
					if(Player.jump && Player.groundSlope<60)
					{	
						jumpButton.down =false;

						anim.SetTrigger("jump");
						if(!anim.GetBool("run"))
						{
							moveDirection.y=jumpSpeed;
						}
						else
						{
							moveDirection.y=jumpSpeed*1.5f;
						}
					}
				
				}
				
			}
		}




		if(anim.GetBool("injured"))
		{
			customSpeed = 0.5f;
		}
		else{
			customSpeed=1;
		}

	state = anim.GetCurrentAnimatorStateInfo(0);

	// customSpeed is set after SlerpForward used it, so it affects the next step; during the first
	// second of an eat or drink state it is 0.
	if(state.IsTag("drink") || state.IsTag("eat") )
	{
		timer+=Time.deltaTime;

		if(timer < 1)
		{
			customSpeed = 0;
		}
	}
	else
	{
		timer=0;
	}

		InWater();

		// Gravity is added only while vertical speed is above -gravity, so on land the fall speed
		// caps near -25.
		if (moveDirection.y > -gravity) {
			moveDirection.y -= gravity * Time.deltaTime;
		}
		controller.Move (moveDirection * Time.deltaTime);
	}


	void Slerp (Vector3 p,Vector3 t){
		var direction = t - p;
		Quaternion rotation = Quaternion.LookRotation (direction);
		player.transform.rotation = Quaternion.Slerp (player.transform.rotation, rotation, Time.deltaTime * turnSpeed);
	}

	void SlerpForward(Vector3 p,Vector3 t){

		// Steering happens only on the ground or under water; in the air the previous horizontal
		// motion carries on.
		if((!Player.underWater && controller.isGrounded) || Player.underWater)
		{		
			var direction = t - p;
			Quaternion rotation = Quaternion.LookRotation (direction);
			player.transform.rotation = Quaternion.Slerp (player.transform.rotation, rotation, Time.deltaTime * turnSpeed);
			float yStoreS = moveDirection.y;
			// Horizontal speed is walkSpeed times runSpeed times customSpeed, e.g. 3.5 times 2
			// times 0.5 gives 3.5 when running injured; vertical speed is kept.
			moveDirection = player.transform.forward * walkSpeed*runSpeed*customSpeed;
			moveDirection.y = yStoreS;

			if(runSpeed==1)
			{
				anim.SetBool ("walk", true);
				anim.SetBool ("run", false);
			}
			else
			{
				anim.SetBool ("walk", true);
				anim.SetBool ("run", true);
			}
		}


	}

	void InWater(){

		// The swim animator flag marks that water settings are in force, so each switch happens
		// once on entering and once on leaving water.
		if(Player.underWater && anim.GetBool("swim") == false)
		{	
			moveDirection.y=-2;
			walkSpeed = 2.5f;
			jumpSpeed = 2;
			gravity = .8f;
			anim.SetBool("swim", true);
		}
		else if(!Player.underWater && anim.GetBool("swim"))
		{
			walkSpeed = defaultSpeed;
			jumpSpeed = 8;
			gravity = 25;
			anim.SetBool("swim", false);
		}

		// Under water each press gives an upward push of jumpSpeed, 2, without needing ground
		// contact.
		if(Player.underWater && Player.jump){
			if(jumpButton.down)
			{	
				moveDirection.y=jumpSpeed;
				jumpButton.down=false;
			}
		}
	}



	public void OnPointerDown (PointerEventData data)
	{
		touched = true;


		osx = data.position.x;
		osy = data.position.y;

		circle.rectTransform.position=new Vector3(osx,osy,0);
	}

	public void OnDrag (PointerEventData data)
	{

		if(touched){
			x = data.position.x-osx;
			y = data.position.y-osy;

			// Fades in by 10 per drag event; 250 is reached after 25 events and snapped to 255,
			// which ends the fade and keeps the byte from wrapping.
			if(alpha < 255)
			{
				alpha+=10;
				if(alpha>=250)
				{
					alpha=255;
				}
				circle.color=new Color32(255,255,255,alpha);
				point.color=new Color32(255,255,255,alpha);
			}



			float rate = Vector2.Distance (new Vector2(osx,osy), (new Vector2(data.position.x,data.position.y)));

			// Lerp clamps its fraction to 1, so the knob follows the finger up to 2.4 times the
			// dead zone and stays on that circle beyond it: with radius 32, a drag of 153.6 gives
			// 0.5 and puts the knob 76.8 from the origin.
			Vector2 pos = Vector2.Lerp (new Vector2(osx,osy), (new Vector2(data.position.x,data.position.y)), ((radius*2.4f)/rate));
			point.rectTransform.position=new Vector3(pos.x,pos.y,0);
				
		}



	}

	public void OnPointerUp (PointerEventData data)
	{
		touched=false;
		x=0;
		y=0;
		alpha=0;
		circle.color=new Color32(255,255,255,alpha);
		point.color=new Color32(255,255,255,alpha);
	}

}
