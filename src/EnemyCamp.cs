/*
 * Watches one enemy camp and dismantles it once no active EnemyTent is left beneath it: every 3
 * seconds while the campfire is active the tents are counted, and at zero the camp is torn down a
 * single time.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EnemyCamp : MonoBehaviour
{
	Transform campfire;
	MapController mc;
	Hits hits;
	float timer;
	bool destroyed;

	GoblinCampManager manager;

	void Start()
	{
		campfire = transform.Find ("Campfire");
		mc = GameObject.Find ("UIs").GetComponent<MapController> ();
		hits = GameObject.Find ("Hits").GetComponent<Hits> ();
		manager = GetComponentInParent<GoblinCampManager> ();
	}

	void FixedUpdate()
	{
		
		if (campfire.gameObject.activeSelf && !destroyed) {
			timer += Time.deltaTime;

			if (timer > 3) {

				timer = 0;
				// This overload skips inactive objects, so an inactive tent counts as gone.
				if (GetComponentsInChildren<EnemyTent> ().Length < 1) {
					destroyed = true;
					DestroyEnemyCamp ();
				}
			}

		}

	}

	public void DestroyEnemyCamp()
	{
		mc.RemovePin (transform);

		for (int i = 0; i < campfire.childCount; i++) {
			campfire.GetChild(i).gameObject.SetActive(false);
		}
		campfire.GetComponent<Crafter> ().enabled = false;

		NPC[] npcs = GetComponentsInChildren<NPC>();
		GameManager gm = GetComponentInParent<GameManager> ();
		for(int i=0; i<npcs.Length; i++)
		{
			npcs[i].GetComponent<OutOfPlayer> ().enabled = true;
			// Moving the NPCs out first keeps them alive when this object is destroyed 10 seconds
			// later.
			npcs[i].transform.parent = gm.transform.parent;
		}

		hits.CenterTextUI ("Destroyed Enemy Camp", string.Empty);

		// Only a goblin camp counts itself; EnemyCampManager's levels count their spawners' children.
		if (manager != null) {
			manager.destroyedCamps++;
			manager.SetIntsToBirdFriend ();
		}

		
		Destroy (gameObject, 10);
	}
}
