using UnityEngine;

/// <summary>
/// On a house: active is true while the player is inside the house's trigger.
/// </summary>
public class ActiveEnter : MonoBehaviour
{
	public bool active;

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			active = true;
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player")
		{
			active = false;
		}
	}
}
