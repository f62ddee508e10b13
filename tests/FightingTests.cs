/*
 * Exercises combat on the island scene through the test host. Each test gets a fresh scene from
 * Island.Start, drives it with key presses, UI taps or placed enemies, and advances time with
 * UnityHost.Run and Step. It then asserts on the game's static state (PlayerHealth hp, mp, level,
 * exp) and on the HUD widgets that mirror it. DrawAxe and RunUntil are the shared helpers: one
 * readies the axe for an attack, the other steps frames until a condition holds or a time limit
 * passes.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Attacking, damage, levels and death, and the enemies.</summary>
public class FightingTests
{
	/// <summary>
	/// Looked up by tag on every call, so it returns whichever player the current scene holds.
	/// </summary>
	static GameObject Player() { return GameObject.FindGameObjectWithTag("Player"); }

	/// <summary>Z selects the axe's slot and M draws it.</summary>
	static void DrawAxe()
	{
		// The first wait lets the new scene run before Z, and the last lets the draw finish, so a
		// caller's next M press attacks instead of drawing.
		UnityHost.Run(0.5f);
		Island.Press(KeyCode.Z);
		UnityHost.Run(0.3f);
		Island.Press(KeyCode.M);
		UnityHost.Run(0.6f);
	}

	/// <summary>
	/// Steps one frame at a time, adding each frame's Time.deltaTime to a local clock. done() is
	/// checked once more after the loop, so a condition met on the very last step still counts.
	/// </summary>
	static bool RunUntil(System.Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += Time.deltaTime) UnityHost.Step();
		return done();
	}

	[Fact]
	public void ASlotTapDrawsTheWeaponAndTheNextActionAttacks()
	{
		Island.Start();
		PlayerAttack attack = Player().GetComponent<PlayerAttack>();
		Animator anim = Player().GetComponent<Animator>();
		UnityHost.Run(0.5f);
		// Tapping the first outside quick slot and then the action button only draws the weapon,
		// so PlayerAttack.attack must still be false.
		Island.Tap(Island.Find("OutsideButtons").transform.GetChild(0).gameObject);
		Island.Tap(Island.Find("ActionButton"));
		UnityHost.Run(0.6f);
		Assert.Equal("Axe", attack.currentWeapon);
		Assert.True(Player().transform.Find("X-WeaponTrail/PlayerWeapons/Axe").gameObject.activeSelf);
		Assert.False(PlayerAttack.attack);

		// The attack state starts on the press, but mp still reads 100 right after it and 95 only
		// once a second has run.
		Island.Press(KeyCode.M);
		Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsTag("attack"));
		Assert.True(PlayerAttack.attack);
		Assert.Equal(100, PlayerHealth.mp);
		UnityHost.Run(1f);
		Assert.Equal(95, PlayerHealth.mp);
		Island.NoExceptions();
	}

	[Fact]
	public void APressDuringTheCooldownQueuesACombo()
	{
		Island.Start();
		DrawAxe();
		Island.Press(KeyCode.M);
		UnityHost.Run(0.25f);
		// This second press comes 0.25 s into the first swing and sets the animator's combo flag;
		// mp after the combo still reads 95.
		Island.Press(KeyCode.M);
		Assert.True(Player().GetComponent<Animator>().GetBool("combo"));
		UnityHost.Run(1.5f);
		Assert.Equal(95, PlayerHealth.mp);
	}

	[Fact]
	public void EnemyHitsLowerHpAndDeathFadesOutToTheTitle()
	{
		Island.Start();
		// The warrior starts close to the player, so after 2 s hp must be hit but not yet zero,
		// and the slider and "hp/100" text must match it.
		IslandScene.PlaceEnemy("RatkinWarrior", 1.5f);
		UnityHost.Run(2f);
		Assert.InRange(PlayerHealth.hp, 1, 99);
		Assert.Equal(PlayerHealth.hp, Island.Find("HpSlider").GetComponent<Slider>().value);
		Assert.Equal(PlayerHealth.hp + "/100", Island.Find("HpText").GetComponent<Text>().text);

		Assert.True(RunUntil(() => PlayerHealth.hp <= 0, 20));
		UnityHost.Run(0.1f);
		Assert.True(Player().GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("die"));
		// The fade is fully opaque while build index 1 is still active, and after another 5 s the
		// active scene is index 0.
		UnityHost.Run(5.5f);
		Assert.Equal(1f, ScreenFade.alpha);
		Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
		UnityHost.Run(5f);
		Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
		Island.NoExceptions();
	}

	[Fact]
	public void ADisabledEnemyWeaponDoesNoDamage()
	{
		Island.Start();
		UnityHost.Run(1f);
		// A bare trigger tagged enemyWeapon carries an EnemyAttack one unit above the player; with
		// disable set, it deals no damage even though attack is true.
		GameObject weapon = new GameObject("Weapon", typeof(BoxCollider));
		weapon.tag = "enemyWeapon";
		weapon.GetComponent<BoxCollider>().isTrigger = true;
		EnemyAttack enemy = weapon.AddComponent<EnemyAttack>();
		enemy.attack = true;
		enemy.disable = true;
		enemy.value = 30;
		weapon.transform.position = Player().transform.position + Vector3.up;
		UnityHost.Run(0.1f);
		Assert.Equal(100, PlayerHealth.hp);

		enemy.disable = false;
		// Deactivating and reactivating the object makes the overlap begin anew, so the trigger
		// contact is reported again, now with disable off.
		weapon.SetActive(false);
		UnityHost.Step();
		weapon.SetActive(true);
		UnityHost.Run(0.1f);
		Assert.True(PlayerHealth.hp < 100);
	}

	[Fact]
	public void TheLevelRisesAtTheExpThreshold()
	{
		Island.Start();
		PlayerHealth health = Player().GetComponent<PlayerHealth>();
		// 99 exp stays at level 1. Another 6 makes 105, which passes the level-1 threshold of 100:
		// the level becomes 2 with 105 − 100 = 5 carried over, and max hp, hp and the exp slider's
		// maximum all become 105.
		health.AddExp(99);
		Assert.Equal(1, PlayerHealth.level);
		Assert.Equal(99, Island.Find("ExpSlider").GetComponent<Slider>().value);
		health.AddExp(6);
		Assert.Equal(2, PlayerHealth.level);
		Assert.Equal(5, PlayerHealth.exp);
		Assert.Equal(105, PlayerHealth.maxHp);
		Assert.Equal(105, PlayerHealth.hp);
		Assert.Equal(105, Island.Find("ExpSlider").GetComponent<Slider>().maxValue);
		Assert.Equal("Lv2", Island.Find("LevelText").GetComponent<Text>().text);
		Assert.Equal("105/105", Island.Find("HpText").GetComponent<Text>().text);
	}

	[Fact]
	public void AMeleeEnemyChasesAttacksAndDiesToTheAxePayingExpAndLoot()
	{
		Island.Start();
		GameObject enemy = IslandScene.PlaceEnemy("RatkinWarrior", 8);
		EnemyHealth health = enemy.GetComponent<EnemyHealth>();
		DrawAxe();
		// The warrior starts 8 units out and must close to within 2 units in 5 s, then land a hit
		// within 3 s.
		Assert.True(RunUntil(() => Vector3.Distance(enemy.transform.position, Player().transform.position) < 2, 5));
		Assert.True(RunUntil(() => PlayerHealth.hp < 100, 3));

		// The loop allows up to eight swings, one a second, and stops as soon as the enemy's hp
		// reaches zero. The kill must pay 20 exp and enable the enemy's ItemObject.
		for (int i = 0; i < 8 && health.hp > 0; i++)
		{
			Island.Press(KeyCode.M);
			UnityHost.Run(1f);
		}
		Assert.True(health.hp <= 0);
		Assert.Equal(20, PlayerHealth.exp);
		Assert.True(enemy.GetComponent<ItemObject>().enabled);
		Island.NoExceptions();
	}

	[Fact]
	public void TheGunnerShootsThePlayerDeadWithoutLiftingHimAndWins()
	{
		Island.Start();
		UnityHost.Run(0.5f);
		GameObject gunner = IslandScene.PlaceEnemy("RatkinGunner", 6);
		float y = Player().transform.position.y;
		// On every frame until death or 10 s, the player's height must stay within 0.1 of where it
		// started. Then hp must be exactly 0, and the gunner must reach its win state with its
		// NavMeshAgent turned off.
		for (float t = 0; t < 10 && PlayerHealth.hp > 0; t += Time.deltaTime)
		{
			UnityHost.Step();
			Assert.True(Player().transform.position.y < y + 0.1f);
		}
		Assert.Equal(0, PlayerHealth.hp);
		Animator anim = gunner.GetComponent<Animator>();
		Assert.True(RunUntil(() => anim.GetCurrentAnimatorStateInfo(0).IsName("win"), 4));
		Assert.False(gunner.GetComponent<NavMeshAgent>().enabled);
		Island.NoExceptions();
	}
}
