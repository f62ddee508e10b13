/// <summary>
/// The weapon an NPC fights with; NPCAttack picks its attacks by it.
/// </summary>
public enum Weapon
{
	Gun, Bow, Spear, HeavySword, Sword
}
