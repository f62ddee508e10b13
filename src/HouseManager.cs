/*
 * Keeps each house child of this object and its same-named map pin under Pins in one of three
 * activity states, mirrored in activities. The first FixedUpdate reads HouseSpawner's objects and
 * fills names and activities, with every entry set to 2. Once that many children exist, every
 * listed house after the first that is found is set to 0 one time. From then on, each step
 * reapplies the stored values through SetActivity. ActivateNPCHouse moves an unavailable house to
 * 1, and GetActivity reads the state back from the active flags of the house and its pin.
 */
using UnityEngine;

/// <remarks>
/// The save menu (SaveGameController) calls this script
/// </remarks>
public class HouseManager : MonoBehaviour {
    public Fungus.Flowchart flowchart;

    float progress;
    string[] names;

    // 0: Unavailable, 1: available with no location, 2: available with location
    public int[] activities;

    // *******************************************
    HouseSpawner hs;
    GameObject pins;
    Hits hits;

    /// <summary>
    /// Cleared after the one-time pass that makes the listed houses unavailable.
    /// </summary>
    bool defaultActivities = true;
    // *******************************************

    /// <summary>
    /// Start is called before the first frame update
    /// </summary>
    void Start() {
        hs = GetComponent<HouseSpawner>();
        pins = GameObject.Find("UIs").transform.Find("MapUI").transform.Find("Pins").gameObject;
        hits = GameObject.Find("Hits").GetComponent<Hits>();
    }

    private void FixedUpdate() {
        progress = flowchart.GetFloatVariable("Var");

        if(names == null) {
            // Names come from hs.objects, so each house child and each pin must carry the same
            // name to be found.
            names = new string[hs.objects.Length];
            activities = new int[hs.objects.Length];

            for(int i=0; i<hs.objects.Length; i++) {
                names[i] = hs.objects[i].name;
                activities[i] = 2;
            }
        }


        if(transform.childCount >= hs.objects.Length && names!=null && defaultActivities) {
            // Starts at 1, so the first listed house keeps state 2.
            for(int i=1; i<names.Length; i++) {
                if(transform.Find(names[i])!=null) {
                    SetActivity(names[i], 0);
                }
            }

            defaultActivities = false;
        }

        // !!!! For SaveGameController use !!!!
        if (transform.childCount >= hs.objects.Length) {
            for (int i = 0; i < names.Length; i++) {
                SetActivity(names[i], activities[i], true);
            }
        }
    }

    // Fungus.cs calls this method
    public void ActivateNPCHouse(string name) {
        if(GetActivity(name) == 0) {
            SetActivity(name, 1);

            NPCInOrOut mark = transform.Find(name).GetComponent<NPCInOrOut>();
            // A house that is not at 0 is left alone, so its NPC mode is set only on the move from
            // unavailable to available.
            mark.mode = 2f;
        }
    }

    public int GetActivity(string name) {
        int val = 0;
        GameObject go = transform.Find(name).gameObject;

        if(go!=null) {
            if(go.activeSelf == false) {
                val = 0;
            }
            else if(go.activeSelf == true && pins.transform.Find(name).gameObject.activeSelf == false) {
                val = 1;
            }
            else if(go.activeSelf == true && pins.transform.Find(name).gameObject.activeSelf == true) {
                val = 2;
            }
        }

        return val;
    }

    public void SetActivity(string name, int i, bool b=false) {
        GameObject go = transform.Find(name).gameObject;
        GameObject pinGO = pins.transform.Find(name).gameObject;

        if (go!=null && pinGO!=null) {
            // Unavailable
            if (i == 0) {
                go.SetActive(false);
                pinGO.SetActive(false);
            }
            // available with no location
            else if (i == 1) {
                go.SetActive(true);
                pinGO.SetActive(false);

                NPCInOrOut script = transform.Find(name).GetComponent<NPCInOrOut>();
                // Reapplied states pass b = true, so the repeated call each step does not keep
                // forcing the NPC mode back to 2.
                if(script!=null && !b) {
                    script.mode = 2f;
                }
            }
            // available with location
            else if(i == 2) {
                // Announced only when a reapplied state 2 actually shows a hidden house or pin, so
                // the message appears once per change.
                if (b && go.activeSelf == false || b && pinGO.activeSelf == false) {
                    hits.CenterTextUI("Confirmed " + name, string.Empty);
                }

                go.SetActive(true);
                pinGO.SetActive(true);
            }

            // The chosen state is stored at the house's index in names, keeping activities in step
            // with what SetActivity applied.
            int index = System.Array.IndexOf(names, name);
            activities[index] = i;
        }
    }
}
