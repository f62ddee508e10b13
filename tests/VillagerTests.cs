/*
 * Tests of villager behaviour and the bird friend. Villagers fight and die, and only a kill by the
 * player pays exp. A villager appears and follows its routine only while the player is near its
 * house. The bird drops a reward chest of a given level and chases the player when waited for.
 * Villagers are made with IslandScene.Villager, the player is moved with Teleport, and
 * frame-by-frame loops with step caps wait for animation states.
 */
using UnityEngine;
using Xunit;

/// <summary>Villagers live and fight; the bird friend and its chest.</summary>
public class VillagerTests
{
	/// <summary>
	/// The player is found by tag on each use, not cached.
	/// </summary>
	static Transform Player { get { return GameObject.FindGameObjectWithTag("Player").transform; } }

	static void Teleport(Vector3 p)
	{
		CharacterController cc = Player.GetComponent<CharacterController>();
		// The CharacterController is switched off while the position is set, since an enabled one
		// can override a direct change to the transform.
		cc.enabled = false;
		Player.position = p;
		cc.enabled = true;
	}

	[Fact]
	public void AVillagerKillsItsTargetAndOnlyThePlayersKillPaysExp()
	{
		Island.Start();
		Vector3 c = IslandScene.Center + new Vector3(0, 0, 30);
		NPC guard = IslandScene.Villager("Guard", c, Weapon.Sword);
		NPCHealth thief = IslandScene.Villager("Thief", c + new Vector3(0, 0, 2), Weapon.Sword).GetComponent<NPCHealth>();
		thief.damagedByNPC = true;
		thief.hp = 40;
		guard.target = thief.transform;
		guard.combat = true;
		// After 10 seconds of combat the thief must be dead with its die animation playing, the
		// guard's target must be cleared, and no exp paid.
		UnityHost.Run(10f);

		Assert.True(thief.hp <= 0);
		Assert.True(thief.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsTag("die"));
		// Unity's == makes a destroyed target compare equal to null.
		Assert.True(guard.target == null);
		Assert.Equal(0f, PlayerHealth.exp);

		// The player's axe swing kills a villager standing in front: its exp is paid.
		NPCHealth bandit = IslandScene.Villager("Bandit", Player.position + Player.forward * 1.2f, Weapon.Sword).GetComponent<NPCHealth>();
		// A standing bandit stays 1.2 units in front, so the swing reaches it. Its 5 hp die to the
		// swing, and its 30 exp is paid.
		bandit.GetComponent<NPC>().behaviour = global::Behaviour.Standing;
		bandit.hp = 5;
		bandit.exp = 30;
		Island.Press(KeyCode.Z);
		UnityHost.Run(0.3f);
		Island.Press(KeyCode.M);
		UnityHost.Run(0.6f);
		Island.Press(KeyCode.M);
		UnityHost.Run(2f);
		Assert.True(bandit.hp <= 0);
		Assert.Equal(30f, PlayerHealth.exp);

		// A bomb on the corpse pays no exp again; one on a villager that never dies leaves it 1 hp.
		NPCHealth keeper = IslandScene.Villager("Keeper", c + new Vector3(6, 0, 0), Weapon.Sword).GetComponent<NPCHealth>();
		// With neverDie set, a bomb leaves the keeper at 1 hp, and the bomb on the dead bandit
		// adds no exp.
		keeper.neverDie = true;
		keeper.hp = 40;
		UnityHost.Run(1f);
		Teleport(Player.position - Player.forward * 5);
		Hits hits = GameObject.Find("Hits").GetComponent<Hits>();
		hits.Bomb(bandit.transform.position + Vector3.up, Quaternion.identity);
		hits.Bomb(keeper.transform.position + Vector3.up, Quaternion.identity);
		UnityHost.Run(2f);
		Assert.Equal(30f, PlayerHealth.exp);
		Assert.Equal(1f, keeper.hp);

		// A gunner stands still while it shoots; its target cleared before the shot, it fires none.
		NPC gunner = IslandScene.Villager("Gunner", c + new Vector3(-10, 0, 0), Weapon.Gun);
		NPC mark = IslandScene.Villager("Mark", c + new Vector3(-10, 0, 9), Weapon.Sword);
		mark.behaviour = global::Behaviour.Standing;
		gunner.target = mark.transform;
		gunner.combat = true;
		Animator shooting = gunner.GetComponent<Animator>();
		// The loops stop after 300 steps so they cannot run forever. The first waits until the gun
		// state starts, and then the gunner must stay within 0.01 of its spot for 1.9 seconds.
		for (int j = 0; j < 300 && !shooting.GetCurrentAnimatorStateInfo(0).IsName("gun"); j++) UnityHost.Step();
		Vector3 at = gunner.transform.position;
		UnityHost.Run(1.9f);
		Assert.True(Vector3.Distance(at, gunner.transform.position) < 0.01f);
		// Waits out the current shot and on into the next one, then clears the target while that
		// shot is under way.
		for (int j = 0; j < 300 && shooting.GetCurrentAnimatorStateInfo(0).IsName("gun"); j++) UnityHost.Step();
		for (int j = 0; j < 300 && !shooting.GetCurrentAnimatorStateInfo(0).IsName("gun"); j++) UnityHost.Step();
		gunner.SetTargetNull();
		UnityHost.Run(2f);
		Island.NoExceptions();
	}

