using UnityEngine;

public static partial class IslandScene
{
	/// <summary>
	/// The UI sounds UIAudio plays on "UIs": one clip per call, and one craft clip per craft type (the
	/// craft list's "wood", a campfire's "fire").
	/// </summary>
	static void UISounds()
	{
		UIAudio audio = GameObject.Find("UIs").GetComponent<UIAudio>();
		audio.okClip = Clip("OK");
		audio.cancelClip = Clip("Cancel");
		audio.openClip = Clip("Open");
		audio.closeClip = Clip("Close");
		audio.buyClip = Clip("Buy");
		audio.sellClip = Clip("Sell");
		audio.craftTypes = new[] { "wood", "fire" };
		audio.craftClips = new[] { Clip("CraftWood"), Clip("CraftFire") };
	}

	/// <summary>
	/// A lit campfire like the goblin camp's (its Crafter offers the fire's recipes) on the ground at
	/// distance in front of the player.
	/// </summary>
	public static GameObject PlaceCampfire(float distance)
	{
		Transform player = GameObject.FindGameObjectWithTag("Player").transform;
		Vector3 p = player.position + player.forward * distance;
		p.y = Terrain.activeTerrain.SampleHeight(p);
		GameObject campfire = Object.Instantiate(prefab.camp.transform.Find("Campfire").gameObject, p, Quaternion.identity);
		campfire.SetActive(true);
		return campfire;
	}
}
