using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Fungus;

/// <summary>
/// Builds the island scene in code, as the game's scene file would hold it: every object the scripts
/// find by name or tag, with the components and inspector values they read. Art (clips, textures,
/// shaders) is blank placeholders that carry only a name.
/// </summary>
public static partial class IslandScene
{
	public const float WaterHeight = 48.5f;
	public const float GroundHeight = 55f;
	public static readonly Vector3 Center = new Vector3(500, 0, 500);

	/// <summary>
	/// Registers scene 0 "Title" (empty) and scene 1 "Island" with the host.
	/// </summary>
	public static void Register()
	{
		UnityHost.RegisterScene(0, "Title", () => { });
		UnityHost.RegisterScene(1, "Island", () => Build());
	}

	/// <summary>
	/// Builds the island; it runs inside UnityHost.LoadScene, which wakes the objects (Awake,
	/// OnEnable) only once the whole scene is built, root by root in the order made here (the water
	/// and the UI before the Player, the camera and the terrain before the GameManager).
	/// keyboard and thirdPerson are the Player's inspector values (Player.Awake reads them once to
	/// pick its controller); a test of the touch controls registers () => Build(false).
	/// </summary>
	public static void Build(bool keyboard = true, bool thirdPerson = true)
	{
		Ground();
		Cameras();
		Flowchart story = Flowcharts();
		Prefabs();
		Canvases ui = UIs();
		Transform gameObjects = World(story);
		PlayerObject(keyboard, thirdPerson);
		GameManagerObject(ui, story);
		Spawners(story, gameObjects);
		Friends();
		UISounds();
	}

	// ---------------------------------------------------------------- helpers

	/// <summary>
	/// A new object under parent (null: a root) with the given components.
	/// </summary>
	static GameObject Obj(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		Place(go, parent);
		foreach (Type t in components)
		{
			go.AddComponent(t);
		}
		return go;
	}

	/// <summary>
	/// A new UI object (RectTransform) under parent with the given components.
	/// </summary>
	static GameObject UI(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		Place(go, parent);
		foreach (Type t in components)
		{
			go.AddComponent(t);
		}
		return go;
	}

	static void Place(GameObject go, Transform parent)
	{
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
	}

	static T Add<T>(GameObject go) where T : Component
	{
		return go.AddComponent<T>();
	}

