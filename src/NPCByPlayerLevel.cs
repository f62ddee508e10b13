/*
 * Sets this NPC's level on Start to a random value near the player's level.
 */
using UnityEngine;

// 出現するNPCのLevelをPlayerのLevelからランダムで出す（ある程度の幅で調整）
public class NPCByPlayerLevel : MonoBehaviour 
{
	private NPCHealth nh;

	private void Start () 
	{
		nh = GetComponent<NPCHealth> ();
		int min = PlayerHealth.level - 2;
		if (min < 1) 
		{ 
			min = 1; 
		}
		int max = PlayerHealth.level + 1;
		// The maximum is exclusive: player level 5 gives 3 to 5, and level 1 gives only 1.
		int r = Random.Range(min, max);
		nh.SetLevel (r);
	}
}
