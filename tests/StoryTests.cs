/*
 * Play-level tests for story triggers, flowchart-setting scripts, the map and minimap, the
 * settings, the rate prompt and the boat. Each test starts with Island.Start and ends with
 * Island.NoExceptions. It steers the player through UnityHost axes and taps, places test objects
 * with the IslandScene helpers, and reads Fungus flowchart variables, canvases and active flags to
 * check the result.
 */
using System;
using System.IO;
using Fungus;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Story triggers, dialogue and the Set* scripts; the map, minimap, settings, rate prompt and boat.</summary>
public class StoryTests
{
	/// <summary>
	/// Paths are relative to the UIs object, so "PlayerUI/JumpButton" means
	/// UIs/PlayerUI/JumpButton.
	/// </summary>
	static GameObject UI(string path) { return Island.Find("UIs").transform.Find(path).gameObject; }

	static T On<T>(string name) where T : Component { return Island.Find(name).GetComponent<T>(); }

	static Transform PlayerT() { return GameObject.FindGameObjectWithTag("Player").transform; }

	/// <summary>
	/// The axis is reset to 0 afterwards, so the player stops and later steps do not keep walking.
	/// </summary>
	static void Walk(float vertical, float seconds)
	{
		UnityHost.SetAxis("Vertical", vertical);
		UnityHost.Run(seconds);
		UnityHost.SetAxis("Vertical", 0);
	}

	[Fact]
	public void TriggersRunTheirBlockAndLeavingStopsIt()
	{
		Island.Start();
		UnityHost.Run(1f);
		Transform player = PlayerT();
		Canvas hud = UI("PlayerUI").GetComponent<Canvas>();
		Image shade = UI("MenuDialog").GetComponent<DialoguePanel>().bottomImage;
		// Going by the checks below, a trigger made with false waits for a tap on the Talk button,
		// and one made with true starts its block on entry. The two sit 8 and 16 units ahead.
		TriggerFlowchart talk = IslandScene.StoryTrigger(player.position + player.forward * 8, false);
		TriggerFlowchart scene = IslandScene.StoryTrigger(player.position + player.forward * 16, true);

		// Two seconds forward reaches the talk trigger: jumping is off, the button reads "Talk",
		// and the shade stays clear until the tap.
		Walk(1, 2f);
		Assert.False(Player.jump);
		Assert.Equal("Talk", UI("PlayerUI/JumpButton/Text").GetComponent<Text>().text);
		Assert.Equal(0f, shade.color.a);
		Island.Tap(UI("PlayerUI/JumpButton"));
		Assert.True(talk.flowchart.HasExecutingBlocks());
		Assert.False(hud.enabled);
		// The shade turns fully opaque one step after the tap, not in the tap's own frame.
		UnityHost.Step();
		Assert.Equal(1f, shade.color.a);

		// Walking on leaves the talk trigger, which stops its block and gives jumping back. It
		// also enters the scene trigger, which starts at once and keeps the HUD hidden.
		Walk(1, 2.5f);
		Assert.False(talk.flowchart.HasExecutingBlocks());
		Assert.True(Player.jump);
		Assert.True(scene.flowchart.HasExecutingBlocks());
		Assert.False(hud.enabled);

		// Walking back out of the scene trigger stops its block, shows the HUD again and closes
		// the dialogue.
		Walk(-1, 2.5f);
		Assert.False(scene.flowchart.HasExecutingBlocks());
		Assert.True(hud.enabled);
		Assert.False(UI("MenuDialog").activeSelf);
		Island.NoExceptions();
	}

	[Fact]
	public void StoryScriptsSetTheStoryVariable()
	{
		Island.Start();
		Flowchart story = On<Flowchart>("Flowchart_Island");
		// The component only acts once a step runs, so key and value are set first.
		SetFloatOnEnter onEnter = story.gameObject.AddComponent<SetFloatOnEnter>();
		onEnter.key = "Var";
		onEnter.value = 1;
		UnityHost.Step();
		Assert.Equal(1f, story.GetFloatVariable("Var"));

		NPC walker = IslandScene.StoryWalker(PlayerT().position.x + 10, PlayerT().position.z + 10);
		Transform goal = new GameObject("Goal").transform;
		// The goal is 8 units along x. With distance 2 the variable changes only once the walker
		// is within 2 units of it, which is still false after 3 seconds but true after 8.
		goal.position = walker.transform.position + new Vector3(8, 0, 0);
		SetFloatAfterArrived arrived = new GameObject("Arrived").AddComponent<SetFloatAfterArrived>();
		arrived.mover = walker.transform;
		arrived.destination = goal;
		arrived.distance = 2;
		arrived.flowchart = story;
		arrived.key = "Var";
		arrived.value = 2;
		UnityHost.Run(3f);
		Assert.Equal(1f, story.GetFloatVariable("Var"));
		UnityHost.Run(5f);
		Assert.Equal(2f, story.GetFloatVariable("Var"));
		Assert.InRange(Vector3.Distance(walker.transform.position, goal.position), 0, 2);

		Transform[] targets = { new GameObject("Target_0").transform, new GameObject("Target_1").transform };
		SetFloatAfterDestroyed destroyed = new GameObject("Destroyed").AddComponent<SetFloatAfterDestroyed>();
		destroyed.targets = targets;
		destroyed.flowchart = story;
		destroyed.key = "Var";
		destroyed.value = 3;
		// The value is written only when every target is gone: after one of the two is destroyed
		// the variable still reads 2.
		UnityEngine.Object.Destroy(targets[0].gameObject);
		UnityHost.Run(1.5f);
		Assert.Equal(2f, story.GetFloatVariable("Var"));
		UnityEngine.Object.Destroy(targets[1].gameObject);
		UnityHost.Run(1.5f);
		Assert.Equal(3f, story.GetFloatVariable("Var"));
		Island.NoExceptions();
	}