	static GameObject At(GameObject go, float x, float y, float z)
	{
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static Text Label(string name, Transform parent, string text = "")
	{
		Text t = Add<Text>(UI(name, parent));
		t.text = text;
		return t;
	}

	/// <summary>
	/// A touch button: Image + PointerDown.
	/// </summary>
	static PointerDown Press(string name, Transform parent)
	{
		return Add<PointerDown>(UI(name, parent, typeof(Image)));
	}

	static Slider Bar(string name, Transform parent, float min, float max, float value)
	{
		Slider s = Add<Slider>(UI(name, parent));
		s.minValue = min;
		s.maxValue = max;
		s.value = value;
		return s;
	}

	/// <summary>
	/// A panel of n empty item slots (Image), as the inventory, quick bars and chest pages are.
	/// </summary>
	static GameObject Slots(string name, Transform parent, int n)
	{
		GameObject panel = UI(name, parent);
		for (int i = 0; i < n; i++)
		{
			UI("Slot_" + i, panel.transform, typeof(Image));
		}
		return panel;
	}

	static AudioClip Clip(string name)
	{
		return new AudioClip { name = name };
	}

	static Texture Tex(string name)
	{
		return new Texture2D(64, 64) { name = name };
	}

	/// <summary>
	/// A world-space health bar: a Canvas with a Slider as child 0 (hit texts are added after it).
	/// </summary>
	static GameObject HealthBar(string name, Transform parent, float height)
	{
		GameObject canvas = At(UI(name, parent, typeof(Canvas)), 0, height, 0);
		Bar("Slider", canvas.transform, 0, 100, 100);
		return canvas;
	}

	/// <summary>
	/// An animator state as the controller asset holds it: a trigger of the same name enters it for
	/// length seconds (0: it loops until another trigger).
	/// </summary>
	static void State(Animator anim, string name, string tag, float length)
	{
		UnityHost.SetAnimatorState(anim, name, tag, length);
	}

	// ---------------------------------------------------------------- terrain, water, light

	/// <summary>
	/// Flat ground at GroundHeight over the middle of the 1000 x 1000 terrain, sloping down to 40
	/// beyond 400 from the centre, so there is a shore (docks) and sea (swimming, the boat) around it.
	/// Between 360 and 400 from the centre the ground has knolls and hollows: the boat house stands
	/// only in a hollow (BoatHouseSpawner probes ground rising both in front and behind).
	/// </summary>
	public static float Height(float x, float z)
	{
		float d = Vector2.Distance(new Vector2(x, z), new Vector2(Center.x, Center.z));
		float h = Mathf.Clamp(GroundHeight - (d - 400f) * 0.375f, 40f, GroundHeight);
		if (d > 360f && d < 400f)
		{
			h += Mathf.Sin((d - 360f) / 40f * Mathf.PI) * Mathf.Sin(x / 3f) * Mathf.Sin(z / 3f);
		}
		return h;
	}

	static void Ground()
	{
		GameObject terrainObject = Obj("Terrain", null);
		Terrain terrain = Add<Terrain>(terrainObject);
		terrain.terrainData = new TerrainData { size = new Vector3(1000, 100, 1000) };
		UnityHost.SetTerrainHeight(terrain, Height);
		terrainObject.tag = "terrain";
		terrainObject.layer = LayerMask.NameToLayer("Terrain");

		GameObject gaia = Obj("Gaia Environment", null);
		GameObject water = At(Obj("Water", gaia.transform, typeof(BoxCollider)), Center.x, WaterHeight, Center.z);
		water.tag = "water";
		BoxCollider waterBox = water.GetComponent<BoxCollider>();
		waterBox.isTrigger = true;
		waterBox.size = new Vector3(1000, 0.2f, 1000);

		At(Obj("PlaneWater", null, typeof(MeshRenderer)), Center.x, WaterHeight, Center.z);
		GameObject light = Obj("Directional Light", null, typeof(Light));
		light.transform.rotation = Quaternion.Euler(50, -30, 0);

		AudioSource music = Add<AudioSource>(Obj("Soundtrack", null));
		music.clip = Clip("Soundtrack");
		music.loop = true;
	}

	static void Cameras()
	{
		GameObject main = At(Obj("Main Camera", null, typeof(Camera), typeof(AudioListener)), Center.x, GroundHeight + 2, Center.z - 6);
		main.tag = "MainCamera";

		GameObject map = At(Obj("MapCamera", null, typeof(Camera)), Center.x, 400, Center.z);
		map.transform.rotation = Quaternion.Euler(90, 0, 0);
		Obj("TextureCamera", map.transform, typeof(Camera));

		GameObject mini = At(Obj("MiniMapCamera", null, typeof(Camera)), Center.x, 150, Center.z);
		mini.transform.rotation = Quaternion.Euler(90, 0, 0);
	}

	/// <summary>
	/// The story flowchart: its float "Var" is the story's progress (Scene_Island_0 unlocks houses at
	/// 5, 9 and 13).
	/// </summary>
	static Flowchart Flowcharts()
	{
		Flowchart story = Add<Flowchart>(Obj("Flowchart_Island", null));
		story.SetFloatVariable("Var", 0);

		Flowchart boat = Add<Flowchart>(Obj("Flowchart_PlayerBoat", null));
		boat.SetFloatVariable("Var", 0);
		return story;
	}

	// ---------------------------------------------------------------- UI

	/// <summary>
	/// The UI parts other objects point at.
	/// </summary>
	class Canvases
	{
		public GameObject inventory, insideButtons, outsideButtons, chest_0, chest_1;
		public SleepController sleep;
	}

	static Canvases UIs()
	{
		Canvases c = new Canvases();
		GameObject uis = Obj("UIs", null);
		Transform t = uis.transform;

		// PlayerUI: the HUD.
		GameObject playerUI = UI("PlayerUI", t, typeof(Canvas), typeof(CanvasGroup), typeof(CanvasScaler), typeof(Animator));
		Transform hud = playerUI.transform;
		State(playerUI.GetComponent<Animator>(), "Default", "idle", 0);
		State(playerUI.GetComponent<Animator>(), "centerText", "", 2.5f);
		Label("CenterText", hud);
		Label("LevelText", hud, "Lv1");
		Label("HpText", hud);
		Bar("HpSlider", hud, 0, 100, 100);
		Bar("MpSlider", hud, 0, 100, 100);
		Bar("ExpSlider", hud, 0, 100, 0);
		Press("OpenMap", hud);
		Press("OpenInventory", hud);
		Label("Text", Press("ActionButton", hud).transform);
		Label("Text", Press("JumpButton", hud).transform);
		c.outsideButtons = UI("OutsideButtons", hud);
		for (int i = 0; i < 6; i++)
		{
			Press("Slot_" + i, c.outsideButtons.transform);
		}
		GameObject touchPad = UI("PlayerTouchPad", hud, typeof(Image));
		GameObject circle = UI("Circle", touchPad.transform, typeof(RawImage));
		UI("Point", circle.transform, typeof(RawImage));
		GameObject miniMap = UI("MiniMap", hud, typeof(CanvasGroup), typeof(Image), typeof(PointerDown));
		UI("RawImage", miniMap.transform, typeof(RawImage));
		UI("Direction", miniMap.transform, typeof(Image));
		UI("Compass", miniMap.transform, typeof(Image));
		GameObject news = UI("NEWS", miniMap.transform);
		foreach (string letter in new[] { "N", "E", "W", "S" })
		{
			Label(letter, news.transform, letter);
		}
		// The floating text template (Hits, Tree, Rock, ... clone it).
		Label("Text", UI("HitTextObject", hud).transform);

		GameObject centerTextUI = UI("CenterTextUI", t, typeof(Animator));
		State(centerTextUI.GetComponent<Animator>(), "Default", "idle", 0);
		State(centerTextUI.GetComponent<Animator>(), "centerText", "", 2.5f);
		Label("Text", centerTextUI.transform);

		InventoryUI(t, c);
		SaveGameUI(t, c);
		SettingsUI(t);
		MapUI(t);

		// BoatUI: shown only while sailing.
		GameObject boatUI = UI("BoatUI", t, typeof(Canvas));
		boatUI.GetComponent<Canvas>().enabled = false;
		Press("OpenMap", boatUI.transform);
		GameObject boatPad = UI("BoatTouchPad", boatUI.transform, typeof(Image));
		GameObject boatCircle = UI("Circle", boatPad.transform, typeof(RawImage));
		UI("Point", boatCircle.transform, typeof(RawImage));
		Add<TouchBoatController>(boatPad);

		// ConfirmUI: the window first, then its close button, then the action button.
		GameObject confirm = UI("ConfirmUI", t, typeof(Canvas));
		GameObject window = UI("Window", confirm.transform, typeof(Image));
		Label("Message", window.transform);
		Press("Close", confirm.transform);
		Label("Text", UI("Button", confirm.transform, typeof(Image), typeof(Button)).transform);

		// Fungus's menu dialog, with the response panel DialoguePanel watches.
		GameObject menu = UI("MenuDialog", t, typeof(Canvas));
		GameObject responses = UI("ResponsePanel", menu.transform);
		for (int i = 0; i < 3; i++)
		{
			UI("Option_" + i, responses.transform, typeof(Image)).SetActive(false);
		}
		DialoguePanel dialogue = Add<DialoguePanel>(menu);
		dialogue.responsePanel = responses.transform;
		dialogue.bottomImage = Add<Image>(UI("BottomImage", menu.transform));

		// Chest and bundle each play their own sounds.
		GameObject chestObject = Obj("Chest", t, typeof(AudioSource));
		GameObject bundleObject = Obj("Bundle", t, typeof(AudioSource));

		// The UI scripts on UIs.
		Add<UIAudio>(uis);
		c.sleep = Add<SleepController>(uis);
		Add<PlayerUIController>(uis);
		Add<MapController>(uis);
		Add<MiniMapController>(uis).miniMap = miniMap;
		Add<ConfirmUIController>(uis);
		Add<RateAppController>(uis);
		Wire(uis, c, chestObject, bundleObject);
		return c;
	}

	static void InventoryUI(Transform uis, Canvases c)
	{
		GameObject inventoryUI = UI("InventoryUI", uis, typeof(Canvas));
		Transform t = inventoryUI.transform;

		GameObject icons = UI("Icons", t);
		foreach (string button in new[] { "OpenSave", "OpenSettings", "OpenCraftList", "CloseInventory" })
		{
			Add<ButtonColor>(Press(button, icons.transform).gameObject);
		}

		GameObject left = UI("LeftPanel", t, typeof(Image));
		c.inventory = Slots("Inventory", left.transform, 16);
		GameObject right = UI("RightPanel", t, typeof(Image));
		c.insideButtons = Slots("InsideButtons", right.transform, 6);

		GameObject chest = UI("ChestPanel", t, typeof(Image));
		c.chest_0 = Slots("ChestSlots_0", chest.transform, 16);
		c.chest_1 = Slots("ChestSlots_1", chest.transform, 16);
		GameObject backAndNext = UI("BackAndNext", chest.transform);
		foreach (string button in new[] { "Back", "Next" })
		{
			Add<PointerEnter>(Press(button, backAndNext.transform).gameObject);
		}
		Label("Text", backAndNext.transform, "1/2");
		Press("CloseChest", chest.transform);

		GameObject craft = UI("CraftPanel", t, typeof(Image));
		GameObject craftImage = UI("CraftImage", craft.transform, typeof(Image));
		UI("Icon", craftImage.transform, typeof(RawImage));
		Label("CraftName", craft.transform);
		Press("CraftButton", craft.transform);
		for (int i = 0; i < 4; i++)
		{
			Requirement("Requirement_" + i, craft.transform);
		}
		Press("CloseCraft", craft.transform);

		GameObject craftList = UI("CraftList", t, typeof(Image));
		Label("Text", UI("Title", craftList.transform).transform, "Craft List");
		UI("Content", craftList.transform);
		Press("CloseCraftList", craftList.transform);
		ListPanel("CraftItemPanel", craftList.transform, false);

		GameObject shop = UI("ShopPanel", t, typeof(Image));
		UI("Content", shop.transform);
		Press("CloseShop", shop.transform);
		ListPanel("ShopItemPanel", shop.transform, true);

		GameObject sell = UI("SellPanel", t, typeof(Image));
		UI("ItemPanel", sell.transform, typeof(Image), typeof(SellDropHandler));
		Press("SellButton", sell.transform);
		Label("PriceText", sell.transform);
		Press("CloseSell", sell.transform);

		GameObject bundle = UI("BundlePanel", t, typeof(Image));
		Slots("RequiredItems", bundle.transform, 4);
		GameObject dropped = Slots("DroppedItems", bundle.transform, 4);
		foreach (Transform slot in dropped.transform)
		{
			Add<BundleDropHandler>(slot.gameObject);
		}
		Press("CloseBundle", bundle.transform);

		Label("InfoText", t);
		Label("GoldText", t);

		Items(UI("InvisibleItems", t).transform);
	}

	/// <summary>
	/// A recipe row of the craft panel: "Icon" (child 0 RawImage), "Name" and "Number".
	/// </summary>
	static void Requirement(string name, Transform parent)
	{
		GameObject row = UI(name, parent);
		UI("Image", UI("Icon", row.transform).transform, typeof(RawImage));
		Label("Name", row.transform);
		Label("Number", row.transform);
	}

	/// <summary>
	/// The row template the craft list and the shop clone: hidden (alpha 0) until cloned.
	/// </summary>
	static void ListPanel(string name, Transform parent, bool price)
	{
		GameObject panel = UI(name, parent, typeof(CanvasGroup), typeof(Image), typeof(PointerDown));
		CanvasGroup group = panel.GetComponent<CanvasGroup>();
		group.alpha = 0;
		group.blocksRaycasts = false;
		UI("Image", UI("Icon", panel.transform).transform, typeof(RawImage));
		Label("Name", panel.transform);
		if (price)
		{
			Label("Price", panel.transform);
		}
	}

	static void SaveGameUI(Transform uis, Canvases c)
	{
		GameObject saveGameUI = UI("SaveGameUI", uis, typeof(Canvas));
		Transform t = saveGameUI.transform;
		Press("QuitButton", t);
		Press("CloseSave", t);
		Add<Flowchart>(Obj("Flowchart", t));
		GameObject content = UI("Content", t);
		Label("Text", Press("SaveNewPanel", content.transform).transform, "New Save");
		GameObject panel = UI("SaveDataPanel", t, typeof(CanvasGroup), typeof(Image), typeof(PointerDown));
		CanvasGroup group = panel.GetComponent<CanvasGroup>();
		group.alpha = 0;
		group.blocksRaycasts = false;
		foreach (string label in new[] { "Number", "Level", "Golds", "Date", "Time" })
		{
			Label(label, panel.transform);
		}
		Label("SaveText", t, "Save Game");
	}

	static void SettingsUI(Transform uis)
	{
		GameObject settingsUI = UI("SettingsUI", uis, typeof(Canvas));
		Transform t = settingsUI.transform;
		Add<Toggle>(UI("FullScreen", t, typeof(Image)));
		foreach (string dropdown in new[] { "Resolution", "ShadowType", "VSync" })
		{
			Add<Dropdown>(UI(dropdown, t, typeof(Image)));
		}
		Bar("Density", t, 0, 1, 0.25f);
		Bar("Far", t, 15, 1000, 250);
		Bar("Sensitivity", t, 0.1f, 5, 1);
		Bar("Distance", t, 0.5f, 20, 6);
		Bar("Music", t, 0, 1, 0.5f);
		Bar("Sound", t, 0, 1, 0.75f);
		Bar("FrameRate", t, 15, 60, 30);
		foreach (string button in new[] { "Reset", "OK" })
		{
			Label("Text", UI(button, t, typeof(Image), typeof(Button)).transform, button);
		}
		Press("CloseSettings", t);
	}

	static void MapUI(Transform uis)
	{
		GameObject mapUI = UI("MapUI", uis);
		Transform t = mapUI.transform;
		UI("RawImage", t, typeof(RawImage));
		UI("Pins", t);
		// Pin templates: the default pin and one per icon name AddPin is given.
		foreach (string icon in new[] { "Pin", "Home", "Blacksmith", "Alchemy", "Tavern", "Dock", "Boat", "Bird", "Fire" })
		{
			Label("Text", UI(icon, t, typeof(CanvasGroup), typeof(Image)).transform);
		}
		GameObject mapPlayer = UI("MapPlayer", t, typeof(Image));
		UI("Direction", mapPlayer.transform, typeof(Image));
		Press("CloseMap", t);
	}

	/// <summary>
	/// Sets the inspector fields of the UI scripts on UIs.
	/// </summary>
	static void Wire(GameObject uis, Canvases c, GameObject chestObject, GameObject bundleObject)
	{
		Transform t = uis.transform;
		Transform inv = t.Find("InventoryUI");
		Text infoText = inv.Find("InfoText").GetComponent<Text>();
		Text goldText = inv.Find("GoldText").GetComponent<Text>();
		RectTransform left = inv.Find("LeftPanel").GetComponent<RectTransform>();

		InventoryController ic = Add<InventoryController>(uis);
		ic.inventory = c.inventory;
		ic.insideButtons = c.insideButtons;
		ic.outsideButtons = c.outsideButtons;
		ic.invisibleItems = inv.Find("InvisibleItems").gameObject;
		ic.icons = inv.Find("Icons").gameObject;
		ic.leftPanel = left.gameObject;
		ic.rightPanel = inv.Find("RightPanel").gameObject;
		ic.chestPanel = inv.Find("ChestPanel").gameObject;
		ic.craftPanel = inv.Find("CraftPanel").gameObject;
		ic.craftList = inv.Find("CraftList").gameObject;
		ic.shopPanel = inv.Find("ShopPanel").gameObject;
		ic.sellPanel = inv.Find("SellPanel").gameObject;
		ic.bundlePanel = inv.Find("BundlePanel").gameObject;
		ic.infoText = infoText;
		ic.goldText = goldText;

		CraftController craft = Add<CraftController>(uis);
		Transform craftPanel = inv.Find("CraftPanel");
		craft.left = left;
		craft.craft = craftPanel.GetComponent<RectTransform>();
		craft.craftButton = craftPanel.Find("CraftButton").GetComponent<PointerDown>();
		craft.craftName = craftPanel.Find("CraftName").GetComponent<Text>();
		craft.craftImage = craftPanel.Find("CraftImage").gameObject;
		craft.requirements = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			craft.requirements[i] = craftPanel.Find("Requirement_" + i).gameObject;
		}
		craft.infoText = infoText;
		craft.goldText = goldText;

		CraftListController craftList = Add<CraftListController>(uis);
		craftList.craftList = inv.Find("CraftList").gameObject;
		craftList.content = inv.Find("CraftList/Content").gameObject;
		craftList.craftItemPanel = inv.Find("CraftList/CraftItemPanel").gameObject;

		ShopController shop = Add<ShopController>(uis);
		shop.leftPanel = left;
		shop.shopPanel = inv.Find("ShopPanel").GetComponent<RectTransform>();
		shop.content = inv.Find("ShopPanel/Content").gameObject;
		shop.shopItemPanel = inv.Find("ShopPanel/ShopItemPanel").gameObject;
		shop.goldText = goldText;
		shop.infoText = infoText;

		SellController sell = Add<SellController>(uis);
		sell.leftPanel = left;
		sell.sellPanel = inv.Find("SellPanel").GetComponent<RectTransform>();
		sell.itemPanel = inv.Find("SellPanel/ItemPanel").GetComponent<RectTransform>();
		sell.sellButton = inv.Find("SellPanel/SellButton").GetComponent<PointerDown>();
		sell.priceText = inv.Find("SellPanel/PriceText").GetComponent<Text>();
		sell.goldText = goldText;
		sell.infoText = infoText;
		sell.acceptedItems = new List<string>();

		ChestController chest = Add<ChestController>(chestObject);
		chest.icons = ic.icons;
		chest.left = left;
		chest.right = inv.Find("RightPanel").GetComponent<RectTransform>();
		chest.chest = inv.Find("ChestPanel").GetComponent<RectTransform>();
		chest.slots_0 = c.inventory.transform;
		chest.chestSlots_0 = c.chest_0.transform;
		chest.chestSlots_1 = c.chest_1.transform;
		chest.backAndNext = inv.Find("ChestPanel/BackAndNext").gameObject;
		chest.information = infoText.gameObject;
		chest.openClip = Clip("ChestOpen");
		chest.closeClip = Clip("ChestClose");

		BundleController bundle = Add<BundleController>(bundleObject);
		bundle.leftPanel = left;
		bundle.bundlePanel = inv.Find("BundlePanel").GetComponent<RectTransform>();
		bundle.requiredItems = inv.Find("BundlePanel/RequiredItems").GetComponent<RectTransform>();
		bundle.droppedItems = inv.Find("BundlePanel/DroppedItems").GetComponent<RectTransform>();
		bundle.closeBundle = inv.Find("BundlePanel/CloseBundle").GetComponent<PointerDown>();
		bundle.infoText = infoText;
		bundle.openClip = Clip("BundleOpen");
		bundle.closeClip = Clip("BundleClose");
		bundle.droppedClip = Clip("BundleDropped");
		bundle.completeClip = Clip("BundleComplete");

		SaveGameController save = Add<SaveGameController>(uis);
		Transform saveUI = t.Find("SaveGameUI");
		save.content = saveUI.Find("Content");
		save.saveNewPanel = saveUI.Find("Content/SaveNewPanel").gameObject;
		save.saveDataPanel = saveUI.Find("SaveDataPanel").gameObject;
		save.saveText = saveUI.Find("SaveText").GetComponent<Text>();
		save.inventory = c.inventory.transform;
		save.insideButtons = c.insideButtons.transform;
		save.outsideButtons = c.outsideButtons.transform;
		save.chest_0 = c.chest_0.transform;
		save.chest_1 = c.chest_1.transform;
		// The quit button's block: back to the title.
		UnityHost.SetBlock(saveUI.Find("Flowchart").GetComponent<Flowchart>(), "New Block", () => save.BackToMainMenu());

		SettingsController settings = Add<SettingsController>(uis);
		Transform set = t.Find("SettingsUI");
		settings.fullScreenToggle = set.Find("FullScreen").GetComponent<Toggle>();
		settings.resolutionDropdown = set.Find("Resolution").GetComponent<Dropdown>();
		settings.shadowTypeDropdown = set.Find("ShadowType").GetComponent<Dropdown>();
		settings.vSyncDropdown = set.Find("VSync").GetComponent<Dropdown>();
		settings.densitySlider = set.Find("Density").GetComponent<Slider>();
		settings.farSlider = set.Find("Far").GetComponent<Slider>();
		settings.sensitivitySlider = set.Find("Sensitivity").GetComponent<Slider>();
		settings.distanceSlider = set.Find("Distance").GetComponent<Slider>();
		settings.musicSlider = set.Find("Music").GetComponent<Slider>();
		settings.soundSlider = set.Find("Sound").GetComponent<Slider>();
		settings.frameRateSlider = set.Find("FrameRate").GetComponent<Slider>();
		settings.resetButton = set.Find("Reset").GetComponent<Button>();
		settings.okButton = set.Find("OK").GetComponent<Button>();

		MapController map = uis.GetComponent<MapController>();
		map.pins = t.Find("MapUI/Pins").gameObject;
		map.pin = t.Find("MapUI/Pin").gameObject;
	}

