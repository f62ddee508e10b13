using System.Linq;
using Fungus;
using UnityEngine;
using Xunit;

public class WorldTests
{
	static Transform Find(string name) { return Island.Find(name).transform; }
	static Transform Player { get { return GameObject.FindGameObjectWithTag("Player").transform; } }
	static Vector2 XZ(Vector3 v) { return new Vector2(v.x, v.z); }
	/// <summary>Axe selected and drawn, the player fells every tent of the camps.</summary>
	static void FellTents(Transform camps)
	{
		Island.Press(KeyCode.Z);
		UnityHost.Run(0.3f);
		Island.Press(KeyCode.M);
		UnityHost.Run(0.8f);
		foreach (EnemyTent tent in camps.GetComponentsInChildren<EnemyTent>())
		{
			Vector3 toTent = tent.transform.position - tent.transform.parent.position;
			toTent.y = 0;
			Vector3 p = tent.transform.position - toTent.normalized * 2;
			Player.position = new Vector3(p.x, Terrain.activeTerrain.SampleHeight(p), p.z);
			Player.rotation = Quaternion.LookRotation(toTent);
			for (int i = 0; i < 20 && tent.hp > 0; i++)
			{
				Island.Press(KeyCode.M);
				UnityHost.Run(1f);
			}
			Assert.True(tent.hp <= 0);
		}
	}

	[Fact]
	public void HousesDockAndBoatHousePlaceThemselvesAndTheStoryUnlocksHouses()
	{
		Island.Start();
		// East of the island a trial dock faces along the shore: it has to turn to face it.
		DockSpawner ds = Find("DockSpawner").GetComponent<DockSpawner>();
		ds.transform.position = new Vector3(920, 0, 500);
		Transform houses = Find("HouseSpawner");
		HouseSpawner hs = houses.GetComponent<HouseSpawner>();
		Assert.Equal(4, houses.childCount);
		foreach (Transform h in houses)
		{
			Assert.InRange(h.position.x - houses.position.x, -hs.radius, hs.radius);
			Assert.InRange(h.position.z - houses.position.z, -hs.radius, hs.radius);
			Assert.Equal(Terrain.activeTerrain.SampleHeight(h.position) + hs.offsetY, h.position.y, 2);
			Assert.All(houses.Cast<Transform>().Where(o => o != h), o => Assert.True(Vector2.Distance(XZ(o.position), XZ(h.position)) >= hs.distance));
		}
		Assert.True(Vector2.Distance(XZ(Player.position), XZ(houses.Find("Home").TransformPoint(0, 5, 4))) < 0.5f);
		Assert.Equal(new[] { true, false, false, false }, houses.Cast<Transform>().Select(h => h.gameObject.activeSelf));

		Flowchart story = Find("Flowchart_Island").GetComponent<Flowchart>();
		for (int i = 1; i <= 3; i++)
		{
			story.SetFloatVariable("Var", 1 + 4 * i);
			UnityHost.Run(1.1f);
			Assert.Equal(i + 1, houses.Cast<Transform>().Count(h => h.gameObject.activeSelf));
		}
		// Unlocked houses show without their pin; the Blacksmith's villager goes to the player's home.
		Transform pins = Find("UIs").Find("MapUI/Pins");
		Assert.True(pins.Find("Home").gameObject.activeSelf);
		Assert.False(pins.Find("Blacksmith").gameObject.activeSelf);
		NPCInOrOut smith = houses.Find("Blacksmith").GetComponent<NPCInOrOut>();
		UnityHost.Run(60f);
		Assert.Equal(2.2f, smith.mode);
		Assert.True(Vector3.Distance(smith.npc.transform.position, houses.Find("Home/HomeFront").position) < 1);

		Transform dock = ds.transform.GetChild(0);
		Assert.Equal("dock", dock.tag);
		RaycastHit hit;
		Assert.True(Physics.Raycast(new Ray(dock.position, dock.forward), out hit, 6, LayerMask.GetMask("Terrain")));
		Transform boatHouse = Find("BoatHouseSpawner").Find("Boat House");
		Assert.True(boatHouse.gameObject.activeInHierarchy);
		Assert.InRange(Vector2.Distance(XZ(boatHouse.position), XZ(ds.firstDock)), 0, 40);
		Transform boat = boatHouse.Find("Boat");
		Assert.Equal(4.5f, Vector2.Distance(XZ(boat.position), XZ(boatHouse.position)), 2);
		Assert.Equal(Terrain.activeTerrain.SampleHeight(boat.position) - 0.5f, boat.position.y, 2);
		Island.NoExceptions();
	}