	[Fact]
	public void TheMapShowsThePlayerAndPinsAndTheMiniMapCyclesItsModes()
	{
		Island.Start();
		UnityHost.Run(1f);
		MapController map = On<MapController>("UIs");
		Canvas hud = UI("PlayerUI").GetComponent<Canvas>();
		Island.Tap(UI("PlayerUI/OpenMap"));
		Assert.True(UI("MapUI").activeSelf);
		Assert.False(hud.enabled);
		// xUnit's precision argument rounds both values to 2 decimals, so the map camera must be
		// centred on the player's x.
		Assert.Equal(PlayerT().position.x, GameObject.Find("MapCamera").transform.position.x, 2);
		// Pin 0 on the map UI must sit where the map camera projects the first listed transform,
		// to 1 decimal.
		Vector3 pinned = GameObject.Find("MapCamera").GetComponent<Camera>().WorldToScreenPoint(map.list[0].position);
		Assert.Equal(pinned.x, UI("MapUI/Pins").transform.GetChild(0).position.x, 1);

		Transform spot = new GameObject("Spot").transform;
		map.AddPin(spot, "Spot", string.Empty);
		Assert.True(map.GetPinExists(spot));
		map.RemovePin(spot);
		// Removal takes effect on the next step, not at once.
		UnityHost.Step();
		Assert.False(map.GetPinExistsByName("Spot"));
		// Two pins removed in one step both go.
		Transform a = new GameObject("A").transform, b = new GameObject("B").transform;
		map.AddPin(a, "A", string.Empty);
		map.AddPin(b, "B", string.Empty);
		map.RemovePin(a);
		map.RemovePin(b);
		UnityHost.Step();
		Assert.False(map.GetPinExistsByName("A") || map.GetPinExistsByName("B"));
		Texture baked = UI("MapUI/RawImage").GetComponent<RawImage>().texture;
		Assert.NotNull(baked);
		Island.Tap(UI("MapUI/CloseMap"));
		Assert.False(UI("MapUI").activeSelf);
		Assert.True(hud.enabled);
		// A second open bakes a new texture and frees the first.
		Island.Tap(UI("PlayerUI/OpenMap"));
		// Unity's == treats a destroyed Texture as null, though the C# reference is still set.
		// That is why this check compares with null instead of using Assert.Null.
		Assert.True(baked == null);
		Island.Tap(UI("MapUI/CloseMap"));

		GameObject miniMap = UI("PlayerUI/MiniMap");
		Camera miniCamera = GameObject.Find("MiniMapCamera").GetComponent<Camera>();
		Image compass = miniMap.transform.Find("Compass").GetComponent<Image>();
		Assert.True(compass.enabled);
		// Three taps walk through the modes and back: hidden (alpha 0), then shown with the
		// minimap camera and no compass, then the compass again with the camera off.
		Island.Tap(miniMap);
		Assert.Equal(0f, miniMap.GetComponent<CanvasGroup>().alpha);
		Island.Tap(miniMap);
		Assert.Equal(1f, miniMap.GetComponent<CanvasGroup>().alpha);
		Assert.True(miniCamera.enabled);
		Assert.False(compass.enabled);
		Island.Tap(miniMap);
		Assert.False(miniCamera.enabled);
		Assert.True(compass.enabled);
		Assert.Equal(PlayerT().position.x, miniCamera.transform.position.x, 2);
		Island.NoExceptions();
	}

