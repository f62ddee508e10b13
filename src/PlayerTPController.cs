/*
 * Moves the player through a CharacterController with a velocity vector that it builds by hand.
 * Awake makes sure the main camera has a MainCameraTPController. Update latches jump presses, and
 * FixedUpdate steers toward camera marker objects from the input axes and combines run, sneak,
 * injury and eating speed factors. It then handles jumping, water and gravity, and calls Move once
 * per physics step. The static Player flags and the animator's injured and swim flags decide
 * whether jumping and swimming apply.
 */
using UnityEngine;

public class PlayerTPController : MonoBehaviour {

    private CharacterController  controller;
    /// <summary>
    /// Horizontal parts come from SlerpForward; y carries jumps and gravity between steps and
    /// survives every horizontal update.
    /// </summary>
    private Vector3 moveDirection ;
    private Vector3 jumpDirection;
    
   
    private float walkSpeed = 3f;
    private float defaultSpeed;
    private float runSpeed = 1f;
    private float customSpeed = 1f;
    private float blockSpeed = 1f;
    private float turnSpeed = 7f;
    private float jumpSpeed = 10f;
    /// <summary>
    /// Used both as the fall rate per second and as the cap on falling speed; InWater swaps these
    /// three values out for water.
    /// </summary>
    private float gravity = 25f;
    
    private Animator anim;
    private AnimatorStateInfo state;
    
    private GameObject right;
    private GameObject left;
    private GameObject forward;
    private GameObject back;
    private float timer;
    /// <summary>
    /// Set in Update and cleared at the end of each FixedUpdate.
    /// </summary>
    private bool jumpDown, spaceDown;
    
    
    private void Awake() {
        
        if(GameObject.FindGameObjectWithTag("MainCamera").GetComponent<MainCameraTPController>() == null) { 
            GameObject.FindGameObjectWithTag("MainCamera").AddComponent<MainCameraTPController>(); 
        }
    }
      
    private void Start() {
        
        controller = GetComponent<CharacterController>();
       
        anim = GetComponent<Animator>();
        right = GameObject.Find("CameraRight");
        left = GameObject.Find("CameraLeft");
        forward = GameObject.Find("CameraForward");
        back = GameObject.Find("CameraBack");
        
        // defaultSpeed keeps this value so InWater can restore it on leaving the water.
        walkSpeed = GetComponent<Player>().walkSpeed;
        defaultSpeed = walkSpeed;
    }
    
    // A press shows for one frame, which may run no physics step: it is kept for the next FixedUpdate.
    private void Update() {
        if(Input.GetButtonDown("Jump")) jumpDown = true;
        if(Input.GetKeyDown(KeyCode.Space)) spaceDown = true;
    }
    
