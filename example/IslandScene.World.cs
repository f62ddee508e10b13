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
		NPC npc = Add<NPC>(go);
		npc.behaviour = global::Behaviour.Standing;
		go.SetActive(true);
		return npc;
	}
}
