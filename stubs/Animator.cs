// Stand-in for Unity's Animator and legacy Animation (host engine); not Unity's code.
// An animator controller is an asset, so the host gives each animator its states (name, tag,
// length). A set trigger enters the state of the same name, which lasts its length and then
// returns to the idle state. Nothing moves: only the state and the parameters are kept, and the
// objects a state's clip shows (a clip's active curve) are active only while it plays.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorUpdateMode
	{
		Normal, AnimatePhysics, UnscaledTime
	}

	public struct AnimatorStateInfo
	{
		readonly string name;
		readonly string tag;

		internal AnimatorStateInfo(string name, string tag)
		{
			this.name = name;
			this.tag = tag;
		}

		public bool IsName(string name) { return this.name == name; }
		public bool IsTag(string tag) { return this.tag == tag; }
	}

	public class Animator : Behaviour
	{
		internal class State
		{
			public string name;
			public string tag;
			public float length;
			public GameObject[] shown;
		}

		// The states of the controller, given by the host.
		List<State> states = new List<State>();
		// Parameters and the current state (null: the idle state) with the time spent in it.
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		List<string> triggers = new List<string>();
		string current;
		float time;

		public bool applyRootMotion { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		public float speed { get; set; } = 1f;

		public void SetBool(string name, bool value) { bools[name] = value; }

		public bool GetBool(string name)
		{
			bool v;
			return bools.TryGetValue(name, out v) && v;
		}

		/// <summary>The trigger stays set until a state of its name takes it.</summary>
		public void SetTrigger(string name)
		{
			if (!triggers.Contains(name)) triggers.Add(name);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			State s = Current();
			return new AnimatorStateInfo(s.name, s.tag);
		}

		State Find(string name)
		{
			return states.Find(s => s.name == name);
		}

		// The first state tagged "idle", else the first state; with no states given, an implicit
		// state "Idle" tagged "idle".
		State Idle()
		{
			State idle = states.Find(s => s.tag == "idle");
			if (idle != null) return idle;
			if (states.Count > 0) return states[0];
			return new State { name = "Idle", tag = "idle" };
		}

		State Current()
		{
			State s = current == null ? null : Find(current);
			return s ?? Idle();
		}

		void Step(float deltaTime)
		{
			State s = Current();
			State before = s;
			time += deltaTime * speed;
			// A state other than idle ends after its length (give or take float rounding); a length of 0
			// or less never ends.
			if (s.name != Idle().name && s.length > 0f && time >= s.length - 0.0001f)
			{
				current = null;
				time = 0f;
			}

			foreach (string trigger in triggers)
			{
				State next = Find(trigger);
				if (next != null)
				{
					triggers.Remove(trigger);
					current = next.name;
					time = 0f;
					break;
				}
			}
			State after = Current();
			if (after != before)
			{
				Show(before, false);
				Show(after, true);
			}
		}

		static void Show(State s, bool active)
		{
			if (s.shown == null) return;
			foreach (GameObject go in s.shown)
			{
				if (go != null) go.SetActive(active);
			}
		}

		internal void SetState(string name, string tag, float length, GameObject[] shown)
		{
			State s = Find(name);
			if (s == null)
			{
				s = new State { name = name };
				states.Add(s);
			}
			s.tag = tag;
			s.length = length;
			s.shown = shown;
		}

		/// <summary>Called by the loop after Update: advances every running animator by one step.</summary>
		internal static void StepAll()
		{
			List<Animator> running = new List<Animator>();
			foreach (GameObject go in UnityHost.AllObjects)
			{
				if (!go.activeInHierarchy) continue;
				foreach (Animator a in go.GetComponents<Animator>())
				{
					if (a.enabled) running.Add(a);
				}
			}
			foreach (Animator a in running)
			{
				a.Step(Time.deltaTime);
			}
		}
	}

	/// <summary>Legacy animation: keeps the name of the clip playing.</summary>
	public class Animation : Behaviour
	{
		string playing;

		public bool IsPlaying(string name) { return playing == name; }

		public void CrossFade(string animation) { playing = animation; }

		/// <summary>
		/// Starts the clip after the one playing ends. Clips loop here, so it starts only when
		/// nothing is playing.
		/// </summary>
		public void CrossFadeQueued(string animation)
		{
			if (playing == null) playing = animation;
		}
	}
}
