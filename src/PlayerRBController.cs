/*
 * Moves the player with Rigidbody forces when Player is in keyboard mode, and disables itself
 * otherwise. Update reads jump, run and sneak keys into runSpeed and a short jump flag.
 * FixedUpdate caps speed and pushes the body toward four camera marker objects for WASD.
 * SlerpTowards turns the player and applies the force, and UpdateDirections moves the markers.
 */
using UnityEngine;

public class PlayerRBController : MonoBehaviour {
   
   private Animator anim;
   private AnimatorStateInfo state;
   private Rigidbody rb;
   
   private GameObject right;
   private GameObject left;
   private GameObject forward;
   private GameObject back;
   
   
   private float walkSpeed;
   /// <summary>
   /// Speed multiplier: 1 walking, 2 with Shift, 0.5 with Control.
   /// </summary>
   private float runSpeed = 1f;
   
   private float turnSpeed = 7f;
   
   /// <summary>
   /// Velocity cap, lifted for the jump window so the jump impulse is not cut short.
   /// </summary>
   private float maxSpeed = 5;
  
   private bool jump;
   /// <summary>
   /// Counts up after a jump; the jump flag clears once it passes 0.1 s.
   /// </summary>
   private float jumpTimer;
  
   private void Start() {
      anim = GetComponent<Animator>();
      rb = GetComponent<Rigidbody>();
      
      right = GameObject.Find("CameraRight");
      left = GameObject.Find("CameraLeft");
      forward = GameObject.Find("CameraForward");
      back = GameObject.Find("CameraBack");
      
      Player p = GetComponent<Player>();
      
      // PlayerTouchPad must hold a TouchTPController in keyboard mode, or this line throws.
      if(p.keyboard) {
         GameObject.Find("PlayerTouchPad").GetComponent<TouchTPController>().enabled = false;
         // Player.Awake freezes the Rigidbody for the CharacterController; these forces need it free.
         rb.constraints = RigidbodyConstraints.FreezeRotation;
         rb.useGravity = true;
         GetComponent<CharacterController>().enabled = false;
      }
      else this.enabled = false;
      
      walkSpeed = GetComponent<Player>().walkSpeed;
      
   }
   void Update () {
      if(Input.GetKeyDown(KeyCode.Space) && Player.jump) {
         anim.SetTrigger("jump");
         jump = true;
         rb.AddForce(new Vector3(0,100f,0),ForceMode.Impulse);
      }
        // Control is checked after Shift, so holding both leaves runSpeed at 0.5 each frame.
        if(Input.GetKey(KeyCode.LeftShift)) {
            runSpeed = 2f;
            anim.SetBool ("run",true);
         }
        if(Input.GetKeyUp(KeyCode.LeftShift)) {
            runSpeed = 1f;
            anim.SetBool ("run",false);
         }
        
        if(Input.GetKey(KeyCode.LeftControl)) {
            runSpeed = 0.5f;
            anim.SetBool ("sneak",true);
         }
        if(Input.GetKeyUp(KeyCode.LeftControl)) {
            runSpeed = 1f;
            anim.SetBool ("sneak",false);
         }
        
   }
   
    private void FixedUpdate () {
        
        if(rb.velocity.magnitude > maxSpeed && !jump) {
            rb.velocity = rb.velocity.normalized * maxSpeed;
        }
        
        if(jump) {
            jumpTimer += Time.deltaTime;
            if(jumpTimer > 0.1f) {
                jumpTimer = 0f;
                jump = false;
            }
        }
        if(Input.GetKey (KeyCode.D)) {
            // Each held key adds its own force, so D with W pushes toward both markers at once.
            Vector3 destination = new Vector3 (right.transform.position.x,transform.position.y , right.transform.position.z );
            SlerpTowards(transform.position , destination);
        }
        if(Input.GetKey (KeyCode.A)) {
            Vector3 destination = new Vector3 (left.transform.position.x,transform.position.y , left.transform.position.z );
            SlerpTowards(transform.position , destination);
        }
        
        if(Input.GetKey (KeyCode.W)) {
            Vector3 destination = new Vector3 (forward.transform.position.x,transform.position.y , forward.transform.position.z );
            SlerpTowards(transform.position , destination);
        }
        if(Input.GetKey (KeyCode.S)) {
            Vector3 destination = new Vector3 (back.transform.position.x,transform.position.y , back.transform.position.z );
            SlerpTowards(transform.position , destination);
        }
    
        // The walk and run flags clear only when none of the four keys is held.
        if(!Input.GetKey (KeyCode.D) && !Input.GetKey (KeyCode.A) && !Input.GetKey (KeyCode.W) && !Input.GetKey (KeyCode.S) ) {
            anim.SetBool("walk",false);
            anim.SetBool("run",false);
        }
        
        // Keeps the player from falling below world height 0.
        if(transform.position.y < 0) transform.position = new Vector3(transform.position.x, 0,transform.position.z);
        
   }
   
    void SlerpTowards (Vector3 a , Vector3 b) {
      
      // Both points share the player's height, so the push is horizontal, and its size grows with
      // the marker's distance: a marker 2 units away with walkSpeed 3 and runSpeed 2 gives a force
      // of 120.
      Vector3 destination = b - a;
      Quaternion rotation = Quaternion.LookRotation(destination);
      transform.rotation = Quaternion.Slerp(transform.rotation,rotation,Time.deltaTime * turnSpeed);
      
      rb.AddForce(destination * walkSpeed * runSpeed * 10  );
      // Any runSpeed other than 1, including the sneak value 0.5, sets run as well as walk.
      if(runSpeed == 1f) {
          anim.SetBool("walk",true);
          anim.SetBool("run",false);
      }
      else {
          anim.SetBool("walk",true);
          anim.SetBool("run",true);
      } 
   }
   
    /// <summary>
    /// Sets the side markers at (±r, 0, r) and forward at (0, 0, 2r) in their parent's space; the
    /// back marker is left where it is.
    /// </summary>
    public void UpdateDirections(float r) {
        left.transform.localPosition = new Vector3(-r,0,r);
        right.transform.localPosition = new Vector3(r,0,r);
        forward.transform.localPosition = new Vector3(0,0,r * 2); 
   }
   
}
