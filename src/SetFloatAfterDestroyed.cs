/*
 * Once a second, checks whether every Transform in targets is gone. When they are, it sets
 * flowchart float key to value, optionally runs New Block, and disables itself.
 */
using UnityEngine;
using Fungus;

public class SetFloatAfterDestroyed : MonoBehaviour 
{
	public Transform[] targets;

	public Flowchart flowchart;
	public string key;
	public float value;
	public bool startFlowchart = false;

	private float timer = 0f;

	void FixedUpdate () 
	{
		timer += Time.deltaTime ;
		if (timer > 1f)
		{
			timer = 0f;

			if (CheckDestroyed ())
			{
				flowchart.SetFloatVariable (key, value);
				if (startFlowchart) flowchart.ExecuteBlock ("New Block");
				enabled = false;
			}
		}
	}

	bool CheckDestroyed ()
	{
		bool destroyed = true;

		for (int i = 0; i < targets.Length; i++)
		{
			// A destroyed Unity object compares equal to null, so one live entry keeps this false;
			// an empty array counts as destroyed.
			if (targets [i] != null) 
			{
				destroyed = false;
				break;
			}
		}

		return destroyed;
	}


}
