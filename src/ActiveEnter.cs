using UnityEngine;

/// <summary>
/// On a house: active is true while the player is inside the house's trigger. The villager the
/// house holds (its child while it is home) shows only while active, as NPCInOrOut.NPCWorldSpace
/// expects: it hides a villager it brings home while the player is away.
/// </summary>
public class ActiveEnter : MonoBehaviour
{
	public bool active;

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			active = true;
			Show(true);
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player")
		{
			active = false;
			Show(false);
		}
	}

	void Show(bool b)
	{
		foreach (NPC npc in GetComponentsInChildren<NPC>(true))
		{
			npc.gameObject.SetActive(b);
		}
	}
}