	[Fact]
	public void AVillagerShowsAndWalksItsRoutineOnlyWhileThePlayerIsNearItsHouse()
	{
		Island.Start();
		UnityHost.Run(1f);
		Transform houses = GameObject.Find("HouseSpawner").transform;
		houses.GetComponent<HouseManager>().SetActivity("Alchemy", 2);
		Transform house = houses.Find("Alchemy");
		NPC villager = house.GetComponent<NPCInOrOut>().npc;
		house.GetComponent<NPCInOrOut>().goToPlayerHome = false; // a trip to the player's home leaves the house's area
		UnityHost.Run(1f);
		// The player starts far from the Alchemy house, so its villager stays hidden.
		Assert.False(villager.gameObject.activeSelf);

		// Three units in front of the house, the villager appears and has moved after 10 seconds.
		// Thirty units away, it hides again.
		Teleport(house.position + house.forward * 3);
		UnityHost.Run(1f);
		Assert.True(villager.gameObject.activeSelf);
		Vector3 p = villager.transform.position;
		UnityHost.Run(10f);
		Assert.NotEqual(p, villager.transform.position);

		Teleport(house.position + house.forward * 30);
		UnityHost.Run(1f);
		Assert.False(villager.gameObject.activeSelf);

		// Inside, a sitting villager stands up once before it leaves, and a spot's clip plays only there.
		NPCNonNav nonNav = villager.GetComponent<NPCNonNav>();
		Animator anim = villager.GetComponent<Animator>();
		nonNav.animNames = new[] { "sitting", "idle" };
		Teleport(house.position + house.forward * 3);
		UnityHost.Run(1f);
		house.GetComponent<NPCInOrOut>().SetMode(0);
		int sits = 0;
		// Counts entries into the sitDown state, not frames spent in it, and stops once it has sat
		// and is moving to index 1, or after 1000 steps. Exactly one entry must be counted.
		for (int i = 0; i < 1000 && !(sits > 0 && nonNav.index == 1 && nonNav.moving); i++)
		{
			bool sitting = anim.GetCurrentAnimatorStateInfo(0).IsName("sitDown");
			UnityHost.Step();
			if (!sitting && anim.GetCurrentAnimatorStateInfo(0).IsName("sitDown")) sits++;
		}
		Assert.Equal(1, sits);
		nonNav.animNames = new[] { "idle", "win" };
		nonNav.animLoops = new[] { 1, 2 };
		nonNav.speed = 0.5f;
		// Over 1500 steps, the villager must never be moving while in the win state.
		for (int i = 0; i < 1500; i++)
		{
			UnityHost.Step();
			Assert.False(nonNav.moving && anim.GetCurrentAnimatorStateInfo(0).IsName("win"));
		}
		Island.NoExceptions();
	}

	[Fact]
	public void TheBirdsChestKeepsItsLevelAndGivesItsReward()
	{
		Island.Start();
		UnityHost.Run(1f);
		BirdFriend bird = GameObject.FindGameObjectWithTag("birdFriend").GetComponent<BirdFriend>();
		Assert.True(GameObject.Find("UIs").GetComponent<MapController>().GetPinExists(bird.transform));

		// Strolling, it stands still while it plays an idle clip.
		Transform b = bird.transform;
		Animation clips = bird.GetComponent<Animation>();
		for (int i = 0; i < 200; i++)
		{
			bool idle = clips.IsPlaying("idle1") || clips.IsPlaying("idle2") || clips.IsPlaying("idle3");
			Vector3 p = b.position;
			UnityHost.Step();
			// Only x and z must stay the same during an idle clip; y may still change.
			Assert.True(!idle || p.x == b.position.x && p.z == b.position.z);
		}
		// Steps until the bird is 1 unit above the terrain, or at most 1000 steps.
		for (int i = 0; i < 1000 && b.position.y < Terrain.activeTerrain.SampleHeight(b.position) + 1; i++) UnityHost.Step(); // it takes off
		bird.DropChest(3);
		UnityHost.Run(2f); // the chest falls to the ground
		TreasureChest chest = GameObject.Find("RewardedChest(Clone)").GetComponent<TreasureChest>();
		// The chest keeps the level it was dropped with.
		Assert.Equal(3, chest.level);
		Vector3 beside = chest.transform.position + chest.transform.right;
		Teleport(new Vector3(beside.x, Terrain.activeTerrain.SampleHeight(beside), beside.z));
		UnityHost.Run(0.2f);
		UnityHost.SetButton("Jump", true);
		UnityHost.Step();
		UnityHost.SetButton("Jump", false);
		UnityHost.Run(3f);
		// A level-3 chest pays 300 golds and 3 × 3 = 9 Apples on top of the 10 starting ones, and
		// the chest is destroyed afterwards.
		Assert.Equal(300, InventoryController.golds);
		Transform apples = GameObject.Find("UIs").GetComponent<InventoryController>().outsideButtons.transform.GetChild(3);
		Assert.Equal(10 + 3 * 3, apples.GetChild(0).GetComponent<ItemData>().number);
		Assert.True(chest == null);

		// Waiting to be met (GoblinCampManager), it chases the player.
		Teleport(Player.position + new Vector3(40, 0, 0));
		float d = Vector3.Distance(bird.transform.position, Player.position);
		Object.FindObjectOfType<GoblinCampManager>().waitForBird = true;
		UnityHost.Run(5f);
		Assert.True(Vector3.Distance(bird.transform.position, Player.position) < d - 5);
		Island.NoExceptions();
	}
}
