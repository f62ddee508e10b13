using UnityEngine;

/// <summary>
/// On an enemy's root: the enemy sets attack and value when it strikes, and PlayerHealth reads
/// them when one of the enemy's weapon colliders touches the player. A dead enemy's weapons are
/// disabled. A living boar's Win is started from here once the player is dead.
/// </summary>
public class EnemyAttack : MonoBehaviour
{
	public bool attack;
	public bool disable;
	public float value;

	EnemyHealth enemyHealth;
	AnimalHealth animalHealth;
	Boar boar;

	void Start()
	{
		enemyHealth = GetComponent<EnemyHealth>();
		animalHealth = GetComponent<AnimalHealth>();
		boar = GetComponent<Boar>();
	}

	void Update()
	{
		if (enemyHealth != null)
		{
			disable = enemyHealth.hp <= 0;
		}
		else if (animalHealth != null)
		{
			disable = animalHealth.hp <= 0;
		}

		// The boar has no check of its own; Win runs its body once.
		if (boar != null && !disable && PlayerHealth.hp <= 0)
		{
			boar.StartCoroutine("Win");
		}
	}
}
