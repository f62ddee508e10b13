using UnityEngine;

public static partial class IslandScene
{
	/// <summary>
	/// A villager who fights, standing on the ground at position, as a spawner would place one: NPC
	/// with NPCHealth (its health bar), NPCAudio, NPCAttack with its weapon, NPCRange, NPCAnimBreak and
	/// NPCByPlayerLevel. Its melee hit box ("Weapon", tag npcWeapon) comes in only while an attack
	/// plays; the gun and the bow shoot through Hits, so their states are attacks long enough for the
	/// shot to land.
	/// </summary>
	public static NPC Villager(string name, Vector3 position, Weapon weapon)
	{
		position.y = Terrain.activeTerrain.SampleHeight(position);
		GameObject go = At(Obj(name, null), position.x, position.y, position.z);
		go.SetActive(false);
		Animator anim = Add<Animator>(go);
		Add<AudioSource>(go);
		GameObject hitbox = Hitbox(go.transform, "Weapon", "npcWeapon", new Vector3(0.3f, 1, 0.9f));
		hitbox.SetActive(false);
		State(anim, "idle", "idle", 0);
		State(anim, "walk", "walk", 0);
		foreach (string state in new[] { "idleBreak", "sitDown", "sitUp", "win", "damaged", "parry", "block" })
		{
			State(anim, state, state, 1);
		}
		foreach (string attack in new[] { "sword_0", "sword_1", "sword_2", "shildBlow", "spear_0", "spear_1", "spear_2", "heavySword_0", "heavySword_1", "heavySword_2" })
		{
			UnityHost.SetAnimatorState(anim, attack, "attack", 1, hitbox);
		}
		State(anim, "gun", "attack", 2);
		State(anim, "bow", "attack", 2);
		State(anim, "die", "die", 1000);
		HealthBar("Canvas", go.transform, 2);

		Add<NPCHealth>(go);
		Add<NPCAudio>(go);
		Add<NPCAttack>(go).weapon = weapon;
		NPC npc = Add<NPC>(go);
		npc.behaviour = global::Behaviour.Walking;
		npc.swim = false;
		Add<NPCRange>(go).radius = 30;
		Add<NPCAnimBreak>(go).animName = "idleBreak";
		Add<NPCByPlayerLevel>(go);
		go.SetActive(true);
		return npc;
	}
}
