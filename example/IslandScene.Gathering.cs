using UnityEngine;

/// <summary>
/// Gathering: a tree, rock, bush or grass set down where the player can reach it.
/// </summary>
public static partial class IslandScene
{
	/// <summary>
	/// A clone of the "Tree", "Rock", "Bush" or "Grass" template standing on the ground distance in
	/// front of the player, as ObjectSpawner sets them down.
	/// </summary>
	public static GameObject Resource(string name, float distance)
	{
		Transform player = GameObject.FindGameObjectWithTag("Player").transform;
		GameObject template = name == "Tree" ? prefab.tree : name == "Rock" ? prefab.rock : name == "Bush" ? prefab.bush : prefab.grass;
		Vector3 p = player.position + player.forward * distance;
		p.y = Terrain.activeTerrain.SampleHeight(p);
		return Object.Instantiate(template, p, Quaternion.identity);
	}
}