	// ---------------------------------------------------------------- item templates

	/// <summary>
	/// The item templates under the inventory's invisible items. FindInvisibleItem looks them up by
	/// name; a slot holds a clone as its only child.
	/// </summary>
	static void Items(Transform parent)
	{
		Tool(parent, "Axe", "attack_axe", 20, 2, new[] { "Wood", "Stone" }, new[] { 5, 2 }, 100, "Cuts trees.");
		Tool(parent, "Pickaxe", "attack_pickaxe", 20, 2, new[] { "Wood", "Stone" }, new[] { 5, 5 }, 100, "Breaks rocks.");
		Tool(parent, "Hoe", "attack_hoe", 20, 2, new[] { "Wood", "Stone" }, new[] { 5, 2 }, 80, "Cuts bushes and grass.");
		Tool(parent, "Sword", "attack_sword", 30, 3, new[] { "Wood", "Stone", "Gold" }, new[] { 2, 5, 100 }, 300, "A weapon for fights.");

		UseItemButton apple = Add<UseItemButton>(Item(parent, "Apple", 1, null, null, 10, "Eat it to heal 20 hp."));
		apple.animationName = "eat";
		apple.hp = 20;
		Item(parent, "Wood", 1, null, null, 5, "Material for crafting.");
		Item(parent, "Stone", 1, null, null, 5, "Material for crafting.");
		Item(parent, "Leaves", 1, null, null, 2, "Material for crafting.");
		Item(parent, "Berry", 1, null, null, 5, "A sweet berry.");
		Item(parent, "Fiber", 1, null, null, 2, "Material for crafting.");
		Item(parent, "Iron", 1, null, null, 20, "Material for crafting.");
		Item(parent, "Meat", 1, null, null, 15, "Food from a boar.");
		Item(parent, "Arrow", 1, null, null, 2, "Ammunition for a bow.");
		Item(parent, "Tent", 3, new[] { "Wood", "Leaves" }, new[] { 10, 10 }, 200, "Set it up to sleep and save.");
		Item(parent, "Campfire", 2, new[] { "Wood", "Stone" }, new[] { 5, 5 }, 50, "Set it up to cook and craft.");
		Item(parent, "Torch", 1, new[] { "Wood", "Fiber" }, new[] { 2, 2 }, 20, "Light in the night.");
	}

