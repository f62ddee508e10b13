using System.Linq;
using UnityEngine;
using UnityEngine.AI;

public static partial class IslandScene
{
	/// <summary>
	/// Places a copy of an enemy template from "Prefabs" (Boar, Golem, RatkinGunner, RatkinSlave,
	/// RatkinWarlord, RatkinWarrior) on the ground at distance in front of the player, facing it, as a
	/// spawner would.
	/// </summary>
	public static GameObject PlaceEnemy(string name, float distance)
	{
		Transform player = GameObject.FindGameObjectWithTag("Player").transform;
		Vector3 p = player.position + player.forward * distance;
		p.y = Terrain.activeTerrain.SampleHeight(p);
		GameObject enemy = Object.Instantiate(prefab.boar.transform.parent.Find(name).gameObject, p, Quaternion.LookRotation(-player.forward));
		enemy.SetActive(true);
		return enemy;
	}

	/// <summary>
	/// What an Animator enemy's prefab holds for a fight. Its weapon and foot hitboxes are out only
	/// while an attack clip swings them: the box is what the swing sweeps, from the body to about 1.8
	/// in front (its attack ranges are 2 to 3). The melee fighters' agents stop short of the player;
	/// the gunner keeps its distance and gets its agent from its own Awake.
	/// </summary>
	static void Fighter(GameObject enemy)
	{
		if (enemy != prefab.gunner)
		{
			enemy.AddComponent<NavMeshAgent>().stoppingDistance = 1.5f;
		}
		GameObject[] hitboxes = enemy.GetComponentsInChildren<BoxCollider>(true)
			.Where(b => b.tag == "enemyWeapon" || b.tag == "enemyFoot").Select(b => b.gameObject).ToArray();
		foreach (GameObject hitbox in hitboxes)
		{
			Vector3 p = hitbox.transform.localPosition;
			hitbox.transform.localPosition = new Vector3(p.x, p.y, 1f);
			hitbox.GetComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 1.6f);
			hitbox.SetActive(false);
		}
		Animator anim = enemy.GetComponent<Animator>();
		for (int i = 0; i < 12; i++)
		{
			UnityHost.SetAnimatorState(anim, "attack_" + i, "attack", 1f, hitboxes);
		}
	}
}
