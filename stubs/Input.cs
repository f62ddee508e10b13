// Stand-in for Unity's Input, Touch and KeyCode (host engine); not Unity's code.
// Keys, buttons, axes, the mouse and touches hold what the host set through UnityHost.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
	}

	public enum TouchPhase
	{
		Began, Moved, Stationary, Ended, Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		static readonly HashSet<string> buttons = new HashSet<string>();
		static readonly HashSet<string> buttonsDown = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly bool[] mouse = new bool[3];
		static Touch[] touchList = new Touch[0];

		public static Vector3 mousePosition { get; internal set; }

		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

		public static bool GetButton(string name) { return buttons.Contains(name); }
		public static bool GetButtonDown(string name) { return buttonsDown.Contains(name); }

		public static float GetAxis(string name)
		{
			// An axis the host never set reads 0 here; Unity throws for an axis not set up, and
			// smooths the values it returns.
			float v;
			return axes.TryGetValue(name, out v) ? v : 0f;
		}

		public static bool GetMouseButton(int button) { return mouse[button]; }

		public static int touchCount { get { return touchList.Length; } }
		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
		public static Touch GetTouch(int index) { return touchList[index]; }

		// Key names as Unity spells them: "a", "7", "space", "left shift".
		static KeyCode KeyFromName(string name)
		{
			if (name.Length == 1 && char.IsDigit(name[0]))
			{
				return KeyCode.Alpha0 + (name[0] - '0');
			}
			// Names must match this enum with spaces removed, so Unity's spellings "left ctrl" and
			// "right ctrl" throw here instead of giving the Control keys.
			return (KeyCode)Enum.Parse(typeof(KeyCode), name.Replace(" ", ""), true);
		}

		internal static void SetKey(KeyCode key, bool held)
		{
			if (held && keys.Add(key))
			{
				keysDown.Add(key);
			}
			else if (!held && keys.Remove(key))
			{
				keysUp.Add(key);
			}
		}

		internal static void SetButton(string name, bool held)
		{
			if (held && buttons.Add(name))
			{
				buttonsDown.Add(name);
			}
			else if (!held)
			{
				buttons.Remove(name);
			}
		}

		internal static void SetAxis(string name, float value) { axes[name] = value; }
		internal static void SetMouseButton(int button, bool held) { mouse[button] = held; }
		internal static void SetTouches(Touch[] list) { touchList = (Touch[])list.Clone(); }

		/// <summary>Called by the loop at the end of every step: the down/up edges last one step.</summary>
		internal static void EndStep()
		{
			keysDown.Clear();
			keysUp.Clear();
			buttonsDown.Clear();
		}

		/// <summary>Everything released, axes and touches cleared.</summary>
		internal static void Reset()
		{
			keys.Clear();
			buttons.Clear();
			axes.Clear();
			Array.Clear(mouse, 0, mouse.Length);
			touchList = new Touch[0];
			mousePosition = Vector3.zero;
			EndStep();
		}
	}
}