	/// <summary>
	/// A stackable item: its number shows on the child "Number". The template holds 0, as
	/// AddItem and AddOnlyInventory add the count to a fresh clone.
	/// </summary>
	static GameObject Item(Transform parent, string name, float craftTime, string[] resources, int[] numbers, int price, string info)
	{
		GameObject item = UI(name, parent, typeof(RawImage), typeof(PointerDown), typeof(DragHandler));
		item.GetComponent<RawImage>().texture = Tex(name);
		// The drag stays on: an item that came into the inventory since it was last opened must still
		// drag onto the sell and bundle panels (only the outside bar's SetOutsideButtons turns it off).
		ItemData data = Add<ItemData>(item);
		data.number = 0;
		data.craftTime = craftTime;
		data.resourceNames = resources ?? new string[0];
		data.resourceNumbers = numbers ?? new int[0];
		data.price = price;
		data.info = info;
		Label("Number", item.transform, "0");
		return item;
	}

	/// <summary>
	/// A tool or weapon: singular, its number is its durability, and pressing it draws and swings the
	/// weapon of the same name under PlayerWeapons.
	/// </summary>
	static void Tool(Transform parent, string name, string animation, float value, float craftTime, string[] resources, int[] numbers, int price, string info)
	{
		GameObject item = Item(parent, name, craftTime, resources, numbers, price, info);
		ItemData data = item.GetComponent<ItemData>();
		data.singular = true;
		data.number = 100;
		item.transform.GetChild(0).GetComponent<Text>().text = string.Empty;
		Add<Durability>(item).max = 100;
		AttackItemButton attack = Add<AttackItemButton>(item);
		attack.weaponName = name;
		attack.animationName = animation;
		attack.value = value;
	}

	// ---------------------------------------------------------------- prefab templates

	/// <summary>
	/// What a scene's prefab assets would be: templates under an inactive object that is never
	/// switched on, so they run nothing themselves; spawners and scripts clone them.
	/// </summary>
	class Templates
	{
		public GameObject tree, rock, bush, grass, boar, golem, gunner, slave, warlord, warrior;
		public GameObject camp, arrow, bullet, bomb;
		public GameObject[] tents;
		public GameObject[] effects;
	}

	static Templates prefab;

