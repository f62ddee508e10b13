using UnityEngine;

public static partial class IslandScene
{
	/// <summary>
	/// A villager held captive in a goblin tent, under its "Spawner": when the tent falls it goes to
	/// the camp, and the camp's destruction frees it (EnemyCamp switches its OutOfPlayer on).
	/// </summary>
	public static NPC Captive(Transform tent)
	{
		GameObject go = Obj("Captive", tent.Find("Spawner"));
		go.SetActive(false);
		Animator anim = Add<Animator>(go);
		State(anim, "idle", "idle", 0);
		State(anim, "walk", "walk", 0);
		State(anim, "die", "die", 1000);
		HealthBar("Canvas", go.transform, 2);
		Roaming(go);
		// A held villager is not one the player fights: the swings that fell its tent pass it by.
		Add<NPCHealth>(go).damagedByPlayer = false;
		NPC npc = Add<NPC>(go);
		npc.behaviour = global::Behaviour.Standing;
		go.SetActive(true);
		return npc;
	}

	/// <summary>
	/// The island as a scene with levelled invasions holds it: an EnemyCampManager under the
	/// GameManager in place of the goblin camps, its two levels each an EnemyCampSpawner of the
	/// island's camp and tents (level 0 one camp, level 1 two).
	/// </summary>
	public static EnemyCampManager CampLevels()
	{
		GameObject.Find("GoblinCampSpawner").SetActive(false);
		GameObject go = Obj("EnemyCampManager", GameObject.Find("GameManager").transform);
		for (int i = 0; i < 2; i++)
		{
			EnemyCampSpawner spawner = Add<EnemyCampSpawner>(At(Obj("Level_" + i, go.transform), 0, 0, 0));
			spawner.center = prefab.camp;
			spawner.tentSmall = prefab.tents[0];
			spawner.tentBig = prefab.tents[1];
			spawner.numTents = 3;
			spawner.circleRadius = 5;
			spawner.standby = i + 1;
			spawner.countLimit = i + 1;
			spawner.radius = 100;
		}
		return Add<EnemyCampManager>(go);
	}
}
