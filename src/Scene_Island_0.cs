/*
 * Unlocks island houses as the Fungus variable "Var" rises, checking about once a second.
 */
using UnityEngine;
using Fungus;

public class Scene_Island_0 : MonoBehaviour
{
    public Flowchart flowchart;

    int progress;
    HouseSpawner hs;
    HouseManager hm;
    BoatHouseSpawner bhs;

    float timer;

    // Start is called before the first frame update
    void Start()
    {
        hs = GameObject.Find("HouseSpawner").GetComponent<HouseSpawner>();
        hm = GameObject.Find("HouseSpawner").GetComponent<HouseManager>();
        bhs = GameObject.Find("BoatHouseSpawner").GetComponent<BoatHouseSpawner>();       
    }

    void FixedUpdate()
    {
        timer += Time.deltaTime;
        if(timer > 1)
        {
            timer = 0;
            // At most one house is activated per check. With Var at 13 and no house active, houses
            // 1, 2 and 3 are switched on over three successive checks.
            if (flowchart.GetFloatVariable("Var") >= 5 && hm.GetActivity(hs.objects[1].name) == 0)
            {
                hm.SetActivity(hs.objects[1].name, 1, false);
            }
            else if (flowchart.GetFloatVariable("Var") >= 9 && hm.GetActivity(hs.objects[2].name) == 0)
            {
                hm.SetActivity(hs.objects[2].name, 1, false);
            }
            else if (flowchart.GetFloatVariable("Var") >= 13 && hm.GetActivity(hs.objects[3].name) == 0)
            {
                hm.SetActivity(hs.objects[3].name, 1, false);
            }
        }
    }
}
