using UnityEngine;
using Fungus;

public static partial class IslandScene
{
	/// <summary>
	/// A story spot at position: a trigger box with its own flowchart whose "New Block" shows the
	/// menu dialog with two options, as Fungus's Menu command would. onEnter: entering starts it;
	/// otherwise the player presses Jump (or the jump button) inside it.
	/// </summary>
	public static TriggerFlowchart StoryTrigger(Vector3 position, bool onEnter)
	{
		GameObject spot = At(Obj("StoryTrigger", null, typeof(BoxCollider)), position.x, position.y, position.z);
		Box(spot, new Vector3(4, 3, 4), new Vector3(0, 1.5f, 0), true);
		Flowchart flowchart = Add<Flowchart>(Obj("Flowchart_Story", spot.transform));
		UnityHost.SetBlock(flowchart, "New Block", () =>
		{
			Transform menu = GameObject.Find("UIs").transform.Find("MenuDialog");
			menu.gameObject.SetActive(true);
			menu.GetComponent<DialoguePanel>().responsePanel.GetChild(0).gameObject.SetActive(true);
			menu.GetComponent<DialoguePanel>().responsePanel.GetChild(1).gameObject.SetActive(true);
		});
		TriggerFlowchart trigger = Add<TriggerFlowchart>(spot);
		trigger.flowchart = flowchart;
		trigger.onTriggerEnter = onEnter;
		return trigger;
	}

	/// <summary>
	/// A villager who walks (NPC in Walking mode, its agent added by NPC.Awake) on the ground at x, z.
	/// </summary>
	public static NPC StoryWalker(float x, float z)
	{
		GameObject go = At(Obj("Walker", null, typeof(Animator), typeof(AudioSource)), x, Height(x, z), z);
		Animator anim = go.GetComponent<Animator>();
		State(anim, "idle", "idle", 0);
		State(anim, "walk", "walk", 0);
		State(anim, "idleBreak", "idleBreak", 1);
		HealthBar("Canvas", go.transform, 2);
		NPC npc = Add<NPC>(go);
		npc.behaviour = global::Behaviour.Walking;
		npc.swim = false;
		return npc;
	}
}
