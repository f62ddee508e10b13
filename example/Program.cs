using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The host's part: registers the scenes, starts a new game on the island (or loads a save through
/// SaveGameController), runs the loop and prints what happened.
/// Usage: dotnet run --project example -- [seconds=10] [save index]
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;

		// Saves and PlayerPrefs go to a per-user folder.
		string folder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "IslandGame");
		Directory.CreateDirectory(folder);
		UnityHost.DataPath = folder;

		IslandScene.Register();
		if (args.Length > 1)
		{
			// As the title scene would: load the save at this index of the save menu's list
			// (newest first); its scene is loaded at the end of the first step.
			UnityHost.LoadScene(0);
			SaveGameController.LoadGame(int.Parse(args[1], CultureInfo.InvariantCulture));
		}
		else
		{
			UnityHost.LoadScene(1);
		}

		UnityHost.Run(seconds);
		Print();
	}

	static void Print()
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player == null)
		{
			Console.WriteLine("No player in the scene.");
			return;
		}
		Vector3 p = player.transform.position;
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Position: ({0:0.00}, {1:0.00}, {2:0.00})", p.x, p.y, p.z));
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Level {0}  HP {1}/{2}  MP {3}/{4}  EXP {5}/{6}",
			PlayerHealth.level, PlayerHealth.hp, PlayerHealth.maxHp, PlayerHealth.mp, PlayerHealth.maxMp, PlayerHealth.exp, PlayerHealth.maxExp));
		Console.WriteLine("Golds: " + InventoryController.golds);

		InventoryController ic = GameObject.Find("UIs").GetComponent<InventoryController>();
		// While the inventory is open the quick items sit in its inside slots.
		GameObject quick = InventoryController.opened ? ic.insideButtons : ic.outsideButtons;
		Console.WriteLine("Quick bar: " + Slots(quick.transform));
		Console.WriteLine("Inventory: " + Slots(ic.inventory.transform));

		float hour = GameObject.Find("Skyboxes").GetComponent<Skyboxes>().hour;
		int h = (int)hour;
		int m = (int)((hour - h) * 60);
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Hour: {0:00}:{1:00}", h, m));
	}

	/// <summary>
	/// "slot: name number" for each filled slot.
	/// </summary>
	static string Slots(Transform parent)
	{
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform slot = parent.GetChild(i);
			if (slot.childCount > 0)
			{
				GameObject item = slot.GetChild(0).gameObject;
				if (sb.Length > 0) sb.Append(", ");
				sb.Append(i + ": " + item.name + " " + item.GetComponent<ItemData>().number);
			}
		}
		return sb.Length > 0 ? sb.ToString() : "(empty)";
	}
}
