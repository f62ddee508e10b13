/*
 * Tests gathering and the inventory on the island scene. Resources are felled by swinging
 * quick-slot tools, and their drops are collected by walking. Stacks are added straight through
 * InventoryController and moved by feeding DragHandler's callbacks by hand. Results are read from
 * ItemData counts, the slot hierarchy, statics such as PlayerHealth.exp and
 * InventoryController.golds, and notice texts under PlayerUI. The helpers wrap key presses with a
 * configurable wait, walking, swinging until a condition holds, and looking up stack counts and
 * shown texts.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Gathering (cut, break, pick up) and the inventory (stacks, a full inventory, dragging,
/// eating from the quick bar).
/// </summary>
public class GatheringTests
{
	/// <summary>
	/// The inventory controller is reached through the UIs object on every call, so it always
	/// belongs to the current scene.
	/// </summary>
	static InventoryController Inventory() { return Island.Find("UIs").GetComponent<InventoryController>(); }

	/// <summary>The island, past the quick bar's 0.2 s key lock after its Start.</summary>
	static void Start()
	{
		Island.Start();
		UnityHost.Run(0.3f);
	}

	static int Number(string item)
	{
		// Gives 0 when no visible stack of the item exists; otherwise it gives the count of the
		// one stack found, not a total over several stacks.
		GameObject go = Inventory().FindVisibleItem(item);
		return go == null ? 0 : go.GetComponent<ItemData>().number;
	}

	/// <summary>
	/// Unlike Island.Press, the wait after the release is set by the caller (0.3 s by default), so
	/// each press can play out before the next one.
	/// </summary>
	static void Key(KeyCode key, float wait = 0.3f)
	{
		UnityHost.SetKey(key, true);
		UnityHost.Step();
		UnityHost.SetKey(key, false);
		UnityHost.Run(wait);
	}

	static void Drag(GameObject item, GameObject onto)
	{
		// A single event carries the drop target as pointerEnter and is passed to begin, drag and
		// end in turn. The assert checks that beginning a drag records the item in the static
		// DragHandler.item.
		PointerEventData e = new PointerEventData(EventSystem.current) { pointerEnter = onto, pointerDrag = item };
		DragHandler d = item.GetComponent<DragHandler>();
		d.OnBeginDrag(e);
		Assert.Same(item, DragHandler.item);
		d.OnDrag(e);
		d.OnEndDrag(e);
	}

	/// <summary>Selects the tool's quick slot and swings (the first press draws it) until dead() holds.</summary>
	static void SwingUntil(KeyCode slot, System.Func<bool> dead)
	{
		// Twelve presses 0.8 s apart is the cap; if dead() still fails after them, the final
		// assert fails the test.
		Key(slot);
		for (int i = 0; i < 12 && !dead(); i++)
		{
			Key(KeyCode.M, 0.8f);
		}
		Assert.True(dead());
	}

	static void Walk(float seconds)
	{
		// The 0.3 s after the release lets the player come to rest before callers read counts or
		// texts.
		UnityHost.SetAxis("Vertical", 1);
		UnityHost.Run(seconds);
		UnityHost.SetAxis("Vertical", 0);
		UnityHost.Run(0.3f);
	}

	/// <summary>
	/// The inventory tests read this camera blur's enabled flag to tell whether the open view is
	/// showing.
	/// </summary>
	static UnityEngine.Behaviour Blur() { return GameObject.FindGameObjectWithTag("MainCamera").GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>(); }

	static bool Shown(string text)
	{
		// True only when some Text under PlayerUI equals the string exactly, such as the pickup
		// notice "+ 3 Woods".
		return Island.Find("PlayerUI").GetComponentsInChildren<Text>().Any(t => t.text == text);
	}

	[Fact]
	public void AxeFellsTreeAndItsWoodIsPickedUp()
	{
		Start();
		// One step lets the new tree run a frame before its hp and bar are read.
		GameObject go = IslandScene.Resource("Tree", 1.2f);
		UnityHost.Step();
		Tree tree = go.GetComponent<Tree>();
		Slider bar = go.GetComponentInChildren<Slider>();
		float hp = tree.hp;

		// The first round stops at the first damage. The tree's bar canvas then shows the same hp,
		// and the trunk's ItemObject stays disabled until the tree is dead.
		SwingUntil(KeyCode.Z, () => tree.hp < hp);
		Assert.True(go.transform.Find("EnemyCanvas").GetComponent<Canvas>().enabled);
		Assert.Equal(tree.hp, bar.value);
		Assert.False(go.transform.Find("Trunk").GetComponent<ItemObject>().enabled);
		SwingUntil(KeyCode.Z, () => tree.hp <= 0);
		Assert.Equal(5, PlayerHealth.exp);
		Assert.True(go.transform.Find("Trunk").GetComponent<ItemObject>().enabled);

		// After 2 s the tree has tipped past 30° about x. The bomb on the dead tree must pay no
		// further exp, so exp stays at 5.
		UnityHost.Run(2f);
		Assert.True(go.transform.eulerAngles.x > 30);
		Island.Find("Hits").GetComponent<Hits>().Bomb(go.transform.position + Vector3.up, Quaternion.identity);
		UnityHost.Step();
		Assert.Equal(5, PlayerHealth.exp);
		// The short walk collects the drops: 3 Wood and 2 Leaves with a "+ 3 Woods" notice, and
		// the Trunk child is gone.
		Walk(0.5f);
		Assert.Equal(3, Number("Wood"));
		Assert.Equal(2, Number("Leaves"));
		Assert.True(Shown("+ 3 Woods"));
		Assert.Null(go.transform.Find("Trunk"));
		Island.NoExceptions();
	}

	[Fact]
	public void HoeTrimsBushWhoseBarThenHides()
	{
		Start();
		GameObject go = IslandScene.Resource("Bush", 1.2f);
		UnityHost.Step();
		Bush bush = go.GetComponent<Bush>();

		// Once the bush dies, its own renderer turns off and the Trimed child's turns on. Its bar
		// canvas stays up and is gone 5 s later.
		SwingUntil(KeyCode.C, () => bush.hp <= 0);
		UnityHost.Step();
		Assert.False(go.GetComponent<Renderer>().enabled);
		Assert.True(go.transform.Find("Trimed").GetComponent<Renderer>().enabled);
		Assert.True(go.transform.Find("EnemyCanvas").gameObject.activeSelf);
		UnityHost.Run(5f);
		Assert.False(go.transform.Find("EnemyCanvas").gameObject.activeSelf);
		Walk(0.3f);
		Assert.True(Number("Berry") >= 3);
		// Unity's overloaded equality makes a destroyed object compare equal to null, so this
		// checks that the bush was removed after its berries were collected.
		Assert.True(go == null);
		Island.NoExceptions();
	}

	[Fact]
	public void InventoryStacksTo99AndDragsBetweenSlots()
	{
		Start();
		InventoryController ic = Inventory();
		// Opening moves the quick items into insideButtons, with the axe first, and a step later
		// the blur is on.
		Island.Tap(Island.Find("OpenInventory"));
		Assert.True(InventoryController.opened);
		Assert.Equal("Axe", ic.insideButtons.transform.GetChild(0).GetChild(0).name);
		UnityHost.Step();
		Assert.True(Blur().enabled);

		// 150 Wood splits across the first two slots as 99 + 51.
		Assert.True(ic.AddItemWithText("Wood", 150));
		Transform slots = ic.inventory.transform;
		Assert.Equal(99, slots.GetChild(0).GetChild(0).GetComponent<ItemData>().number);
		Assert.Equal(51, slots.GetChild(1).GetChild(0).GetComponent<ItemData>().number);

		GameObject stack = slots.GetChild(1).GetChild(0).gameObject;
		// A drop on slot 7 reparents the stack there. A drop on the gold text leaves it in slot 7
		// and still clears DragHandler.item.
		Drag(stack, slots.GetChild(7).gameObject);
		Assert.Same(slots.GetChild(7), stack.transform.parent);
		Drag(stack, ic.goldText.gameObject);
		Assert.Same(slots.GetChild(7), stack.transform.parent);
		Assert.Null(DragHandler.item);

		// Closing returns the axe to the first outside slot and turns the blur off a step later.
		Island.Tap(Island.Find("CloseInventory"));
		Assert.False(InventoryController.opened);
		Assert.Equal("Axe", ic.outsideButtons.transform.GetChild(0).GetChild(0).name);
		UnityHost.Step();
		Assert.False(Blur().enabled);
		Island.NoExceptions();
	}

	[Fact]
	public void FullInventoryRefusesAnItemButTakesGold()
	{
		Start();
		InventoryController ic = Inventory();
		// 16 inventory slots and the two free quick slots.
		for (int i = 0; i < 18; i++)
		{
			Assert.True(ic.AddItem("Stone", 99));
		}

		// The refusal returns false, shows the full notice and leaves no visible Iron stack; with
		// the inventory open, AddItem is refused too.
		Assert.False(ic.AddItemWithText("Iron", 1));
		Assert.True(Shown("Inventory Full..."));
		Assert.Null(ic.FindVisibleItem("Iron"));
		// With the inventory open the quick items sit inside, and their outside slots stay taken.
		Island.Tap(Island.Find("OpenInventory"));
		Assert.False(ic.AddItem("Iron", 1));
		Island.Tap(Island.Find("CloseInventory"));
		// After the open/close round trip, the first outside slot holds exactly one item.
		Assert.Equal(1, ic.outsideButtons.transform.GetChild(0).childCount);
		// Gold takes no slot; it is added to the static golds total, so it is accepted while every
		// slot is full.
		Assert.True(ic.AddItemWithText("Gold", 50));
		Assert.Equal(50, InventoryController.golds);
		Island.NoExceptions();
	}

	[Fact]
	public void AppleFromQuickBarIsEaten()
	{
		Start();
		// hp is set to 50 so the heal can be measured. The fourth outside quick slot holds the
		// apples, which V selects.
		PlayerHealth.hp = 50;
		GameObject apples = Inventory().outsideButtons.transform.GetChild(3).GetChild(0).gameObject;

		// M eats one apple: hp rises 50 → 70, and the stack and its label both read 9. The 0.1 s
		// wait keeps the eat animation still playing when it is checked.
		Key(KeyCode.V);
		Key(KeyCode.M, 0.1f);
		Assert.Equal(70, PlayerHealth.hp);
		Assert.Equal(9, apples.GetComponent<ItemData>().number);
		Assert.Equal("9", apples.GetComponentInChildren<Text>().text);
		Assert.True(GameObject.FindGameObjectWithTag("Player").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsTag("eat"));
		Island.NoExceptions();
	}
}
