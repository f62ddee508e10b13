using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's island scene for a test: a fresh host, the game's statics back at their
/// first values, and a temporary persistentDataPath.
/// </summary>
public static class Island
{
	static Dictionary<FieldInfo, object> statics;

	public static void Start(bool keyboard = true, bool thirdPerson = true)
	{
		RestoreStatics();
		UnityHost.Reset();
		if (Directory.Exists(UnityHost.DataPath) && UnityHost.DataPath.Contains("island-test-")) Directory.Delete(UnityHost.DataPath, true);
		string folder = Path.Combine(Path.GetTempPath(), "island-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		UnityHost.DataPath = folder;
		IslandScene.Register();
		UnityHost.RegisterScene(1, "Island", () => IslandScene.Build(keyboard, thirdPerson));
		UnityHost.LoadScene(1);
		UnityHost.Step();
	}

	/// <summary>The game keeps its state in statics, as Unity keeps them across scenes; a test starts a new game.</summary>
	static void RestoreStatics()
	{
		if (statics == null)
		{
			statics = new Dictionary<FieldInfo, object>();
			foreach (Type t in typeof(GameManager).Assembly.GetTypes())
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsLiteral && !f.IsInitOnly && !t.IsGenericTypeDefinition) statics[f] = f.GetValue(null);
		}
		foreach (KeyValuePair<FieldInfo, object> s in statics) s.Key.SetValue(null, s.Value);
	}

	public static GameObject Find(string name) { return GameObject.Find(name); }

	/// <summary>A tap on a UI object as the event system sends it: pointer down, a step, pointer up, a step.</summary>
	public static void Tap(GameObject target)
	{
		PointerEventData e = new PointerEventData(EventSystem.current) { pointerEnter = target };
		foreach (IPointerDownHandler h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(e);
		UnityHost.Step();
		foreach (IPointerUpHandler h in target.GetComponents<IPointerUpHandler>()) h.OnPointerUp(e);
		UnityHost.Step();
	}

	/// <summary>A key held for one step, then released for one.</summary>
	public static void Press(KeyCode key)
	{
		UnityHost.SetKey(key, true);
		UnityHost.Step();
		UnityHost.SetKey(key, false);
		UnityHost.Step();
	}

	public static void NoExceptions()
	{
		Assert.Empty(UnityHost.Exceptions);
	}
}