	[Fact]
	public void SettingsPersistAcrossARestart()
	{
		Island.Start();
		UnityHost.Run(1.5f);
		SettingsController settings = On<SettingsController>("UIs");
		Island.Tap(UI("PlayerUI/OpenInventory"));
		Island.Tap(UI("InventoryUI/Icons/OpenSettings"));
		Assert.True(UI("SettingsUI").GetComponent<Canvas>().enabled);
		settings.sensitivitySlider.value = 2.5f;
		settings.distanceSlider.value = 10;
		settings.musicSlider.value = 0.2f;
		settings.soundSlider.value = 0.3f;
		settings.shadowTypeDropdown.value = 0;
		// The OK button's click handler is called directly; it saves the values and closes the
		// settings canvas.
		settings.okButton.OnPointerClick(null);
		Assert.False(UI("SettingsUI").GetComponent<Canvas>().enabled);
		Island.NoExceptions();

		// A restart: a fresh scene over the same persistentDataPath, the PlayerPrefs read again.
		UnityHost.Reset();
		UnityHost.LoadScene(1);
		UnityHost.Run(1.5f);
		Assert.Equal(2.5f, SettingsController.sensitivity);
		Assert.Equal(0.3f, SettingsController.soundVolume);
		// The distance slider sets the camera's radius, the music slider sets the Soundtrack
		// volume, and shadow option 0 means LightShadows.None.
		Assert.Equal(10f, GameObject.FindGameObjectWithTag("MainCamera").GetComponent<MainCameraTPController>().radius);
		Assert.Equal(0.2f, On<AudioSource>("Soundtrack").volume);
		Assert.Equal(LightShadows.None, On<Light>("Directional Light").shadows);
		Island.NoExceptions();
	}

	[Fact]
	public void TheRatePromptOpensTheStoreOncePerOK()
	{
		Island.Start();
		RateAppController rate = On<RateAppController>("UIs");
		Button ok = On<ConfirmUIController>("UIs").GetButton();
		StringWriter console = new StringWriter();
		TextWriter stdout = Console.Out;
		// Console output is captured because the store opening is seen only as an "OpenURL:" line
		// written to the console.
		Console.SetOut(console);
		try
		{
			for (int i = 0; i < 2; i++)
			{
				// The popup is scheduled 0.5 seconds ahead, and one simulated second lets it
				// appear.
				rate.WaitForPopup(0.5f);
				UnityHost.Run(1f);
				Assert.Contains("rate", UI("ConfirmUI/Window/Message").GetComponent<Text>().text);
				ok.OnPointerClick(null);
				Assert.False(UI("ConfirmUI").activeSelf);
			}
		}
		finally
		{
			// stdout is restored in finally, so a failed assertion does not leave the console
			// redirected.
			Console.SetOut(stdout);
		}
		// Splitting on the store address gives one more piece than it has matches, so subtracting
		// 1 counts the openings: one for each of the two OK taps.
		Assert.Equal(2, console.ToString().Split("OpenURL: http://play.google.com/store/").Length - 1);
		Island.NoExceptions();
	}

	[Fact]
	public void TheBoatIsBoughtBoardedSteeredAndSaved()
	{
		Island.Start();
		UnityHost.Run(3f);
		PlayerBoat boat = GameObject.FindGameObjectWithTag("playerBoat").GetComponent<PlayerBoat>();
		Flowchart flowchart = On<Flowchart>("Flowchart_PlayerBoat");
		Transform player = PlayerT();
		Assert.True(On<MapController>("UIs").GetPinExists(boat.transform));

		// Without enough golds nothing is bought, and Var stays 0.
		boat.BuyBoat();
		Assert.Equal(0f, flowchart.GetFloatVariable("Var"));
		On<InventoryController>("UIs").AddGolds(1200);
		// After 1200 golds are added, the purchase leaves 200 golds and sets Var to 1.
		boat.BuyBoat();
		Assert.Equal(200, InventoryController.golds);
		Assert.Equal(1f, flowchart.GetFloatVariable("Var"));

		// Boarding makes the boat the player's parent and shows the boat controls.
		boat.Sailing(true);
		Assert.Same(boat.transform, player.parent);
		Assert.True(UI("BoatUI").GetComponent<Canvas>().enabled);
		Vector3 start = boat.transform.position;
		Walk(1, 1f);
		// One second of forward input must move the boat more than 3 units along its own forward,
		// while the player stays within 0.6 of the steering point.
		Assert.True(Vector3.Dot(boat.transform.position - start, boat.transform.forward) > 3);
		Assert.InRange(Vector3.Distance(player.position, boat.steering.position), 0, 0.6f);

		boat.Sailing(false);
		Assert.Null(player.parent);
		Assert.False(UI("BoatUI").GetComponent<Canvas>().enabled);
		player.position = IslandScene.Center + new Vector3(0, IslandScene.WaterHeight, -445); // out at sea
		UnityHost.Run(1f);
		Assert.True(player.GetComponent<Animator>().GetBool("swim"));
		boat.Sailing(true); // boarding while swimming is refused
		Assert.False(PlayerBoat.sailing);
		Assert.Null(player.parent);

		// The list gains three entries, one of them empty. After the call, the flowchart's
		// island_2 must read "East".
		boat.voyageableIslands.AddRange(new[] { "North", string.Empty, "East" });
		boat.SetVoyageableIslands();
		Assert.Equal("East", flowchart.GetStringVariable("island_2"));

		// The boat's position and Var are changed after saving. Assigning the static jsonData and
		// running one step must restore them, so the JSON written again matches the first one.
		string json = boat.SaveToJson();
		boat.transform.position += new Vector3(50, 0, 0);
		flowchart.SetFloatVariable("Var", 0);
		PlayerBoat.jsonData = json;
		UnityHost.Step();
		Assert.Equal(json, boat.SaveToJson());
		Island.NoExceptions();
	}
}