	[Fact]
	public void SpawnersPutBackWhatTheySaved()
	{
		Island.Start();
		Find("GoblinCampSpawner").GetComponent<GoblinCampManager>().StartEnemyInvasion();
		UnityHost.Run(10f);
		Transform[] spawners = { Find("HouseSpawner"), Find("DockSpawner"), Find("BoatHouseSpawner"), Find("GoblinCampSpawner") };
		string[] saved = { spawners[0].GetComponent<HouseSpawner>().SaveToJson(), spawners[1].GetComponent<DockSpawner>().SaveToJson(),
			spawners[2].GetComponent<BoatHouseSpawner>().SaveToJson(), spawners[3].GetComponent<GoblinCampSpawner>().SaveToJson() };
		Vector3[][] placed = spawners.Select(s => s.Cast<Transform>().Select(c => c.position).ToArray()).ToArray();
		foreach (Transform s in spawners) foreach (Transform c in s) c.position += new Vector3(3, 0, 3);

		// As GameManager.LoadData hands a save to the spawners.
		HouseSpawner.jsonData = saved[0];
		DockSpawner.jsonData = saved[1];
		BoatHouseSpawner.jsonData = saved[2];
		GoblinCampSpawner.jsonData = saved[3];
		UnityHost.Run(1f);

		foreach (int i in new[] { 0, 1, 2, 3 })
		{
			Transform s = Find(spawners[i].name);
			Assert.Equal(placed[i].Length, s.childCount);
			for (int c = 0; c < placed[i].Length; c++) Assert.True(Vector3.Distance(placed[i][c], s.GetChild(c).position) < 0.01f);
		}
		Island.NoExceptions();

		// Loaded into a new game before its dock is placed, the saved dock stays the only one, the
		// boat house is placed by it, and the invasion's camps get their tents back on the ring.
		Island.Start();
		DockSpawner.jsonData = saved[1];
		GoblinCampSpawner.jsonData = saved[3];
		UnityHost.Run(5f);
		Transform docks = Find("DockSpawner");
		Assert.Equal(1, docks.childCount);
		Assert.True(Vector3.Distance(placed[1][0], docks.GetChild(0).position) < 0.01f);
		Assert.Equal(1, Find("BoatHouseSpawner").childCount);
		Assert.All(Find("GoblinCampSpawner").GetComponentsInChildren<EnemyTent>(), t => Assert.Equal(5, Vector2.Distance(XZ(t.transform.position), XZ(t.transform.parent.position)), 2));
		Island.NoExceptions();
	}

	[Fact]
	public void InvasionCampFallsWithItsTentsFreesItsCaptivesAndIsCleared()
	{
		Island.Start();
		Transform camps = Find("GoblinCampSpawner");
		GoblinCampManager manager = camps.GetComponent<GoblinCampManager>();
		Find("GoblinFieldSpawner").gameObject.SetActive(false); // the invasion's field goblins would kill the busy player
		// The bird's flowchart starts the invasion.
		manager.StartEnemyInvasion();
		UnityHost.Run(1f);
		Assert.Equal(2, camps.childCount);
		// Captives in the last camp, which falls while the player is near (OutOfPlayer takes them away
		// beyond 60 units).
		Transform held = camps.GetChild(1).GetComponentInChildren<EnemyTent>().transform;
		NPC[] captives = { IslandScene.Captive(held), IslandScene.Captive(held) };

		FellTents(camps);
		// Fallen tents go after 5 s; each camp looks for its tents every 3 s.
		UnityHost.Run(9f);
		Assert.Equal(2, manager.destroyedCamps);
		Assert.Equal(2, Find("BirdFriend").GetComponentInChildren<Flowchart>().GetIntegerVariable("camps"));
		Assert.All(captives, c => Assert.True(c.transform.parent == null && c.GetComponent<OutOfPlayer>().enabled && c.GetComponent<NPCHealth>().hp > 0));

		// The camps are gone 10 s later: the invasion is clear and waits for the bird, whose flowchart ends it.
		UnityHost.Run(10f);
		Assert.Equal(0, camps.childCount);
		Assert.True(manager.waitForBird);
		manager.EndEnemyInvasion();
		Assert.False(manager.invasion);
		Assert.Equal(1, manager.clearedInvasions);
		Island.NoExceptions();
	}

	[Fact]
	public void ALevelledInvasionClearsWhenItsCampFallsAndTheBirdEndsIt()
	{
		Island.Start();
		EnemyCampManager manager = IslandScene.CampLevels();
		UnityHost.Step();
		manager.ActivateLevel(0); // as the bird's flowchart would
		UnityHost.Run(1f);
		Transform level = manager.transform.GetChild(0);
		Assert.Equal(1, level.childCount);
		Assert.Equal(3, level.GetComponentsInChildren<EnemyTent>().Length);
		Assert.True(Find("UIs").GetComponent<MapController>().GetPinExists(level.GetChild(0)));

		FellTents(level);
		// Fallen tents go after 5 s, the camp looks for them every 3 s and is removed 10 s later.
		UnityHost.Run(20f);
		Assert.Equal(0, level.childCount);
		Assert.True(manager.waitForBird);
		Assert.True(Find("BirdFriend").GetComponent<BirdFriend>().chase);
		manager.ClearEnemyInvasion();
		Assert.False(manager.invasion);
		Assert.False(level.gameObject.activeSelf);
		Island.NoExceptions();

		// Saved as level 1 begins (one camp up, one to come) and loaded into a new game: the camp
		// is back in place and both camps have pins.
		manager.ActivateLevel(1);
		UnityHost.Run(0.15f);
		level = manager.transform.GetChild(1);
		Assert.Equal(1, level.childCount);
		Vector3 camp = level.GetChild(0).position;
		string json = manager.SaveToJson();
		Island.Start();
		manager = IslandScene.CampLevels();
		UnityHost.Step();
		EnemyCampManager.jsonData = json;
		UnityHost.Run(1f);
		level = manager.transform.GetChild(1);
		Assert.Equal(2, level.childCount);
		Assert.True(Vector3.Distance(camp, level.GetChild(0).position) < 0.01f);
		Assert.All(level.Cast<Transform>(), c => Assert.True(Find("UIs").GetComponent<MapController>().GetPinExists(c)));
		Island.NoExceptions();
	}
}
