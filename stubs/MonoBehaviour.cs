// Stand-in for Unity's Behaviour, MonoBehaviour, Coroutine and yield instructions (host engine); not Unity's code.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool enabledValue = true;

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				if (this is MonoBehaviour mb) UnityHost.EnabledChanged(mb);
			}
		}

		public bool isActiveAndEnabled { get { return enabledValue && gameObjectValue.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, live;

		public void Invoke(string methodName, float time)
		{
			UnityHost.invokes.Add(new UnityHost.PendingInvoke { target = this, method = methodName, due = Time.time + time });
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return UnityHost.StartRoutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = UnityHost.FindMethod(GetType(), methodName, value != null ? 1 : 0);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = new object[0];
			if (m.GetParameters().Length == 1)
			{
				Type p = m.GetParameters()[0].ParameterType;
				args = new object[] { value == null || p.IsInstanceOfType(value) ? value : Convert.ChangeType(value, p) };
			}
			return UnityHost.StartRoutine(this, (IEnumerator)m.Invoke(this, args), methodName);
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in UnityHost.coroutines)
				if (c.owner == this && c.methodName == methodName) c.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in UnityHost.coroutines)
				if (c.owner == this) c.done = true;
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal int yieldStep;
		internal float resumeTime;
		internal Coroutine waitFor;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
