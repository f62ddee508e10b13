/*
 * Keeps one static PlayerData that outlives scene loads and copies state between it and the live
 * scene. SetData gathers player stats, inventory and chest slots and the Fungus flowchart
 * variables into it. On the next scene, Start reads the static loadGame and switchScene flags: a
 * loaded save also restores time of day, position and spawner JSON, while a scene switch places
 * the player at the transform picked by positionIndex. Awake also adds camera effects and tags the
 * terrains and water.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using Fungus;

public class GameManager : MonoBehaviour
{
	public static PlayerData data;
	public static bool loadGame, switchScene;
	public static int positionIndex;
	public Transform inventory, buttons, chest_0, chest_1;
	public float playTime;
	public Flowchart[] flowcharts;
	public Transform[] transforms;
	private SleepController sc;
	private Skyboxes skyboxes;
	/// <summary>
	/// Keyed by flowchart name; each value is that flowchart's float "Var".
	/// </summary>
	public Dictionary<string, float> dictionary = new Dictionary<string, float>(); // var_name, var_value
	public bool isReadyForNewGame;

	void Awake()
	{
		// Created only once; later scenes reuse the same static data.
		if (data == null) { data = new PlayerData(); }
		GameObject cameraMain = GameObject.FindGameObjectWithTag("MainCamera");
		if (cameraMain.GetComponent<UnderWater>() == null) { cameraMain.AddComponent<UnderWater>(); }
		if (cameraMain.GetComponent<BlurOptimized>() == null) { cameraMain.AddComponent<BlurOptimized>(); }
		for (int i = 0; i < Terrain.activeTerrains.Length; i++)
		{
			Terrain.activeTerrains[i].tag = "terrain";
			Terrain.activeTerrains[i].gameObject.layer = LayerMask.NameToLayer("Terrain");
		}
		GameObject.Find("Gaia Environment").transform.Find("Water").tag = "water";
	}

	void Start()
    {
		SleepController sleepController = GameObject.Find("UIs").GetComponent<SleepController>();
		skyboxes = GameObject.Find("Skyboxes").GetComponent<Skyboxes>();
		if (loadGame)
        {
			loadGame = false;
			dictionary = data.dictionary;
			LoadDictionary();
			ScreenFade.In(0.5f, 3.0f);
			sleepController.SetWeather();
			// The slot and stat restore is delayed one second through Invoke by method name.
			Invoke("LoadData", 1.0f);
		}
        else if (switchScene)
        {
			switchScene = false;
			dictionary = data.dictionary;
			LoadDictionary();
			ScreenFade.In(0.5f, 1.0f);
			Invoke("SwitchData", 1.0f);
		}
        else
        {
			sleepController.SetWeather();
			// -1 marks a new game with no save slot.
			SaveGameController.currentIndex = -1; // new game
		}
	}

	void FixedUpdate()
	{
		playTime += Time.deltaTime;
		// A one-shot flag: the fade runs once and the flag is cleared.
		if (isReadyForNewGame)
        {
			isReadyForNewGame = false;
			ScreenFade.In(0.5f, 1.0f);
		}
	}

	public void LoadData()
	{
		loadGame = false;
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		playTime = data.playTime;
		skyboxes.hour = data.gameTime;
		player.transform.position = new Vector3(data.x, data.y, data.z);
		PlayerHealth.level = data.level;
		PlayerHealth.hp = data.hp;
		PlayerHealth.mp = data.mp;
		PlayerHealth.exp = data.exp;
		player.GetComponent<PlayerHealth>().SetLevel(data.level, data.exp, false);
		InventoryController.golds = data.golds;
		InventoryController ic = GameObject.Find("UIs").GetComponent<InventoryController>();
		SetItemsFromData(ic, inventory, 16, data.leftItems, data.leftNumbers);
		SetItemsFromData(ic, buttons, 6, data.rightItems, data.rightNumbers);
		SetItemsFromData(ic, chest_0, 16, data.chestItems_0, data.chestNumbers_0);
		SetItemsFromData(ic, chest_1, 16, data.chestItems_1, data.chestNumbers_1);
		// List slots 0 to 4 feed one spawner each; a null entry leaves that spawner's current
		// jsonData unchanged.
		if (data.list[0] != null) { HouseSpawner.jsonData = data.list[0]; }
		if (data.list[1] != null) { DockSpawner.jsonData = data.list[1]; }
		if (data.list[2] != null) { PlayerBoat.jsonData = data.list[2]; }
		if (data.list[3] != null) { BoatHouseSpawner.jsonData = data.list[3]; }
		if (data.list[4] != null) { GoblinCampSpawner.jsonData = data.list[4]; }
	}

	public void SwitchData()
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		playTime = data.playTime;
		PlayerHealth.level = data.level;
		PlayerHealth.hp = data.hp;
		PlayerHealth.mp = data.mp;
		PlayerHealth.exp = data.exp;
		player.GetComponent<PlayerHealth>().SetLevel(data.level, data.exp, false);
		InventoryController.golds = data.golds;
		InventoryController ic = GameObject.Find("UIs").GetComponent<InventoryController>();
		SetItemsFromData(ic, inventory, 16, data.leftItems, data.leftNumbers);
		SetItemsFromData(ic, buttons, 6, data.rightItems, data.rightNumbers);
		SetItemsFromData(ic, chest_0, 16, data.chestItems_0, data.chestNumbers_0);
		SetItemsFromData(ic, chest_1, 16, data.chestItems_1, data.chestNumbers_1);
		// A positionIndex of -1 keeps the scene's own start position; any other value must index
		// into transforms.
		if (transforms != null && positionIndex > -1)
        {
			player.transform.position = transforms[positionIndex].position;
			player.transform.rotation = transforms[positionIndex].rotation;
		}
	}

	public void SetData()
	{
		// Flowchart values are read into the dictionary first so data receives the current values.
		SaveDictionary();
		data.dictionary = dictionary;
		data.playTime = playTime;
		data.level = PlayerHealth.level;
		data.hp = PlayerHealth.hp;
		data.mp = PlayerHealth.mp;
		data.exp = PlayerHealth.exp;
		data.golds = InventoryController.golds;
		SetDataFromUI(data.leftItems, data.leftNumbers, inventory, 16);
		SetDataFromUI(data.rightItems, data.rightNumbers, buttons, 6);
		SetDataFromUI(data.chestItems_0, data.chestNumbers_0, chest_0, 16);
		SetDataFromUI(data.chestItems_1, data.chestNumbers_1, chest_1, 16);
	}

	/// <summary>
	/// The first length children of parent are slots; each slot's current item is destroyed before
	/// non-empty names are refilled, and names and numbers need at least length entries.
	/// </summary>
	void SetItemsFromData(InventoryController ic, Transform parent, int length, string[] names, int[] numbers)
    {
		for (int j = 0; j < length; j++)
		{
			if (parent.GetChild(j).childCount > 0) { Destroy(parent.GetChild(j).GetChild(0).gameObject); }
			if (names[j] != string.Empty) { ic.SetItem(names[j], numbers[j], parent.gameObject, j); }
		}
	}

	/// <summary>
	/// The reverse of SetItemsFromData: an empty slot is stored as an empty name and 0, which
	/// SetItemsFromData skips.
	/// </summary>
	void SetDataFromUI(string[] names, int[] numbers, Transform parent, int length)
    {
		for (int j = 0; j < length; j++)
		{
			if (parent.GetChild(j).childCount > 0)
			{
				GameObject item = parent.GetChild(j).GetChild(0).gameObject;
				names[j] = item.name;
				numbers[j] = item.GetComponent<ItemData>().number;
			}
			else
			{
				names[j] = string.Empty;
				numbers[j] = 0;
			}
		}
	}

	void LoadDictionary()
	{
		// Every flowchart name must be a key in dictionary, or the indexer throws
		// KeyNotFoundException.
		if (flowcharts != null && flowcharts.Length != 0)
        {
			foreach (Flowchart f in flowcharts)
			{
				float d = dictionary[f.name];
				f.SetFloatVariable("Var", d);
				Debug.Log(f.name + "=" + d);
			}
		}
	}

	public void SaveDictionary()
	{
		if (flowcharts != null && flowcharts.Length != 0)
		{
			foreach (Flowchart f in flowcharts)
			{
				dictionary[f.name] = f.GetFloatVariable("Var");
			}
		}
	}

	/// <summary>
	/// Saves first, then sets the static flags that the next scene's Start reads to choose the
	/// switch path.
	/// </summary>
	public void SwitchScene(string name, int i)
    {
		positionIndex = i;
		SetData();
		loadGame = false;
		switchScene = true;
		SceneManager.LoadScene(name);
	}
}
