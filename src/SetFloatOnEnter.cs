/*
 * On the first physics step, writes value into float key on this object's Flowchart, then disables
 * itself.
 */
using UnityEngine;
using Fungus;

public class SetFloatOnEnter : MonoBehaviour
{
	public Transform target;
	public string key;
	public float value;

	private Flowchart flowchart;

	void Start ()
	{
		flowchart = GetComponent<Flowchart>();
	}

	void FixedUpdate () 
	{
		flowchart.SetFloatVariable (key, value);
		enabled = false;
	}
}