	static void Prefabs()
	{
		GameObject root = new GameObject("Prefabs");
		root.SetActive(false);
		Transform t = root.transform;
		prefab = new Templates();

		GameObject apple = Pickup("Apple", t, "Apple", 1, typeof(Rigidbody));
		GameObject stone = Pickup("Stone", t, "Stone", 1, typeof(Rigidbody));
		GameObject berry = Pickup("Berry", t, "Berry", 1, typeof(Rigidbody));

		// Tree: the axe cuts it; Trunk and Leaves are its drops.
		prefab.tree = Obj("Tree", t, typeof(BoxCollider), typeof(AudioSource), typeof(MeshRenderer));
		Box(prefab.tree, new Vector3(1, 6, 1), new Vector3(0, 3, 0), false);
		HealthBar("EnemyCanvas", prefab.tree.transform, 2);
		Pickup("Trunk", prefab.tree.transform, "Wood", 3);
		Pickup("Leaves", prefab.tree.transform, "Leaves", 2);
		At(Obj("Spawner", prefab.tree.transform), 1, 0.5f, 0);
		Tree tree = Add<Tree>(prefab.tree);
		tree.hasItem = true;
		tree.fruit = apple;
		tree.fruitRate = 30;
		tree.audioDamaged = Clip("TreeDamaged");
		tree.audioDie = Clip("TreeDie");

		// Rock: the pickaxe breaks it; it drops Stone (2 in 3) or Iron.
		prefab.rock = Obj("Rock", t, typeof(BoxCollider), typeof(AudioSource), typeof(MeshRenderer));
		Box(prefab.rock, new Vector3(1.5f, 1.2f, 1.5f), new Vector3(0, 0.6f, 0), false);
		HealthBar("Canvas", prefab.rock.transform, 1.5f);
		// Set 1 up: the broken rock sinks about 1 into the ground (Rock.Die), bringing them down to it.
		At(Pickup("Stones", prefab.rock.transform, "Stone", 3), 0, 1, 0);
		At(Pickup("Iron", prefab.rock.transform, "Iron", 1), 0, 1, 0);
		At(Obj("Spawner", prefab.rock.transform), 0, 1, 0);
		Rock rock = Add<Rock>(prefab.rock);
		rock.hasItem = true;
		rock.fruit = stone;
		rock.fruitRate = 30;
		rock.audioDamaged = Clip("RockDamaged");
		rock.audioDie = Clip("RockDie");

		// Bush: the hoe trims it to its "Trimed" grass; it drops Berries.
		prefab.bush = Obj("Bush", t, typeof(MeshRenderer), typeof(SphereCollider), typeof(AudioSource));
		prefab.bush.GetComponent<SphereCollider>().radius = 0.8f;
		prefab.bush.GetComponent<SphereCollider>().center = new Vector3(0, 0.8f, 0);
		// The trim switches the SphereCollider off; the berries are picked up through this trigger,
		// low on the ground, under the tools' swing.
		Add<BoxCollider>(prefab.bush);
		Box(prefab.bush, new Vector3(1.6f, 0.4f, 1.6f), new Vector3(0, 0.2f, 0), true);
		HealthBar("EnemyCanvas", prefab.bush.transform, 1.5f);
		GameObject trimed = Obj("Trimed", prefab.bush.transform, typeof(MeshRenderer), typeof(SphereCollider));
		trimed.GetComponent<MeshRenderer>().enabled = false;
		trimed.GetComponent<SphereCollider>().center = new Vector3(0, 0.5f, 0);
		Add<Grass>(trimed).enabled = false;
		At(Obj("Spawner", prefab.bush.transform), 0, 0.5f, 0);
		Add<ItemObject>(prefab.bush);
		Drop(prefab.bush, "Berry", 3);
		Bush bush = Add<Bush>(prefab.bush);
		bush.hasItem = true;
		bush.fruit = berry;
		bush.fruitRate = 30;
		bush.audioDamaged = Clip("BushDamaged");
		bush.audioDie = Clip("BushDie");

		// Grass: the hoe cuts it at once; it leaves Fiber.
		prefab.grass = Obj("Grass", t, typeof(MeshRenderer), typeof(SphereCollider), typeof(AudioSource));
		prefab.grass.GetComponent<SphereCollider>().radius = 0.5f;
		prefab.grass.GetComponent<SphereCollider>().center = new Vector3(0, 0.5f, 0);
		// The cut switches the SphereCollider off; the fiber is picked up through this trigger, low on
		// the ground, under the hoe's swing (Grass takes every hoe hit its colliders get).
		Add<BoxCollider>(prefab.grass);
		Box(prefab.grass, new Vector3(1, 0.4f, 1), new Vector3(0, 0.2f, 0), true);
		Add<Canvas>(UI("EnemyCanvas", prefab.grass.transform));
		At(Obj("Spawner", prefab.grass.transform), 0, 0.3f, 0);
		Add<ItemObject>(prefab.grass);
		Drop(prefab.grass, "Fiber", 2);
		Grass grass = Add<Grass>(prefab.grass);
		grass.hasItem = true;
		grass.fruit = apple;
		grass.audioDamaged = Clip("GrassDamaged");

		Enemies(t);
		Camp(t);

		// Hits' prefabs: projectiles and effects (effects play a sound on their AudioSource).
		prefab.arrow = Obj("Arrow", t, typeof(Rigidbody), typeof(BoxCollider));
		Box(prefab.arrow, new Vector3(0.1f, 0.1f, 0.8f), Vector3.zero, true);
		Add<ItemObject>(prefab.arrow).enabled = false;
		Drop(prefab.arrow, "Arrow", 1);
		prefab.bullet = Obj("Bullet", t, typeof(Rigidbody), typeof(SphereCollider));
		prefab.bullet.GetComponent<SphereCollider>().isTrigger = true;
		prefab.bomb = Obj("Bomb", t, typeof(Rigidbody), typeof(SphereCollider), typeof(AudioSource));
		prefab.bomb.GetComponent<SphereCollider>().isTrigger = true;
		prefab.bomb.tag = "bomb";
		string[] effects = { "GunShot", "GunHit", "HammerHit", "HitAnimal", "BombDamaged", "PlayerDamaged", "GreenDamaged", "RedDamaged", "Damaged", "Parry", "Block" };
		prefab.effects = new GameObject[effects.Length];
		for (int i = 0; i < effects.Length; i++)
		{
			prefab.effects[i] = Obj(effects[i], t, typeof(AudioSource));
		}
	}

	static void Box(GameObject go, Vector3 size, Vector3 center, bool trigger)
	{
		BoxCollider box = go.GetComponent<BoxCollider>();
		box.size = size;
		box.center = center;
		box.isTrigger = trigger;
	}

	/// <summary>
	/// A pick-up (trigger BoxCollider + ItemObject) giving number of item.
	/// </summary>
	static GameObject Pickup(string name, Transform parent, string item, int number, params Type[] more)
	{
		GameObject go = Obj(name, parent, typeof(BoxCollider));
		Box(go, new Vector3(1, 1, 1), new Vector3(0, 0.5f, 0), true);
		foreach (Type type in more)
		{
			go.AddComponent(type);
		}
		Add<ItemObject>(go);
		Drop(go, item, number);
		return go;
	}

	static void Drop(GameObject go, string item, int number)
	{
		ItemObject io = go.GetComponent<ItemObject>();
		io.itemName = item;
		io.number = number;
	}

	static void Enemies(Transform t)
	{
		// Boar: Animation clips by name, AnimalHealth, its tusks hit the player.
		prefab.boar = Obj("Boar", t, typeof(Animation), typeof(AudioSource), typeof(BoxCollider));
		Box(prefab.boar, new Vector3(0.8f, 0.8f, 1.5f), new Vector3(0, 0.4f, 0), false);
		HealthBar("EnemyCanvas", prefab.boar.transform, 1.5f);
		Hitbox(prefab.boar.transform, "Tusks", "enemyWeapon", new Vector3(0, 0.4f, 0.9f));
		AnimalHealth boarHealth = Add<AnimalHealth>(prefab.boar);
		boarHealth.hp = 60;
		boarHealth.exp = 15;
		Add<EnemyAttack>(prefab.boar);
		Add<ItemObject>(prefab.boar);
		Drop(prefab.boar, "Meat", 2);
		Roaming(prefab.boar);
		Add<Boar>(prefab.boar).audioAttack = Clip("BoarAttack");

		prefab.golem = Enemy("Golem", t, 300, 50, "Iron", 3);
		Hitbox(prefab.golem.transform, "Foot", "enemyFoot", new Vector3(0, 0.2f, 1));
		Add<EnemyGolem>(prefab.golem);

		prefab.gunner = Enemy("RatkinGunner", t, 80, 20, "Arrow", 5);
		Add<EnemyRatkinGunner>(prefab.gunner).gunPoint = At(Obj("GunPoint", prefab.gunner.transform), 0, 1.2f, 0.8f);
		prefab.slave = Enemy("RatkinSlave", t, 60, 10, "Fiber", 3);
		Add<EnemyRatkinSlave>(prefab.slave);
		prefab.warlord = Enemy("RatkinWarlord", t, 200, 40, "Iron", 2);
		Add<EnemyRatkinWarlord>(prefab.warlord);
		prefab.warrior = Enemy("RatkinWarrior", t, 100, 20, "Stone", 3);
		Add<EnemyRatkinWarrior>(prefab.warrior);
		foreach (GameObject enemy in new[] { prefab.golem, prefab.gunner, prefab.slave, prefab.warlord, prefab.warrior }) Fighter(enemy);
	}

