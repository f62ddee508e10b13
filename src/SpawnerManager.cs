using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the animal, wolf and goblin spawners off while the PlayerUI canvas is disabled, and on
/// while it is enabled.
/// </summary>
public class SpawnerManager : MonoBehaviour {

    private Canvas playerUI;
    private GameObject animalSpawner;
    private GameObject wolfSpawner;
    private GameObject goblinSpawner;
    private bool active = true;

    private void Start() {
        playerUI = GameObject.Find("PlayerUI").GetComponent<Canvas>();
        animalSpawner = GameObject.Find("AnimalSpawner");
        wolfSpawner = GameObject.Find("WolfSpawner");
        goblinSpawner = GameObject.Find("GoblinFieldSpawner");
    }

    private void FixedUpdate() {
        // With hp at 0 or below, hiding the UI leaves spawners running. active starts true, as the
        // spawners are found active, so the first step with the UI disabled turns them off.
        if (!playerUI.enabled && active && PlayerHealth.hp > 0) {
            ActivateEnemySpawners(false);
        }
        else if (playerUI.enabled && !active) {
            ActivateEnemySpawners(true);
        }
    }

    private void ActivateEnemySpawners(bool b) {
        active = b;
        animalSpawner.SetActive(b);
        wolfSpawner.SetActive(b);
        goblinSpawner.SetActive(b);
    }
}
