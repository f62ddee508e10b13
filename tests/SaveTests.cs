/*
 * Tests of saving and loading in the Island scene. They save from the menu into .dat files named
 * by the clock, list those saves newest first, overwrite an older save, load one back over a
 * changed game and let the sleep save replace the loaded save. Other tests check that a scene
 * switch keeps the game state and that a file holding another type is refused. Each test starts
 * with Island.Start and moves the game forward with UnityHost.Run. It reads static game state,
 * such as golds, level and the save menu's opened flag, straight from the classes. The SYSLIB0011
 * warning is off because BinaryFormatter, used to write the foreign file, is marked obsolete.
 */
#pragma warning disable SYSLIB0011
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SaveTests
{
	/// <summary>Saves are named by the wall clock's second (the loop runs faster than it): wait for the next one.</summary>
	static void NextSecond()
	{
		int second = DateTime.Now.Second;
		while (DateTime.Now.Second == second) Thread.Sleep(20);
	}

	/// <summary>A tap on a save panel, then the save is written and the list rebuilt.</summary>
	static void Save(GameObject panel)
	{
		// Waiting comes first, so the file this tap writes never gets the same name as the save
		// just before it.
		NextSecond();
		Island.Tap(panel);
		// 1.6 simulated seconds is the time these tests allow before they read Files or the panel
		// texts.
		UnityHost.Run(1.6f);
	}

	/// <summary>
	/// File names are the digits of the save time (checked against the Date text below), so a
	/// descending string sort puts the newest save at index 0. All paths share one folder, so
	/// comparing paths compares names.
	/// </summary>
	static string[] Files() { return Directory.GetFiles(Application.persistentDataPath, "*.dat").OrderByDescending(f => f).ToArray(); }

	static SaveGameController Menu() { return Island.Find("UIs").GetComponent<SaveGameController>(); }

	/// <summary>
	/// Panels are counted as children of the menu's content: in these tests child 1 shows the
	/// newest save and child 2 the one before it.
	/// </summary>
	static string Text(int panel, string name) { return Menu().content.GetChild(panel).Find(name).GetComponent<Text>().text; }

	static GameManager Manager() { return Island.Find("GameManager").GetComponent<GameManager>(); }

	/// <summary>
	/// Gives "name number" for the first item in slot i, or an empty string for an empty slot, so
	/// one string compares both item and count.
	/// </summary>
	static string Slot(Transform slots, int i) { Transform s = slots.GetChild(i); return s.childCount > 0 ? s.GetChild(0).name + " " + s.GetChild(0).GetComponent<ItemData>().number : ""; }

	static void OpenSaveMenu()
	{
		// The save menu is reached through the inventory, so the two taps must come in this order;
		// closing the save menu lands back in the inventory.
		Island.Tap(Island.Find("OpenInventory"));
		Island.Tap(Island.Find("OpenSave"));
	}

	[Fact]
	public void MenuSavesListNewestFirstOverwriteLoadBackAndSleepSaveOverwritesTheLoadedOne()
	{
		Island.Start();
		UnityHost.Run(1f);
		InventoryController ic = Island.Find("UIs").GetComponent<InventoryController>();
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		// 150 exp is expected to show as "Level 2" on the saved panel.
		player.GetComponent<PlayerHealth>().AddExp(150);
		InventoryController.golds = 321;
		ic.AddItem("Wood", 12);
		// Puts 7 Stone into slot 15 of the first chest, so the load below can show that chest
		// contents come back too.
		ic.SetItem("Stone", 7, Manager().chest_1.gameObject, 15);
		Manager().flowcharts[0].SetFloatVariable("Var", 3);
		// 3725 seconds is 1 h 2 min 5 s, which the panel must show as "01:02:05".
		Manager().playTime = 3725;
		// The position and the home spawn point are recorded now and compared after the load.
		Vector3 position = player.transform.position;
		Vector3 home = Island.Find("HouseSpawner").transform.Find("Home").position;

		OpenSaveMenu();
		Assert.True(Island.Find("SaveGameUI").GetComponent<Canvas>().enabled);
		Save(Menu().saveNewPanel);
		string first = Files()[0];
		Assert.Equal(new[] { "No.1", "Level 2", "321 Golds", "01:02:05" }, new[] { Text(1, "Number"), Text(1, "Level"), Text(1, "Golds"), Text(1, "Time") });
		// Only the digits of the Date text are kept, and they must equal the file name without
		// ".dat".
		Assert.Equal(Path.GetFileNameWithoutExtension(first), new string(Text(1, "Date").Where(char.IsDigit).ToArray()));

		// A second save lists first; a tap on the older one replaces it with a new newest file.
		InventoryController.golds = 500;
		Save(Menu().saveNewPanel);
		Assert.Equal(new[] { "500 Golds", "321 Golds" }, new[] { Text(1, "Golds"), Text(2, "Golds") });
		InventoryController.golds = 600;
		// Tapping the older 321-golds panel deletes its file and writes a new newest file. So 600
		// golds moves to panel 1, the 500 save drops to panel 2, and that panel is numbered No.2.
		Save(Menu().content.GetChild(2).gameObject);
		Assert.False(File.Exists(first));
		Assert.Equal(new[] { "No.2", "500 Golds", "600 Golds" }, new[] { Text(2, "Number"), Text(2, "Golds"), Text(1, "Golds") });
		Island.Tap(Island.Find("CloseSave"));
		Assert.False(SaveGameController.opened);
		Assert.True(Island.Find("InventoryUI").GetComponent<Canvas>().enabled);

		// Load the 500-golds save (No.2) over a changed game: a second later everything is back.
		InventoryController.golds = 0;
		PlayerHealth.level = 1;
		// Captured before loading: files[0] is the 600-golds save and files[1] is the 500-golds
		// save.
		string[] files = Files();
		// Index 1 in newest-first order is the 500-golds file, and currentIndex must remember that
		// index.
		SaveGameController.LoadGame(1);
		UnityHost.Run(1.5f);
		Island.NoExceptions();
		// References are looked up again, so the checks read the objects present after the load.
		ic = Island.Find("UIs").GetComponent<InventoryController>();
		player = GameObject.FindGameObjectWithTag("Player");
		Assert.Equal(1, SaveGameController.currentIndex);
		// Level 2 comes back even though it was set to 1 just before the load.
		Assert.Equal(new[] { 500, 2 }, new[] { InventoryController.golds, PlayerHealth.level });
		Assert.Equal(3, Manager().flowcharts[0].GetFloatVariable("Var"));
		Assert.True(Vector3.Distance(position, player.transform.position) < 0.2f);
		Assert.True(Vector3.Distance(home, Island.Find("HouseSpawner").transform.Find("Home").position) < 0.01f);
		// "Apple 10" is the starting stack in quick slot 3.
		Assert.Equal(new[] { "Wood 12", "Stone 7", "Apple 10" }, new[] { Slot(ic.inventory.transform, 0), Slot(Manager().chest_1, 15), Slot(ic.outsideButtons.transform, 3) });

		// The sleep save replaces the loaded save and leaves the other.
		NextSecond();
		Menu().SaveGameByCurrrentIndex();
		UnityHost.Run(1.1f);
		// Once the new file is removed from the front, only the 600-golds save is left, so exactly
		// two files exist.
		Assert.Equal(new[] { files[0] }, Files().Skip(1));
		Assert.False(File.Exists(files[1]));

		// Loaded again, a menu save becomes the save the next sleep save replaces (the gaps.md mend).
		SaveGameController.LoadGame(1);
		UnityHost.Run(1.5f);
		OpenSaveMenu();
		Save(Menu().saveNewPanel);
		string menuSave = Files()[0];
		NextSecond();
		Menu().SaveGameByCurrrentIndex();
		UnityHost.Run(1.1f);
		Assert.Equal(3, Files().Length);
		Assert.False(File.Exists(menuSave));

		// The quit button's block fades out to the title.
		Island.Tap(Island.Find("UIs").transform.Find("SaveGameUI/QuitButton").gameObject);
		// 2.1 seconds covers the fade and the load of the Title scene.
		UnityHost.Run(2.1f);
		Assert.Equal("Title", SceneManager.GetActiveScene().name);
		Island.NoExceptions();
	}

	[Fact]
	public void SwitchSceneCarriesTheState()
	{
		Island.Start();
		InventoryController ic = Island.Find("UIs").GetComponent<InventoryController>();
		ic.AddItem("Wood", 12);
		Manager().flowcharts[0].SetFloatVariable("Var", 3);
		// Reloads the same scene at spawn 0, and the inventory and flowchart variable must survive
		// it. The player is expected at x 500, z 500.
		Manager().SwitchScene("Island", 0);
		UnityHost.Run(1.5f);
		Island.NoExceptions();
		ic = Island.Find("UIs").GetComponent<InventoryController>();
		Assert.Equal("Wood 12", Slot(ic.inventory.transform, 0));
		Assert.Equal(3, Manager().flowcharts[0].GetFloatVariable("Var"));
		Vector3 p = GameObject.FindGameObjectWithTag("Player").transform.position;
		Assert.Equal(new Vector2(500, 500), new Vector2(p.x, p.z));
	}

	[Fact]
	public void ASaveHoldingAForeignTypeIsRefused()
	{
		Island.Start();
		// LoadGame(0) is expected to reach this file. It holds a serialized System.Version instead
		// of save data, and loading must throw SerializationException rather than accept it.
		using (FileStream f = File.Create(Path.Combine(Application.persistentDataPath, "20200101000000.dat")))
		{
			new BinaryFormatter().Serialize(f, new Version(1, 2));
		}
		Assert.Throws<SerializationException>(() => SaveGameController.LoadGame(0));
	}
}
