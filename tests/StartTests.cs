/*
 * Checks a fresh start after two simulated seconds. The player must stand grounded on the terrain
 * at level 1, the four quick slots must hold Axe, Pickaxe, Hoe and 10 Apples, and the sky's hour
 * must have moved on.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void NewGameStartsOnTheTerrainWithTheStartingItems()
	{
		Island.Start();
		Skyboxes skyboxes = Island.Find("Skyboxes").GetComponent<Skyboxes>();
		// The hour is read before running, so the last assertion shows the day clock advanced.
		float hour = skyboxes.hour;
		UnityHost.Run(2f);

		Island.NoExceptions();
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		Vector3 p = player.transform.position;
		// The player's height above the sampled terrain must fall between -0.1 and 0.5.
		Assert.InRange(p.y - Terrain.activeTerrain.SampleHeight(p), -0.1f, 0.5f);
		Assert.True(player.GetComponent<CharacterController>().isGrounded);
		Assert.Equal(1, PlayerHealth.level);
		Transform quick = Island.Find("UIs").GetComponent<InventoryController>().outsideButtons.transform;
		string[] names = { "Axe", "Pickaxe", "Hoe", "Apple" };
		for (int i = 0; i < 4; i++) Assert.Equal(names[i], quick.GetChild(i).GetChild(0).name);
		Assert.Equal(10, quick.GetChild(3).GetChild(0).GetComponent<ItemData>().number);
		Assert.True(skyboxes.hour > hour);
	}
}
