/*
 * Runs the cycle of goblin invasions and tells the bird companion the current phase through SetVar
 * and ChaseOn. In peace, timer counts up to neutralSeconds and then sets waitForBird.
 * StartEnemyInvasion sets invasion and sizes the next wave on the GoblinCampSpawner on the same
 * object. During an invasion, IsClear waits for that spawner's standby and child count to both
 * reach zero. EndEnemyInvasion counts the clear and picks a new peace of 10 to 15 minutes.
 */
using UnityEngine;

public class GoblinCampManager : MonoBehaviour {
    /// <summary>
    /// EndEnemyInvasion replaces this with a value from 600 to 900 seconds.
    /// </summary>
    public float neutralSeconds = 10f;

    [Header("Crucial Variables")]
    public bool waitForBird;
    public bool invasion;
    public float timer;

    [Header("Camps in Playing data")]
    public int destroyedCamps;
    public int clearedInvasions;

    GoblinCampSpawner spawner;
    PlayerHealth ph;
    BirdFriend bf;
    Hits hits;

    /// <summary>
    /// Start is called before the first frame update
    /// </summary>
    void Start() {
        spawner = GetComponent<GoblinCampSpawner>();
        ph = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerHealth>();
        bf = GameObject.FindGameObjectWithTag("birdFriend").GetComponent<BirdFriend>();
        hits = GameObject.Find("Hits").GetComponent<Hits>();
    }

    private void FixedUpdate() {
        // Phase 0: peace, with the timer running.
        if (!invasion && !waitForBird) {
            bf.SetVar(0);
            timer += Time.deltaTime;            
            
            if (timer > neutralSeconds) {
                timer = 0;
                waitForBird = true;
            }
        }

        if(!invasion && waitForBird) {
            bf.SetVar(1);
        }

        if (invasion) {
            bf.SetVar(2);

            // A clear sets phase 3 and waitForBird but leaves invasion true; only EndEnemyInvasion
            // sets invasion back to false.
            if (IsClear()) {
                waitForBird = true;
                bf.SetVar(3);
            }
        }

        if(waitForBird) {
            bf.ChaseOn(true);
        }
        else {
            bf.ChaseOn(false);
        }
    }

    public void StartEnemyInvasion() {
        invasion = true;
        waitForBird = false;
        hits.CenterTextUI("Confirmed Enemy Invasion", string.Empty);

        // The camp count, tent count and tent types are all written to the spawner before its
        // FixedUpdate starts placing camps.
        SetNumCamps();
        SetNumTents();
        SetActiveTents();
    }

    void SetNumCamps() {
        // Example: 0 clears gives 2 camps; 3 clears gives 5 plus a random 0–2.
        spawner.standby = clearedInvasions + 2;

        if (clearedInvasions >= 1) {
            int rand = Random.Range(0, 3);
            spawner.standby += rand;
        }
    }

    void SetNumTents() {
        // Examples: 0 or 1 clears gives 3 tents, 2 gives 4, 4 gives 6 plus 0–2; any result is
        // capped at 10.
        if (clearedInvasions <= 1) {
            spawner.numTents = 3;
        }
        else {
            spawner.numTents = clearedInvasions + 2;

            if (clearedInvasions > 2) {
                int rand = Random.Range(0, 3);
                spawner.numTents += rand;
            }
        }

        if (spawner.numTents > 10)
            spawner.numTents = 10;
    }

    void SetActiveTents() {
        // Indexes up to 4 are written, so activeTents must hold at least five entries; slot 0 is
        // always enabled and later slots unlock by clears and player level.
        for (int i = 0; i < spawner.activeTents.Length; i++) {
            spawner.activeTents[i] = false;
        }
        
        spawner.activeTents[0] = true;

        if (clearedInvasions >= 1) spawner.activeTents[1] = true;
        if (clearedInvasions >= 2) spawner.activeTents[2] = true;

        if (PlayerHealth.level >= 10) spawner.activeTents[3] = true;
        if (PlayerHealth.level >= 15) spawner.activeTents[4] = true;
    }

    bool IsClear() {
        bool clear =false;
        
        // Children here are the camp centers the spawner parents to this shared transform.
        if(spawner.standby == 0 && transform.childCount == 0) {
            clear = true;
        }
        
        return clear;
    }

    public void EndEnemyInvasion() {
        timer = 0;
        invasion = false;
        waitForBird = false;
        hits.CenterTextUI("Cleared Enemy Invasion", string.Empty);

        clearedInvasions += 1;
        SetIntsToBirdFriend();

        // Int Range excludes 16, so the next peace lasts 10 to 15 whole minutes (600–900 s).
        int rand = Random.Range(10, 16);
        neutralSeconds = 60 * rand;
    }

    /// <summary>
    /// Pushes both counters to the bird under the keys "camps" and "invasions".
    /// </summary>
    public void SetIntsToBirdFriend() {
        bf.SetInt("camps", destroyedCamps);
        bf.SetInt("invasions", clearedInvasions);
    }
}
