/*
 * Sets the TargetSpawner's spawnRatePercent each physics step from the GoblinCampManager's
 * invasion state and, depending on mode, from the Skyboxes hour. Outside an invasion the rate is
 * 0. Noon and Midnight modes raise the rate toward their peak hour and lower it after, with 5 in
 * the other half of the day. AllDayLong climbs from 0 to 100 as the invasion goes on.
 */
using UnityEngine;

public class GoblinFieldManager : MonoBehaviour {
    public GoblinSpawnMode mode;

    TargetSpawner spawner;
    GoblinCampManager campManager;
    Skyboxes sky;

    /// <summary>
    /// Notes whether AllDayLong has already begun its climb for the current invasion; it is reset
    /// whenever no invasion is running.
    /// </summary>
    bool invasion;
    float timer;

    // Start is called before the first frame update
    void Start() {
        spawner = GetComponent<TargetSpawner>();
        campManager = GameObject.Find("GoblinCampSpawner").GetComponent<GoblinCampManager>();
        sky = GameObject.Find("Skyboxes").GetComponent<Skyboxes>();
    }

    void FixedUpdate() {
        if (!campManager.invasion) {
            spawner.spawnRatePercent = 0;

            invasion = false;
        }
        else {
            float val = sky.hour;
            
            if(mode == GoblinSpawnMode.Noon) {
                if (val > 18f && val <= 23.99f || val >= 0f && val < 6f) {
                    spawner.spawnRatePercent = 5;
                }
                else if (val >= 6f && val <= 12f) {
                    // Morning ramp: at 9.5, 9 - 5 = 4 gives 70; 6:00 gives 25 and exactly 12:00
                    // gives 115.
                    int hour = ((int)Mathf.Floor(val)) - 5;
                    spawner.spawnRatePercent = 15 * hour + 10;
                }
                else if (val >= 12f && val <= 18f) {
                    // Afternoon ramp counts whole hours left until 18: at 15.2, floor(2.8) = 2
                    // gives 40; 18:00 gives 10.
                    int hour = (int)Mathf.Floor(18f - val);
                    spawner.spawnRatePercent = 15 * hour + 10;
                }
            }
            else if (mode == GoblinSpawnMode.Midnight) {
                if (val > 6f && val < 18f) {
                    spawner.spawnRatePercent = 5;
                }
                else if (val >= 18f && val <= 23.99f) {
                    // Evening ramp: at 20.5, 20 - 17 = 3 gives 55.
                    int hour = ((int)Mathf.Floor(val)) - 17;
                    spawner.spawnRatePercent = 15 * hour + 10;
                }
                else if (val >= 0f && val <= 6f) {
                    // Early-hours ramp falls toward dawn: at 3.7, 6 - 3 = 3 gives 55; midnight
                    // gives 100.
                    int hour = 6 - (int)Mathf.Floor(val);
                    spawner.spawnRatePercent = 15 * hour + 10;
                }
            }
            else if(mode == GoblinSpawnMode.AllDayLong) {
                // The first step of an invasion only resets the rate and the timer; the climb
                // starts on the next step.
                if(!invasion) {
                    invasion = true;
                    spawner.spawnRatePercent = 0;
                    timer = 0f;
                }
                else {
                    if(timer < 100f) {
                        // Grows by one tenth of a second per second, so the rate reaches 100 after
                        // about 1000 s of invasion.
                        timer += Time.deltaTime / 10;
                    }
                    if(timer >= 100f) {
                        timer = 100f;
                    }

                    spawner.spawnRatePercent = (int)Mathf.Floor(timer);
                }
            }
        }
    }
}