	/// <summary>
	/// An Animator enemy: EnemyHealth with its bar ("EnemyCanvas"), EnemyAttack, EnemyAudio, a weapon
	/// collider and a drop.
	/// </summary>
	static GameObject Enemy(string name, Transform parent, float hp, float exp, string item, int number)
	{
		GameObject go = Obj(name, parent, typeof(Animator), typeof(AudioSource), typeof(BoxCollider));
		Box(go, new Vector3(0.8f, 1.8f, 0.8f), new Vector3(0, 0.9f, 0), false);
		Animator anim = go.GetComponent<Animator>();
		State(anim, "idle", "idle", 0);
		State(anim, "walk", "walk", 0);
		for (int i = 0; i < 12; i++)
		{
			State(anim, "attack_" + i, "attack", 1f);
		}
		foreach (string state in new[] { "damaged", "parry", "block", "fire", "win" })
		{
			State(anim, state, state, 0.5f);
		}
		State(anim, "die", "die", 1000);
		HealthBar("EnemyCanvas", go.transform, 2.2f);
		Hitbox(go.transform, "Weapon", "enemyWeapon", new Vector3(0.3f, 1, 0.8f));
		EnemyHealth health = Add<EnemyHealth>(go);
		health.hp = hp;
		health.exp = exp;
		Add<EnemyAttack>(go);
		Add<EnemyAudio>(go).attack_0 = Clip(name + "Attack");
		Add<ItemObject>(go);
		Drop(go, item, number);
		Roaming(go);
		return go;
	}

	/// <summary>
	/// TargetSpawner switches OutOfPlayer on for what it spawns around the player.
	/// </summary>
	static void Roaming(GameObject go)
	{
		OutOfPlayer outOfPlayer = Add<OutOfPlayer>(go);
		outOfPlayer.destroy = true;
		outOfPlayer.range = 60;
		outOfPlayer.enabled = false;
	}

	static GameObject Hitbox(Transform parent, string name, string tag, Vector3 position)
	{
		GameObject weapon = At(Obj(name, parent, typeof(BoxCollider)), position.x, position.y, position.z);
		Box(weapon, new Vector3(0.4f, 0.4f, 0.6f), Vector3.zero, true);
		weapon.tag = tag;
		return weapon;
	}

