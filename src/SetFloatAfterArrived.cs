/*
 * Steers the NPC on mover toward destination and, once within distance, writes value into the
 * flowchart float key and disables itself.
 */
using UnityEngine;
using UnityEngine.UI;
using Fungus;

public class SetFloatAfterArrived : MonoBehaviour 
{
	public Transform mover;
	public Transform destination;
	public float distance;

	public Flowchart flowchart;
	public string key;
	public float value;

	private float timer = 0f;
	private NPC npc;
	/// <summary>
	/// Starts at 10 so the check at 36 has a value before the first once-a-second measurement.
	/// </summary>
	private float dist = 10f;

	void Start ()
	{
		npc = mover.GetComponent<NPC>();
	}

	void FixedUpdate () 
	{
		timer += Time.deltaTime;
		if (timer > 1f)
		{
			timer = 0f;
			dist = Vector3.Distance (mover.position, destination.position);
		}

		if (npc.target == null) npc.target = destination;

		if (dist < distance)
		{
			flowchart.SetFloatVariable (key, value);
			enabled = false;
		}
	}
}
