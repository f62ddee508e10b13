/*
 * Tests of crafting, the campfire's craft list, buying at the blacksmith, selling at the
 * alchemist, the home chest and the tavern bundle, all driven through controllers on the UIs
 * object. Each test calls Start first, because the helpers read the static uis and ic fields it
 * sets. Drag copies how the event system delivers a drag and drop, and Visit unlocks a house and
 * runs its villager's block, so the shop screens open without walking there.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Fungus;
using Xunit;

public class TradingTests
{
	static GameObject uis;
	static InventoryController ic;

	static void Start()
	{
		Island.Start();
		uis = Island.Find("UIs");
		ic = uis.GetComponent<InventoryController>();
	}

	/// <summary>
	/// The button is held for one step and released for one, so the press is seen exactly once.
	/// </summary>
	static void Jump()
	{
		UnityHost.SetButton("Jump", true);
		UnityHost.Step();
		UnityHost.SetButton("Jump", false);
		UnityHost.Step();
	}

	/// <summary>Drags item onto target as the event system would (only to enabled handlers), hovering over hover on the way.</summary>
	static void Drag(GameObject item, GameObject target, GameObject hover = null)
	{
		DragHandler d = item.GetComponent<DragHandler>();
		Assert.True(d.isActiveAndEnabled);
		// There is no EventSystem behind the event; it only carries the drop target and the
		// dragged item.
		PointerEventData e = new PointerEventData(null) { pointerEnter = target, pointerDrag = item };
		d.OnBeginDrag(e);
		d.OnDrag(e);
		if (hover != null)
		{
			hover.GetComponent<PointerEnter>().OnPointerEnter(e);
			UnityHost.Step();
		}
		// Every drop handler on the target gets the same event, in the order GetComponents returns
		// them.
		foreach (IDropHandler h in target.GetComponents<IDropHandler>())
			if (((UnityEngine.Behaviour)h).isActiveAndEnabled) h.OnDrop(e);
		d.OnEndDrag(e);
	}

	/// <summary>Talks to the villager of an unlocked house: its flowchart runs "New Block".</summary>
	static void Visit(string house)
	{
		// A step lets the house's activity take effect before its block runs.
		Island.Find("HouseSpawner").GetComponent<HouseManager>().SetActivity(house, 1);
		UnityHost.Step();
		Island.Find("Flowchart_" + house).GetComponent<Flowchart>().ExecuteBlock("New Block");
		UnityHost.Step();
	}

	/// <summary>
	/// Gives 0 when the item is not in the inventory, so a used-up stack reads as 0.
	/// </summary>
	static int Number(string item) { GameObject go = ic.FindOnlyInventory(item, false); return go ? go.GetComponent<ItemData>().number : 0; }

	static string Name(Transform panel) { return panel.Find("Name").GetComponent<Text>().text; }

	[Fact]
	public void CraftingATorchUsesItsResourcesAndACampfireWantsMoreWood()
	{
		Start();
		ic.AddItem("Wood", 5);
		ic.AddItem("Fiber", 2);
		Island.Tap(Island.Find("OpenInventory"));
		Island.Tap(Island.Find("OpenCraftList"));
		CraftListController list = uis.GetComponent<CraftListController>();
		Transform content = list.content.transform;
		Assert.Equal("Craft List", list.craftList.transform.Find("Title").GetChild(0).GetComponent<Text>().text);
		Assert.Equal(new[] { "Tent", "Campfire", "Torch" }, new[] { Name(content.GetChild(0)), Name(content.GetChild(1)), Name(content.GetChild(2)) });

		// The Torch needs 2 Wood and 2 Fiber, so 5 Wood and 2 Fiber turn into 1 Torch, 3 Wood and
		// 0 Fiber. The button is held 1.1 seconds before it is released.
		Island.Tap(content.GetChild(2).gameObject);
		UnityHost.Run(0.2f);
		CraftController craft = uis.GetComponent<CraftController>();
		Assert.Equal("Torch", craft.craftName.text);
		Assert.Equal("x2", craft.requirements[0].transform.Find("Number").GetComponent<Text>().text);
		craft.craftButton.OnPointerDown(null);
		UnityHost.Run(1.1f);
		craft.craftButton.OnPointerUp(null);
		UnityHost.Step();
		Assert.Equal(1, Number("Torch"));
		Assert.Equal(3, Number("Wood"));
		Assert.Equal(0, Number("Fiber"));
		Assert.Equal("CraftWood", uis.GetComponent<AudioSource>().clip.name);

		Island.Tap(Island.Find("CloseCraft"));
		Assert.Equal(string.Empty, craft.craftName.text);
		Island.Tap(content.GetChild(1).gameObject);
		UnityHost.Run(0.2f);
		craft.craftButton.OnPointerDown(null);
		// The Campfire needs 5 Wood but only 3 are left. Holding the button shows the shortage,
		// and nothing is used up or made.
		UnityHost.Run(2.1f);
		Assert.Equal("Required 5 Woods", craft.infoText.text);
		Assert.Equal(3, Number("Wood"));
		Assert.Equal(0, Number("Campfire"));
		Island.NoExceptions();
	}

	[Fact]
	public void ACampfireOpensItsListOnlyWhileItsCrafterIsOn()
	{
		Start();
		UnityHost.Run(0.5f);
		Transform player = GameObject.FindGameObjectWithTag("Player").transform;
		player.position += player.right * 10;
		// A Crafter is placed near the player. With it enabled, Jump opens a list titled Campfire
		// that holds only the Torch; once disabled, Jump opens nothing.
		Crafter crafter = IslandScene.PlaceCampfire(1.5f).GetComponent<Crafter>();
		UnityHost.Step();
		Jump();
		CraftListController list = uis.GetComponent<CraftListController>();
		Assert.True(list.opened);
		Assert.Equal("Campfire", list.craftList.transform.Find("Title").GetChild(0).GetComponent<Text>().text);
		Assert.Equal("Torch", Name(list.content.transform.GetChild(0)));
		Assert.Equal(1, list.content.transform.childCount);

		Island.Tap(Island.Find("CloseCraftList"));
		crafter.enabled = false;
		Jump();
		Assert.False(list.opened);
		Island.NoExceptions();
	}

	[Fact]
	public void TheBlacksmithSellsForGoldAndRefusesWhenItIsShort()
	{
		Start();
		InventoryController.golds = 120;
		Visit("Blacksmith");
		ShopController shop = uis.GetComponent<ShopController>();
		Assert.Equal("120 Golds", shop.goldText.text);
		Transform axe = shop.content.transform.GetChild(0);
		Assert.Equal("Axe", Name(axe));
		Assert.Equal("100G", axe.Find("Price").GetComponent<Text>().text);

		// 120 golds minus the 100G Axe leaves 20. The second tap is refused with a message, and
		// the golds and the single inventory item are unchanged.
		Island.Tap(axe.gameObject);
		UnityHost.Run(0.2f);
		Assert.Equal(20, InventoryController.golds);
		Assert.Equal("Axe", ic.inventory.transform.GetChild(0).GetChild(0).name);

		Island.Tap(axe.gameObject);
		UnityHost.Run(0.2f);
		Assert.Equal("Not much having golds.", shop.infoText.text);
		Assert.Equal(20, InventoryController.golds);
		Assert.Equal(1, ic.Count());
		Island.NoExceptions();
	}

	[Fact]
	public void TheAlchemistBuysADroppedStackAndGivesAnUnsoldOneBack()
	{
		Start();
		ic.AddItem("Wood", 4);
		ic.AddItem("Berry", 3);
		Visit("Alchemy");
		SellController sell = uis.GetComponent<SellController>();
		// A stack of 4 Wood is offered at 20 golds, and selling it removes all the Wood.
		Drag(ic.FindVisibleItem("Wood"), sell.itemPanel.gameObject);
		Assert.Equal("Selling Price: 20 Golds", sell.priceText.text);
		Island.Tap(sell.sellButton.gameObject);
		UnityHost.Run(0.5f);
		Assert.Equal(20, InventoryController.golds);
		Assert.Equal(0, Number("Wood"));

		GameObject berry = ic.FindVisibleItem("Berry");
		Transform slot = berry.transform.parent;
		// The Berry moves into the sell panel. Closing without selling puts it back into its old
		// slot, and the golds stay at 20.
		Drag(berry, sell.itemPanel.gameObject);
		Assert.Equal(sell.itemPanel, berry.transform.parent);
		Island.Tap(Island.Find("CloseSell"));
		UnityHost.Run(0.5f);
		Assert.Equal(slot, berry.transform.parent);
		Assert.Equal(20, InventoryController.golds);
		Island.NoExceptions();
	}

	[Fact]
	public void TheHomeChestTakesAnItemOnItsSecondPage()
	{
		Start();
		ic.AddItem("Iron", 2);
		UnityHost.Run(0.5f);
		// Half a second in, Jump opens the home chest.
		Jump();
		ChestController chest = uis.transform.Find("Chest").GetComponent<ChestController>();
		Assert.True(chest.opened);

		GameObject iron = ic.FindVisibleItem("Iron");
		// Hovering over Next on the way switches to the chest's second page before the drop. So
		// the Iron lands in slot 3 of page two, and the page text reads 2/2.
		Drag(iron, chest.chestSlots_1.GetChild(3).gameObject, Island.Find("Next"));
		Assert.Equal(chest.chestSlots_1.GetChild(3), iron.transform.parent);
		Assert.True(chest.chestSlots_1.gameObject.activeSelf);
		Assert.False(chest.chestSlots_0.gameObject.activeSelf);
		Assert.Equal("2/2", chest.backAndNext.transform.Find("Text").GetComponent<Text>().text);
		Island.NoExceptions();
	}

	[Fact]
	public void TheTavernBundleFillsWithTheRequiredItems()
	{
		Start();
		ic.AddItem("Wood", 15);
		ic.AddItem("Stone", 10);
		Visit("Tavern");
		BundleController bundle = uis.transform.Find("Bundle").GetComponent<BundleController>();
		Transform dropped = bundle.droppedItems;
		// With only two items required, the third drop slot stays hidden.
		Assert.False(dropped.GetChild(2).gameObject.activeSelf);

		GameObject wood = ic.FindVisibleItem("Wood");
		// Of the 15 Wood, the bundle takes 10 and 5 stay in the inventory stack.
		Drag(wood, dropped.GetChild(0).gameObject);
		Assert.Equal(10, dropped.GetChild(0).GetChild(0).GetComponent<ItemData>().number);
		Assert.Equal(5, wood.GetComponent<ItemData>().number);
		Assert.Equal(ic.inventory.transform, wood.transform.parent.parent);
		Assert.Equal("BundleDropped", bundle.GetComponent<AudioSource>().clip.name);
		Drag(ic.FindVisibleItem("Stone"), dropped.GetChild(1).gameObject);
		Assert.Equal("BundleComplete", bundle.GetComponent<AudioSource>().clip.name);

		// A later bundle of three gets its third drop slot back.
		Island.Tap(bundle.closeBundle.gameObject);
		bundle.OpenBundle();
		// Asking for three items shows the third drop slot again.
		bundle.SetRequiredItems(new[] { "Wood", "Stone", "Iron" }, new[] { 5, 5, 1 });
		Assert.True(dropped.GetChild(2).gameObject.activeSelf);
		bundle.SetDroppedItems(new[] { "Wood" }, new[] { 5 });
		// The dropped count appears as "5" on the last child of drop slot 0.
		Assert.Equal("5", dropped.GetChild(0).GetChild(dropped.GetChild(0).childCount - 1).GetChild(0).GetComponent<Text>().text);
		Island.NoExceptions();
	}
}