    private void FixedUpdate() {
        
        if(Input.GetAxis("Horizontal") > 0f) {
            Vector3 r = right.transform.position ;
            Vector3 destination = new Vector3 (r.x,transform.position.y , right.transform.position.z );
            SlerpForward(transform.position, destination );
        }
        if(Input.GetAxis("Horizontal") < 0f) {
            Vector3 l = left.transform.position ;
            Vector3 destination = new Vector3 (l.x,transform.position.y , left.transform.position.z );
            SlerpForward(transform.position , destination);
        }
        
        
        if(Input.GetAxis("Vertical") > 0f) {
            Vector3 f = forward.transform.position ;
            Vector3 destination = new Vector3 (f.x,transform.position.y , forward.transform.position.z );
            SlerpForward (transform.position , destination);
        } 
        
        if(Input.GetAxis("Vertical") < 0f) {
            Vector3 b = back.transform.position ;
            Vector3 destination = new Vector3 (b.x,transform.position.y , back.transform.position.z );
            SlerpForward(transform.position , destination);
        } 
        
        // With no input, horizontal motion stops at once while vertical motion continues.
        if(Input.GetAxis("Horizontal") == 0f && Input.GetAxis("Vertical") == 0f) {
            anim.SetBool("walk",false);
            anim.SetBool("run",false );
            moveDirection = new Vector3(0f,moveDirection.y,0f);
        }
        
        //--------ここからは一括------
        if(Input.GetKey(KeyCode.LeftShift)) {
            // Shift gives 2.5 only while Player.run allows it.
            if(Player.run) runSpeed = 2.5f;
            else runSpeed = 1f;
        } 
        if(!Input.GetKey(KeyCode.LeftShift)) runSpeed = 1f;
         
        if(anim.GetBool ("injured")) customSpeed = 0.5f;
        else customSpeed = 1f;
        
        state = anim.GetCurrentAnimatorStateInfo(0);
        
        // For the first second of a drink or eat state, movement is frozen; timer resets once the
        // state ends.
        if(state.IsTag("drink") || state.IsTag("eat") ) {
            timer += Time.deltaTime;
            if(timer < 1f) customSpeed = 0f;
        }
        else timer = 0f;
        
        // Control overrides any Shift setting made above; the else branch resets runSpeed only
        // when sneak was on.
        if(Input.GetKey(KeyCode.LeftControl)) {
            runSpeed = 0.5f;
            anim.SetBool ("sneak",true);
        }
        else if(anim.GetBool("sneak")) {
            runSpeed = 1f;
            anim.SetBool ("sneak",false);
        }
        
        // Jumps need ground contact, dry land and a slope under 55; running jumps get 1.5 times
        // the speed, 15 instead of 10 on land.
        if(controller.isGrounded && jumpDown && !Player.underWater  && Player.jump && Player.groundSlope < 55) {
            anim.SetTrigger("jump");
            if (!anim.GetBool("run")) {
                moveDirection.y = jumpSpeed;
            }
            else {
                moveDirection.y = jumpSpeed * 1.5f;
            }
            
        }
        InWater();
        
        // With gravity 25 and a 0.02 s step, y drops 0.5 per step, so a jump of 10 reaches the cap
        // of -25 after 70 steps.
        if(moveDirection.y > -gravity) {
            moveDirection.y -= gravity * Time.deltaTime ;
        } 
       
        controller.Move(moveDirection * Time.deltaTime);
        jumpDown = spaceDown = false;
         
    }
    
    //MoveとLook
    public void SlerpForward (Vector3 a , Vector3 b) {
        // In the air out of water nothing changes here, so horizontal motion keeps its last value
        // until landing.
        if((!Player.underWater && controller.isGrounded) || (Player.underWater)) {
            
            Vector3 destination = b - a;
            Quaternion rotation = Quaternion.LookRotation(destination);
            transform.rotation = Quaternion.Slerp(transform.rotation,rotation,Time.deltaTime * turnSpeed);
            
            
            // When two axes are held, both calls turn the player, and the later call sets the move
            // vector from the new facing.
            float value = moveDirection.y;
            // The move vector follows the current facing, not the target, so the path bends as the
            // slerp turns.
            moveDirection = transform.forward * walkSpeed * runSpeed * customSpeed ;
            moveDirection.y = value;
            
            if(runSpeed == 1f) {
                anim.SetBool("walk",true);
                anim.SetBool("run",false);
            }
            else {
                anim.SetBool("walk",true);
                anim.SetBool("run",true);
            }
        }
    }
    
    /// <summary>
    /// Switches settings only on the change into or out of water, using the animator's swim flag as
    /// the state, so the values are not reapplied every step.
    /// </summary>
    private void InWater() {
        if(Player.underWater) {
           if(!anim.GetBool("swim")) {
              // Entering water starts a slow sink of 2 units per second under the weak water
              // gravity.
              moveDirection.y = -2f;
              
              walkSpeed = 2.5f;
              jumpSpeed = 2f;
              gravity = 0.8f;
              anim.SetBool("swim",true);
           }
        }
        else {
            if(anim.GetBool("swim")) {
                walkSpeed = defaultSpeed;
                jumpSpeed = 10f;
                gravity = 25f;
                anim.SetBool("swim",false);
            }
        }
        
        // Underwater, Space sets an upward speed of jumpSpeed, which is 2 there, and this ignores
        // the ground check used for land jumps.
        if(Player.underWater && spaceDown && Player.jump ) {
            moveDirection.y = jumpSpeed ;
        }
    }
    
    
    
    private void WaterBlock() {
        // Samples the world terrain height 4 units ahead of the player; below height 50, with that
        // point under 48, blockSpeed becomes 0, otherwise 1.
        float height  =  Terrain.activeTerrain.SampleHeight (transform.TransformPoint(0f,0f,4f)) + Terrain.activeTerrain.transform.position.y;
        
        Debug.Log("heigt=" + height);
        
        if(transform.position.y < 50f && height < 48f) {
            blockSpeed = 0f;
        }
        else blockSpeed= 1f;
    }
}
