/*
 * Virtual joystick that steers the object tagged "playerBoat" through its Rigidbody. Pointer
 * events record the drag offset from where the touch began and show a ring and a knob. Each
 * physics step turns that offset into steering and throttle values that ramp toward ±1 and drive
 * torque and forward force scaled by PlayerBoat's speeds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TouchBoatController : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler {

	private RawImage circle;
	private RawImage point;
	private bool touched;
	/// <summary>
	/// osx and osy hold the touch origin; x and y hold the drag offset from it in screen pixels.
	/// </summary>
	private float osx, osy, x, y;
	private byte alpha = 0;

	private GameObject boat;
	private PlayerBoat playerBoat;
	private Rigidbody rb;
	private float radius = 25f;
	private float h, v;

	void Start () {
		circle = transform.GetChild (0).GetComponent<RawImage>();
		point = circle.transform.GetChild (0).GetComponent<RawImage>();

		boat = GameObject.FindGameObjectWithTag ("playerBoat");
		playerBoat = boat.GetComponent<PlayerBoat> ();
		rb = boat.GetComponent<Rigidbody> ();
	}


	void FixedUpdate () {
		// Beyond the 25 px dead zone, h grows by deltaTime each step and reaches full lock after
		// one second. Inside the dead zone it drops straight to zero.
		if (x > radius) {
			h += Time.deltaTime;
			if (h > 1f)
				h = 1f;
		} else if (x < -radius) {
			h -= Time.deltaTime;
			if (h < -1f)
				h = -1f;
		} else
			h = 0f;

		if (y > radius) {
			v += Time.deltaTime;
			if (v > 1f)
				v = 1f;
		} else if (y < -radius) {
			v -= Time.deltaTime;
			if (v < -1f)
				v = -1f;
		} else
			v = 0f;

		// Torque and force are also scaled by deltaTime and by the ramped h and v.
		rb.AddTorque (0, Time.deltaTime * h * playerBoat.turnSpeed, 0);
		rb.AddForce (boat.transform.forward * Time.deltaTime * v * playerBoat.speed);
	}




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
			// The controls fade in by 10 per drag event. From 0 they reach 250 on the 25th event,
			// which snaps to 255 and stops further increments of the byte.
			if (alpha < 255) {
				alpha += 10; 
				if (alpha >= 250)
					alpha = 255;
				circle.color = new Color32 (255, 255, 255, alpha);
				point.color = new Color32 (255, 255, 255, alpha);
			}

			float pwrRange = Vector2.Distance(new Vector2(osx, osy), new Vector2(data.position.x, data.position.y));
			// The knob sits radius × 2.4 = 60 px from the origin toward the finger. On drags
			// shorter than that, t exceeds 1 and Vector2.Lerp clamps it, so the knob stays under
			// the finger.
			Vector2 fixedToTouch = Vector2.Lerp(new Vector2(osx, osy), new Vector2(data.position.x, data.position.y), (radius*2.4f) / pwrRange);
			point.rectTransform.position = new Vector3(fixedToTouch.x, fixedToTouch.y, 0);
		}
		Debug.Log ("x="+x+" y="+y);
	}

	public void OnPointerUp(PointerEventData data){	
		touched = false;
		// Hiding the controls and zeroing the offset makes h and v fall to 0 on the next step.
		alpha = 0;
		circle.color = new Color32 (255, 255, 255, alpha);
		point.color = new Color32 (255, 255, 255, alpha);
		x = 0;
		y = 0;
	}
}
