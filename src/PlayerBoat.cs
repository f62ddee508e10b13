/*
 * Controls the boat the player sails. Its state comes from the static jsonData string or, if none
 * is pending, from a spot beside the dock, and it can be saved only after one of these has run.
 * Sailing(true) parents the player to the boat, turns off the player's physics and collider, frees
 * the boat's rigidbody and points the camera at the boat; Sailing(false) undoes each step. While
 * sailing with keyboard control, FixedUpdate turns input into torque and forward force.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerBoat : MonoBehaviour 
{
	public Transform steering;
	public GameObject sail;
	public float speed = 1000;
	public float turnSpeed = 500;
	public static bool sailing;
	public List<string> voyageableIslands;

	Rigidbody rb;

	GameObject player;
	Animator anim;
	Player playerManager;
	Canvas playerUI, boatUI;

	MapController mc;

	Camera mainCamera;
	MainCameraTPController mainCameraTP;

	Fungus.Flowchart flowchart;

	void Awake()
	{
		this.tag = "playerBoat";

		// create rigid body
		rb = GetComponent<Rigidbody>();
		// A rigidbody added here starts kinematic, so the boat stays still until Sailing frees it;
		// Y position and X/Z rotation are frozen so it only slides and turns on the water plane.
		if(rb == null)
		{
			rb = gameObject.AddComponent<Rigidbody>();
			rb.mass = 1;
			rb.drag = 1;
			rb.angularDrag = 1;
			rb.useGravity = false;
			rb.isKinematic = true;

			rb.constraints = RigidbodyConstraints.None;
			rb.constraints = RigidbodyConstraints.FreezeRotationX | 
							 RigidbodyConstraints.FreezeRotationZ | 
							 RigidbodyConstraints.FreezePositionY;

			rb.collisionDetectionMode = CollisionDetectionMode.Continuous;
		}
	}

	void Start () 
	{
		player = GameObject.FindGameObjectWithTag("Player");
		anim = player.GetComponent<Animator>();
		playerManager = player.GetComponent<Player>();

		playerUI = GameObject.Find("PlayerUI").GetComponent<Canvas>();

		mc = GameObject.Find("UIs").GetComponent<MapController>();

		mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		mainCameraTP = mainCamera.GetComponent<MainCameraTPController>();

		boatUI = GameObject.Find("BoatUI").GetComponent<Canvas>();

		flowchart = GameObject.Find("Flowchart_PlayerBoat").GetComponent<Fungus.Flowchart>();
		ds = GameObject.Find("DockSpawner").GetComponent<DockSpawner>();
	}

	public static string jsonData = string.Empty;

	/// <summary>
	/// Returns an empty string until a load or a dock placement has set loaded, so a boat that was
	/// never placed is not saved.
	/// </summary>
	public string SaveToJson()
	{
		string toJson = string.Empty;

		if(loaded)
		{
			PlayerBoatData p = new PlayerBoatData();

			p.position = transform.position;
			p.rotation = transform.rotation.eulerAngles;
			p.Var = flowchart.GetFloatVariable("Var");

			toJson = JsonUtility.ToJson(p);
		}

		return toJson;
	}

	public void LoadFromJson(string json)
	{
		moveToDock = false;

		PlayerBoatData p = JsonUtility.FromJson<PlayerBoatData>(json);

		transform.position = p.position;
		transform.rotation = Quaternion.Euler(p.rotation);

		flowchart.SetFloatVariable("Var", p.Var);

		mc.AddPin(transform, "Boat", "Boat");

		loaded = true;
	}

	public bool moveToDock = false;
	DockSpawner ds;

	bool loaded = false;

	void FixedUpdate() 
	{
		// load from json if jsonData is assigned
		if(jsonData != string.Empty)
		{
			// Pending data takes priority over dock placement and is cleared after one load, so it
			// applies once; LoadFromJson also clears moveToDock.
			LoadFromJson(jsonData);

			jsonData = string.Empty;
		}
		else 
		{
			if(moveToDock)
			{
				StartCoroutine("DefaultMoveToDock");
			}
		}

		// control boat
		if(sailing && playerManager.keyboard)
		{
			float h = Input.GetAxis("Horizontal");
			float v = Input.GetAxis("Vertical");

			// Both inputs are scaled by deltaTime, so turnSpeed and speed act per second; e.g.
			// full throttle with speed 1000 and a 0.02 step adds 20 units of force.
			rb.AddTorque(0, Time.deltaTime * h * turnSpeed, 0);

			rb.AddForce(transform.forward * Time.deltaTime * v * speed);
		}
	}

	IEnumerator DefaultMoveToDock()
	{
		// Until the spawner's standby drops below 1 the coroutine ends without moving the boat,
		// and FixedUpdate starts it again on the next step.
		if(ds.standby < 1)
		{
			GameObject dock = ds.transform.GetChild(0).gameObject;

			Vector3[] candidates = new Vector3[3];
			// Three spots six units behind the dock, centred and three units to either side; the
			// one over the lowest terrain wins, and its height is then fixed at 50.2.
			candidates[0] = dock.transform.TransformPoint(0, 0, -6);
			candidates[1] = dock.transform.TransformPoint(3, 0, -6);
			candidates[2] = dock.transform.TransformPoint(-3, 0, -6);

			transform.position = GetMinSampleHeightPosition(candidates);
			transform.position = new Vector3(transform.position.x, 50.2f, transform.position.z);

			yield return new WaitForSeconds(0.5f); 

			moveToDock = false;

			if(!mc.GetPinExists(transform))
			{
				mc.AddPin(transform, string.Empty, "Boat");
			}

			loaded = true;
		}
	}

	Vector3 GetMinSampleHeightPosition(Vector3[] points)
	{
		int id = 0;
		float lowest = Terrain.activeTerrain.SampleHeight(points[0]);

		for(int i=1; i<points.Length; i++)
		{
			float cur = Terrain.activeTerrain.SampleHeight(points[i]);

			if(cur < lowest)
			{
				lowest = cur;
				id = i;
			}
		}

		return points[id];
	}

	public void Sailing(bool b)
	{
		// Boarding is refused while swimming, so the else branch runs and the player is placed at
		// the steering point instead.
		sailing = b && !anim.GetBool("swim");

		if(sailing)
		{
			mainCameraTP.SetTarget(transform, 20, 1.5f);
			
			rb.isKinematic = false;

			playerManager.PlayerControl(false);
			// Local values are kept and then set below; player physics goes kinematic and the
			// collider is disabled so the player rides with the boat instead of pushing it.
			player.transform.SetParent(transform, false);
			player.GetComponent<Rigidbody>().isKinematic = true;
			player.GetComponent<BoxCollider>().enabled = false;

			boatUI.enabled = true;

			// activate sail
            if(sail != null)
                sail.SetActive(true);

			if(steering == null)
				player.transform.localPosition = new Vector3(0, 0.5f, -2);
			else 
			{
				player.transform.localPosition = new Vector3(steering.localPosition.x, 0, steering.localPosition.z);
				player.transform.rotation = steering.rotation;
			}

			flowchart.StopAllBlocks(); 
		}
		else 
		{
			mainCameraTP.SetTarget(player.transform, 5.5f, 1.5f);

			rb.isKinematic = true;

			playerManager.PlayerControl(true);
			player.transform.parent = transform.parent;
			player.GetComponent<Rigidbody>().isKinematic = false;
			player.GetComponent<BoxCollider>().enabled = true;

			boatUI.enabled = false;

			// deactivate sail
            if(sail != null)
                sail.SetActive(false);

			if(steering == null)
				player.transform.position = transform.TransformPoint(new Vector3(0, 0.5f, -2));
			else 
			{
				player.transform.position = steering.position;
				player.transform.rotation = steering.rotation;
				player.transform.localScale = new Vector3(1, 1, 1);
			}

			flowchart.StopAllBlocks(); 
			playerUI.enabled = true;
		}
	}

	public void SetVoyageableIslands()
	{
		if(voyageableIslands != null)
		{
			for(int i=0; i<voyageableIslands.Count; i++)
			{
				if(voyageableIslands[i] != string.Empty)
				{
					// The variable index follows the list index, so an empty entry leaves its
					// island_i unchanged instead of shifting later islands.
					flowchart.SetStringVariable("island_" + i, voyageableIslands[i]);
				}
			}
		}
	}

	public void BuyBoat()
	{
		InventoryController ic = GameObject.Find("UIs").GetComponent<InventoryController>();

		if(InventoryController.golds >= 1000)
		{
			ic.AddGolds(-1000);
			flowchart.SetFloatVariable("Var", 1);
		}
	}
}

class PlayerBoatData
{
	public Vector3 position = new Vector3();
	public Vector3 rotation = new Vector3();
	public float Var;
}