	/// <summary>
	/// The goblin camp: a campfire (child 0, with "Heat Particles") and tents around it.
	/// </summary>
	static void Camp(Transform t)
	{
		prefab.camp = Obj("Goblin's Camp", t);
		GameObject campfire = Obj("Campfire", prefab.camp.transform, typeof(BoxCollider));
		Box(campfire, new Vector3(4, 2, 4), new Vector3(0, 1, 0), true);
		Obj("Heat Particles", campfire.transform).tag = "particle";
		Obj("Fire", campfire.transform, typeof(MeshRenderer)).tag = "campfire";
		Crafter crafter = Add<Crafter>(campfire);
		crafter.items = new[] { "Torch" };
		Add<EnemyCamp>(prefab.camp);

		prefab.tents = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			GameObject tent = Obj("Tent_" + i, t, typeof(BoxCollider), typeof(AudioSource), typeof(MeshRenderer));
			// The spawners turn a tent -90 degrees about x, so its local z is up.
			Box(tent, new Vector3(3, 3, 2.5f), new Vector3(0, 0, 1.25f), false);
			HealthBar("EnemyCanvas", tent.transform, 3);
			Obj("Spawner", tent.transform);
			EnemyTent enemyTent = Add<EnemyTent>(tent);
			enemyTent.hp = 150 + 50 * i;
			enemyTent.exp = 10 + 5 * i;
			enemyTent.audioDamaged = Clip("TentDamaged");
			enemyTent.audioDie = Clip("TentDie");
			prefab.tents[i] = tent;
		}
	}

	// ---------------------------------------------------------------- world

	static Transform World(Flowchart story)
	{
		// Houses wait, inactive, under "GameObjects" until HouseSpawner places them; the dock and the
		// boat house templates wait there too.
		GameObject gameObjects = Obj("GameObjects", null);
		Transform t = gameObjects.transform;
		GameObject home = House("Home", t);
		At(Obj("HomeFront", home.transform), 0, 0, 5);
		HomeChest(home.transform);
		NPCHouse("Blacksmith", t, "Smith", flowchart => UnityHost.SetBlock(flowchart, "New Block", () =>
		{
			ShopController shop = GameObject.Find("UIs").GetComponent<ShopController>();
			shop.OpenShop();
			shop.SetShopItems(new[] { "Axe", "Pickaxe", "Hoe", "Sword", "Torch" });
		}));
		NPCHouse("Alchemy", t, "Alchemist", flowchart => UnityHost.SetBlock(flowchart, "New Block", () =>
		{
			GameObject.Find("UIs").GetComponent<SellController>().OpenSell(new[] { "Apple", "Berry", "Meat", "Wood", "Stone", "Iron", "Fiber", "Leaves" });
		}));
		NPCHouse("Tavern", t, "Innkeeper", flowchart => UnityHost.SetBlock(flowchart, "New Block", () =>
		{
			BundleController bundle = FindBundle();
			bundle.OpenBundle();
			bundle.SetRequiredItems(new[] { "Wood", "Stone" }, new[] { 10, 10 });
		}));
		GameObject dock = Obj("Dock", t, typeof(BoxCollider), typeof(MeshRenderer));
		Box(dock, new Vector3(3, 0.5f, 8), new Vector3(0, 0, 0), false);
		dock.SetActive(false);
		GameObject boatHouse = Obj("Boat House", t, typeof(BoxCollider), typeof(MeshRenderer));
		Box(boatHouse, new Vector3(6, 4, 6), new Vector3(0, 2, 0), false);
		Obj("Boat", boatHouse.transform, typeof(MeshRenderer));
		boatHouse.SetActive(false);

		Add<Skyboxes>(Obj("Skyboxes", null));

		GameObject hitsObject = Obj("Hits", null, typeof(AudioSource), typeof(AudioSource));
		Hits hits = Add<Hits>(hitsObject);
		hits.arrow = prefab.arrow;
		hits.bullet = prefab.bullet;
		hits.bomb = prefab.bomb;
		hits.gunShot = prefab.effects[0];
		hits.gunHit = prefab.effects[1];
		hits.hammerHit = prefab.effects[2];
		hits.hitAnimal = prefab.effects[3];
		hits.bombDamaged = prefab.effects[4];
		hits.playerDamaged = prefab.effects[5];
		hits.greenDamaged = prefab.effects[6];
		hits.redDamaged = prefab.effects[7];
		hits.damaged = prefab.effects[8];
		hits.parry = prefab.effects[9];
		hits.block = prefab.effects[10];
		hits.openDoor = Clip("OpenDoor");
		hits.closeDoor = Clip("CloseDoor");
		hits.gunShotClip = Clip("GunShot");
		hits.gunHitClip = Clip("GunHit");
		hits.hammerClip = Clip("Hammer");
		hits.hitAnimalClip = Clip("HitAnimal");
		hits.bombDamagedClip = Clip("BombDamaged");
		hits.playerDamagedClip = Clip("PlayerDamaged");
		hits.damagedClip = Clip("Damaged");
		hits.parryClip = Clip("Parry");
		hits.blockClip = Clip("Block");
		hits.whooshClip = Clip("Whoosh");
		hits.bowClip = Clip("Bow");
		hits.gunClip = Clip("Gun");
		hits.getItemClip = Clip("GetItem");
		hits.addItemClip = Clip("AddItem");
		hits.levelUpClip = Clip("LevelUp");
		hits.breakToolClip = Clip("BreakTool");

		// What the quick bar's Tent, Campfire and Torch would set on the terrain (hidden by
		// PlayerUIController.ClickSlot).
		GameObject sets = Obj("SetsOnTerrain", null);
		foreach (string set in new[] { "Tent", "Campfire", "Torch" })
		{
			Obj(set, sets.transform, typeof(MeshRenderer)).SetActive(false);
		}

		GameObject seasons = Obj("Seasons", null);
		Controller season = Add<Controller>(seasons);
		season.spring = Obj("Spring", seasons.transform);
		season.winter = Obj("Winter", seasons.transform);
		season.winter.SetActive(false);

		Add<Scene_Island_0>(Obj("Scene_Island_0", null)).flowchart = story;
		return t;
	}

	static BundleController FindBundle()
	{
		return GameObject.Find("UIs").transform.Find("Bundle").GetComponent<BundleController>();
	}

	/// <summary>
	/// An inactive house: walls, and "FrontPosition" where its villager steps out.
	/// </summary>
	static GameObject House(string name, Transform parent)
	{
		GameObject house = Obj(name, parent, typeof(MeshRenderer));
		GameObject walls = Obj("Walls", house.transform, typeof(BoxCollider));
		Box(walls, new Vector3(4, 3, 4), new Vector3(0, 1.5f, 0), false);
		At(Obj("FrontPosition", house.transform), 0, 0, 4);
		house.SetActive(false);
		return house;
	}

	/// <summary>
	/// The chest at home: standing at it and pressing Jump (or the jump button) opens it.
	/// </summary>
	static void HomeChest(Transform home)
	{
		GameObject chest = At(Obj("Chest", home, typeof(BoxCollider)), 0, 0, 3);
		Box(chest, new Vector3(1.5f, 2, 1.5f), new Vector3(0, 1, 0), true);
		Flowchart flowchart = Add<Flowchart>(Obj("Flowchart_Chest", chest.transform));
		UnityHost.SetBlock(flowchart, "New Block", () => GameObject.Find("UIs").transform.Find("Chest").GetComponent<ChestController>().OpenChest());
		TriggerFlowchart trigger = Add<TriggerFlowchart>(chest);
		trigger.flowchart = flowchart;
		trigger.onTriggerEnter = false;
		trigger.buttonName = "Open";
	}

	/// <summary>
	/// A villager's house: NPCInOrOut sends the villager in and out while the player is in the
	/// house's trigger (ActiveEnter); talking runs the house flowchart's "New Block".
	/// </summary>
	static void NPCHouse(string name, Transform parent, string villagerName, Action<Flowchart> blocks)
	{
		GameObject house = House(name, parent);
		BoxCollider area = Add<BoxCollider>(house);
		area.isTrigger = true;
		area.size = new Vector3(12, 4, 12);
		area.center = new Vector3(0, 2, 0);
		Add<ActiveEnter>(house);
		Flowchart flowchart = Add<Flowchart>(Obj("Flowchart_" + name, house.transform));
		flowchart.SetFloatVariable("Var", 0);
		blocks(flowchart);

		Transform[] spots = { At(Obj("Spot_0", house.transform), 1, 0, 1).transform, At(Obj("Spot_1", house.transform), -1, 0, 1).transform };
		GameObject villager = At(Obj(villagerName, house.transform, typeof(Animator), typeof(AudioSource)), 0, 0, 4);
		Animator anim = villager.GetComponent<Animator>();
		State(anim, "idle", "idle", 0);
		State(anim, "walk", "walk", 0);
		foreach (string state in new[] { "idleBreak", "sitDown", "sitUp", "win", "damaged", "parry", "block", "gun", "bow" })
		{
			State(anim, state, state, 1);
		}
		foreach (string attack in new[] { "sword_0", "sword_1", "sword_2", "shildBlow", "spear_0", "spear_1", "spear_2", "heavySword_0", "heavySword_1", "heavySword_2" })
		{
			State(anim, attack, "attack", 1);
		}
		State(anim, "die", "die", 1000);
		HealthBar("Canvas", villager.transform, 2);
		Add<Camera>(Obj("Camera", villager.transform)).enabled = false;
		NPCHealth health = Add<NPCHealth>(villager);
		health.hp = 200;
		health.neverDie = true;
		NPC npc = Add<NPC>(villager);
		npc.behaviour = global::Behaviour.Standing;
		npc.swim = false;
		Add<NPCAttack>(villager).weapon = global::Weapon.Sword;
		NPCNonNav nonNav = Add<NPCNonNav>(villager);
		nonNav.targets = spots;
		nonNav.staySeconds = new float[] { 8, 8 };
		nonNav.animNames = new[] { "idle", "idle" };
		nonNav.animLoops = new[] { 1, 1 };
		Add<NPCRange>(villager).radius = 30;
		Add<NPCAnimBreak>(villager).animName = "idleBreak";
		NPCFlowchart talk = Add<NPCFlowchart>(villager);
		talk.flowchart = flowchart;
		talk.onTriggerEnter = false;
		talk.onTriggerExit = true;

		NPCInOrOut inOrOut = Add<NPCInOrOut>(house);
		inOrOut.npc = npc;
		inOrOut.flowchart = flowchart;
	}

	// ---------------------------------------------------------------- player

	static void PlayerObject(bool keyboard, bool thirdPerson)
	{
		GameObject go = At(Obj("Player", null, typeof(Animator)), Center.x, GroundHeight, Center.z);
		go.tag = "Player";
		// The gunner's shot ray only sees this layer (EnemyRatkinGunner.Fire).
		go.layer = LayerMask.NameToLayer("Ignore Raycast");
		Animator anim = go.GetComponent<Animator>();
		State(anim, "idle", "idle", 0);
		foreach (string attack in new[] { "attack_axe", "attack_pickaxe", "attack_hoe", "attack_sword" })
		{
			State(anim, attack, "attack", 0.8f);
		}
		State(anim, "weaponOut", "weapon", 0.5f);
		State(anim, "weaponBack", "weapon", 0.5f);
		State(anim, "jump", "jump", 0.8f);
		State(anim, "damaged", "damaged", 0.4f);
		State(anim, "eat", "eat", 1.5f);
		State(anim, "drink", "drink", 1.5f);
		State(anim, "die", "die", 1000);

		Obj("Body", go.transform, typeof(MeshRenderer));
		// The weapon trail is on only while an attack state plays (PlayerAttack.FixedUpdate). The
		// weapons hang under it, so a weapon's collider comes in at the swing and its target gets
		// OnTriggerEnter while PlayerAttack.attack is set, as the animated swing would bring it.
		GameObject trail = Obj("X-WeaponTrail", go.transform);
		GameObject weapons = At(Obj("PlayerWeapons", trail.transform), 0.3f, 1, 0.5f);
		Hitbox(weapons.transform, "Axe", "axe", new Vector3(0, 0, 0.5f));
		Hitbox(weapons.transform, "Pickaxe", "pickaxe", new Vector3(0, 0, 0.5f));
		Hitbox(weapons.transform, "Hoe", "hoe", new Vector3(0, 0, 0.5f));
		Hitbox(weapons.transform, "Sword", "playerWeapon", new Vector3(0, 0, 0.5f));
		foreach (Transform weapon in weapons.transform)
		{
			Add<MeshRenderer>(weapon.gameObject);
			weapon.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 1.2f);
		}
		GameObject left = At(Obj("LeftWeapons", go.transform), -0.3f, 1, 0.3f);
		left.tag = "leftWeapons";
		Obj("Bow", left.transform, typeof(MeshRenderer));
		Add<Camera>(At(Obj("CameraTowardsPlayer", go.transform), 0, 1.6f, 2)).enabled = false;
		Add<Camera>(At(Obj("CameraTowardsNPC", go.transform), 0, 1.6f, -1)).enabled = false;

		Player player = Add<Player>(go);
		player.keyboard = keyboard;
		player.thirdPerson = thirdPerson;
		player.mouseLookAround = true;
		player.walkSpeed = 3.5f;
		player.unlit = Shader.Find("Unlit/Texture");
		player.lit = Shader.Find("Standard");
		Add<PlayerHealth>(go);
		Add<PlayerAttack>(go);
		PlayerAudio audio = Add<PlayerAudio>(go);
		audio.grassStep = Clip("GrassStep");
		audio.pierStep = Clip("PierStep");
		audio.jump = Clip("Jump");
		audio.thud = Clip("Thud");
		audio.splash = Clip("Splash");
		audio.damaged = Clip("Damaged");
		audio.die = Clip("Die");
		audio.attack_0 = Clip("Attack0");
		audio.attack_1 = Clip("Attack1");
		audio.drink = Clip("Drink");
		audio.eat = Clip("Eat");
		audio.doorOpen = Clip("DoorOpen");
		audio.doorClose = Clip("DoorClose");
		audio.picked = Clip("Picked");
		audio.whoosh = Clip("Whoosh");
		audio.setTorch = Clip("SetTorch");
		audio.setCampfire = Clip("SetCampfire");
		audio.setTent = Clip("SetTent");
		Add<FadeInOutObject>(go);
	}

	// ---------------------------------------------------------------- managers and spawners

	static void GameManagerObject(Canvases ui, Flowchart story)
	{
		GameObject go = At(Obj("GameManager", null), Center.x, 0, Center.z);
		GameManager gm = Add<GameManager>(go);
		gm.inventory = ui.inventory.transform;
		gm.buttons = ui.outsideButtons.transform;
		gm.chest_0 = ui.chest_0.transform;
		gm.chest_1 = ui.chest_1.transform;
		gm.flowcharts = new[] { story };
		gm.transforms = new[] { At(Obj("StartPoint", go.transform), 0, GroundHeight, 0).transform };

		// Goblin camps are spawned under the GameManager (EnemyCamp looks it up as a parent).
		GameObject camps = Obj("GoblinCampSpawner", go.transform);
		GoblinCampSpawner spawner = Add<GoblinCampSpawner>(camps);
		spawner.center = prefab.camp;
		spawner.tents = prefab.tents;
		spawner.activeTents = new bool[prefab.tents.Length];
		spawner.activeTents[0] = true;
		spawner.numTents = 3;
		spawner.standby = 0;
		spawner.countLimit = 5;
		spawner.radius = 250;
		spawner.minHeight = 50;
		spawner.maxHeight = 100;
		Add<GoblinCampManager>(camps);

		// Weathers SleepController picks from each day.
		GameObject weathers = Obj("Weathers", null);
		ui.sleep.weathers = new[] { Obj("Clear", weathers.transform), Obj("Rain", weathers.transform), Obj("Fog", weathers.transform) };
	}

	static void Spawners(Flowchart story, Transform gameObjects)
	{
		GameObject houses = At(Obj("HouseSpawner", null), Center.x, 0, Center.z);
		HouseSpawner hs = Add<HouseSpawner>(houses);
		hs.objects = new[] { "Home", "Blacksmith", "Alchemy", "Tavern" }.Select(n => gameObjects.Find(n).gameObject).ToArray();
		hs.playerHome = true;
		hs.radius = 150;
		hs.minHeight = 10;
		hs.maxHeight = 100;
		// Sunk a little, so the corner probes (0.4 above, 0.4 long) reach the ground.
		hs.offsetY = -0.1f;
		hs.distance = 60;
		Add<HouseManager>(houses).flowchart = story;

		GameObject docks = At(Obj("DockSpawner", null), Center.x, 0, Center.z + 420);
		DockSpawner ds = Add<DockSpawner>(docks);
		ds.dock = gameObjects.Find("Dock").gameObject;
		ds.radius = 30;
		ds.rate = 0.1f;
		ds.waterHeight = WaterHeight;
		ds.standby = 1;

		Add<BoatHouseSpawner>(Obj("BoatHouseSpawner", null)).boatHouse = gameObjects.Find("Boat House").gameObject;

		ResourceSpawner("TreeSpawner", prefab.tree, 30);
		ResourceSpawner("RockSpawner", prefab.rock, 20);
		ResourceSpawner("BushSpawner", prefab.bush, 20);
		ResourceSpawner("GrassSpawner", prefab.grass, 30);

		GameObject golems = At(Obj("GolemSpawner", null, typeof(MeshRenderer)), Center.x + 200, 0, Center.z - 200);
		EnemySpawner golemSpawner = Add<EnemySpawner>(golems);
		golemSpawner.enemies = new[] { prefab.golem };
		golemSpawner.totalLimit = 1;
		golemSpawner.countLimit = 1;
		golemSpawner.radius = 10;
		golemSpawner.rate = 5;

		Around("AnimalSpawner", new[] { prefab.boar }, 2, 10);
		Around("WolfSpawner", new GameObject[0], 0, 10);
		GameObject goblins = Around("GoblinFieldSpawner", new[] { prefab.slave, prefab.warrior, prefab.gunner, prefab.warlord }, 4, 5);
		Add<GoblinFieldManager>(goblins).mode = GoblinSpawnMode.Noon;
		Add<SpawnerManager>(Obj("SpawnerManager", null));
	}

	/// <summary>
	/// Scatters count copies of a resource over the island's flat middle.
	/// </summary>
	static void ResourceSpawner(string name, GameObject template, int count)
	{
		ObjectSpawner spawner = Add<ObjectSpawner>(At(Obj(name, null), Center.x, 0, Center.z));
		spawner.objects = new[] { template };
		spawner.totalLimit = count;
		spawner.countLimit = count;
		spawner.radius = 250;
		spawner.rate = 0.1f;
		spawner.minHeight = 50;
		spawner.maxHeight = 100;
	}

	/// <summary>
	/// Spawns around the player, at most countLimit at a time.
	/// </summary>
	static GameObject Around(string name, GameObject[] templates, int countLimit, float seconds)
	{
		GameObject go = Obj(name, null);
		TargetSpawner spawner = Add<TargetSpawner>(go);
		spawner.objects = templates;
		spawner.unlimited = true;
		spawner.countLimit = countLimit;
		spawner.radius = 40;
		spawner.spawnRateSeconds = seconds;
		spawner.minHeight = 50;
		spawner.maxHeight = 100;
		return go;
	}

	static void Friends()
	{
		GameObject bird = At(Obj("BirdFriend", null, typeof(Animation)), Center.x + 3, GroundHeight, Center.z + 3);
		bird.tag = "birdFriend";
		Flowchart flowchart = Add<Flowchart>(Obj("Flowchart_Bird", bird.transform));
		flowchart.SetFloatVariable("Var", 0);
		flowchart.SetIntegerVariable("camps", 0);
		flowchart.SetIntegerVariable("invasions", 0);
		GameObject chest = Obj("RewardedChest", bird.transform, typeof(BoxCollider), typeof(MeshRenderer), typeof(Rigidbody));
		Box(chest, new Vector3(1.5f, 1.5f, 1.5f), new Vector3(0, 0.75f, 0), true);
		TreasureChest treasure = Add<TreasureChest>(chest);
		treasure.itemNames = new[] { "Apple" };
		treasure.itemNumbers = new[] { 3 };
		Add<BirdFriend>(bird);

		GameObject boat = At(Obj("PlayerBoat", null, typeof(BoxCollider), typeof(MeshRenderer)), Center.x, WaterHeight, Center.z + 435);
		Box(boat, new Vector3(3, 1.5f, 7), new Vector3(0, 0.5f, 0), false);
		boat.tag = "playerBoat";
		PlayerBoat playerBoat = Add<PlayerBoat>(boat);
		playerBoat.steering = At(Obj("Steering", boat.transform), 0, 0.5f, -2).transform;
		playerBoat.sail = Obj("Sail", boat.transform, typeof(MeshRenderer));
		playerBoat.sail.SetActive(false);
		playerBoat.voyageableIslands = new List<string>();
		// A new game's boat waits at the first dock (a loaded boat keeps its saved place).
		playerBoat.moveToDock = true;
	}
}
