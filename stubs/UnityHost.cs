// Stand-in for the Unity player loop and scene (host engine); not Unity's code.
// The host's controls over the stand-in are the public members of UnityHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class UnityHost
	{
		internal sealed class PendingInvoke
		{
			public MonoBehaviour target;
			public string method;
			public float due;
		}

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly Dictionary<MethodInfo, int> parameterCounts = new Dictionary<MethodInfo, int>();
		static readonly Dictionary<Type, FieldInfo[]> clonedFields = new Dictionary<Type, FieldInfo[]>();
		static int pendingScene = -1;
		static bool building, inStep;
		internal static int stepCount;
		internal static Scene activeScene;

		/// <summary>The folder Application.persistentDataPath gives (saves and PlayerPrefs live there).</summary>
		public static string DataPath { get; set; } =
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IslandGame");

		/// <summary>Exceptions thrown by scripts during the loop; Unity logs them and goes on, so does the stand-in.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		/// <summary>Registers the code that builds the scene of this build index (as the scene file would hold it).</summary>
		public static void RegisterScene(int buildIndex, string name, Action build)
		{
			scenes[buildIndex] = new KeyValuePair<string, Action>(name, build);
		}

		/// <summary>Clears the scene and builds the registered one at once; Awake/OnEnable run after the whole scene is built.</summary>
		public static void LoadScene(int buildIndex)
		{
			pendingScene = -1;
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parentValue == null && !go.dontDestroyOnLoad) DestroyNow(go);
			KeyValuePair<string, Action> scene = scenes[buildIndex];
			activeScene = new Scene(scene.Key, buildIndex);
			building = true;
			try { scene.Value(); }
			finally { building = false; }
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parentValue == null && go.activeInHierarchy) Activate(go);
		}

		/// <summary>One 0.02 s step of the loop.</summary>
		public static void Step()
		{
			inStep = true;
			RunStarts();
			// FixedUpdate and the physics step run exactly once per step here, because both use
			// the same 0.02 s. Unity may run them zero or several times in a frame.
			Broadcast("FixedUpdate");
			Physics.Simulate();
			Broadcast("Update");
			Animator.StepAll();
			Broadcast("LateUpdate");
			RunInvokes();
			// Coroutines resume after LateUpdate here. In Unity, a coroutine waiting on null or
			// WaitForSeconds resumes after Update and before LateUpdate.
			RunCoroutines();
			Input.EndStep();
			RunDestroys();
			if (pendingScene >= 0) LoadScene(pendingScene);
			stepCount++;
			inStep = false;
		}

		/// <summary>Steps the loop for this many seconds of game time.</summary>
		public static void Run(float seconds)
		{
			int steps = (int)Math.Round(seconds / Time.deltaTime);
			for (int i = 0; i < steps; i++) Step();
		}

		/// <summary>Clears the scene, time, pending invokes, coroutines and destroys, the PlayerPrefs cache and the stand-in's statics
		/// (input, touching pairs, random seed, screen); registered scenes and DataPath stay.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroys.Clear();
			Exceptions.Clear();
			pendingScene = -1;
			building = inStep = false;
			stepCount = 0;
			activeScene = default(Scene);
			PlayerPrefs.loadedPath = null;
			Input.Reset();
			Physics.ResetState();
			Random.ResetState();
			Screen.Reset();
		}

		/// <summary>Holds (true) or releases (false) a key; GetKeyDown/GetKeyUp see the change for the next step.</summary>
		public static void SetKey(KeyCode key, bool held) { Input.SetKey(key, held); }

		/// <summary>Holds or releases a virtual button such as "Jump"; GetButtonDown sees a press for the next step.</summary>
		public static void SetButton(string name, bool held) { Input.SetButton(name, held); }

		/// <summary>Sets an axis ("Horizontal", "Vertical", "Mouse X", "Mouse Y", "Mouse ScrollWheel"); it keeps the value until set again.</summary>
		public static void SetAxis(string name, float value) { Input.SetAxis(name, value); }

		public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }

		public static void SetMouseButton(int button, bool held) { Input.SetMouseButton(button, held); }

		/// <summary>The touches now on the screen; none given means no touch.</summary>
		public static void SetTouches(params Touch[] touches) { Input.SetTouches(touches); }

		/// <summary>
		/// Gives an animator a state of its controller (or changes one): its tag, and its length in
		/// seconds after which it returns to the state tagged "idle" (the first state when none is);
		/// a length of 0 or less keeps the state until a trigger leaves it. The shown objects (as a
		/// clip's active curve would, e.g. a weapon's hitbox in a swing) are active only in this state.
		/// </summary>
		public static void SetAnimatorState(Animator animator, string state, string tag, float length, params GameObject[] shown)
		{
			animator.SetState(state, tag, length, shown);
		}

		/// <summary>Gives a terrain its surface: the height above the terrain's position at a world x, z.
		/// Without it the terrain is flat at its position.</summary>
		public static void SetTerrainHeight(Terrain t, Func<float, float, float> heightAtWorldXZ)
		{
			t.heightAt = heightAtWorldXZ;
		}

		/// <summary>Registers what the flowchart's block of that name does when executed.</summary>
		public static void SetBlock(Fungus.Flowchart flowchart, string blockName, System.Action run)
		{
			flowchart.SetBlock(blockName, run);
		}

		/// <summary>Every live GameObject of the scene, active or not.</summary>
		internal static IEnumerable<GameObject> AllObjects
		{
			get
			{
				for (int i = 0; i < objects.Count; i++)
					if (!objects[i].destroyed) yield return objects[i];
			}
		}

		/// <summary>Calls the message on every enabled MonoBehaviour of the object, if the object is active.</summary>
		internal static void SendMessageTo(GameObject go, string message, object arg)
		{
			// Only enabled behaviours receive the message here. Unity also delivers SendMessage
			// calls and collision messages to disabled MonoBehaviours, and stops only at inactive
			// objects.
			if (!go || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed && go.activeInHierarchy) Call(mb, message, arg);
		}

		internal static void RequestScene(int buildIndex)
		{
			if (scenes.ContainsKey(buildIndex)) pendingScene = buildIndex;
			else Debug.LogError("Scene with build index " + buildIndex + " couldn't be loaded: it is not registered.");
		}

		internal static void RequestScene(string name)
		{
			foreach (KeyValuePair<int, KeyValuePair<string, Action>> s in scenes)
				if (s.Value.Key == name) { pendingScene = s.Key; return; }
			Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not registered.");
		}

		internal static void LogException(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Exceptions.Add(e);
			Console.Error.WriteLine(e);
		}

		// ---- objects and messages ----

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static Component NewComponent(Type type) { return (Component)Activator.CreateInstance(type, true); }

		internal static void Added(MonoBehaviour mb)
		{
			behaviours.Add(mb);
			if (!building && mb.gameObject.activeInHierarchy) Wake(mb);
		}

		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo other = null;
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (m.Name != name) continue;
					int n = m.GetParameters().Length;
					if (n == argCount) { found = m; break; }
					if (n == 0) other = m;
				}
				if (found == null) found = other;
			}
			methods[key] = found;
			if (found != null) parameterCounts[found] = found.GetParameters().Length;
			return found;
		}

		/// <summary>Calls a message (private too); an IEnumerator result runs as a coroutine, as Unity does for Start.</summary>
		internal static void Call(MonoBehaviour mb, string name, object arg = null)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, arg == null ? 0 : 1);
			if (m == null) return;
			object result;
			try { result = m.Invoke(mb, parameterCounts[m] == 1 ? new object[] { arg } : null); }
			catch (Exception e) { LogException(e); return; }
			if (result is IEnumerator routine) StartRoutine(mb, routine, null);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (mb.enabled && !mb.live && !mb.destroyed && mb.gameObject.activeInHierarchy)
			{
				mb.live = true;
				Call(mb, "OnEnable");
			}
		}

		static void Sleep(MonoBehaviour mb)
		{
			foreach (Coroutine c in coroutines)
				if (c.owner == mb) c.done = true;
			if (!mb.live) return;
			mb.live = false;
			Call(mb, "OnDisable");
		}

		static void Activate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb) Wake(mb);
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
		}

		static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb) Sleep(mb);
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) Deactivate(child.gameObject);
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (!nowActive) Deactivate(go);
			else if (!building) Activate(go);
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (!mb.enabled) { if (mb.live) { mb.live = false; Call(mb, "OnDisable"); } }
			else if (!building && mb.awoken && mb.gameObject.activeInHierarchy) Wake(mb);
		}

		static void RunStarts()
		{
			for (bool any = true; any;)
			{
				any = false;
				foreach (MonoBehaviour mb in behaviours.ToArray())
				{
					if (mb.started || !mb.live || mb.destroyed) continue;
					mb.started = any = true;
					Call(mb, "Start");
				}
			}
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && mb.live && !mb.destroyed) Call(mb, message);
		}

		// ---- invokes and coroutines ----

		static void RunInvokes()
		{
			List<PendingInvoke> due = invokes.FindAll(i => i.due <= Time.time + 1e-4f);
			invokes.RemoveAll(i => due.Contains(i));
			foreach (PendingInvoke i in due)
			{
				if (i.target.destroyed) continue;
				MethodInfo m = FindMethod(i.target.GetType(), i.method, 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
				else Call(i.target, i.method);
			}
		}

		internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator routine, string methodName)
		{
			if (!mb.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = mb, routine = routine, methodName = methodName };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			object y;
			try
			{
				if (!c.routine.MoveNext())
				{
					c.done = true;
					foreach (Coroutine waiting in coroutines.ToArray())
						if (waiting.waitFor == c && !waiting.done && waiting.owner.gameObject.activeInHierarchy) Advance(waiting);
					return;
				}
				y = c.routine.Current;
			}
			catch (Exception e)
			{
				c.done = true;
				LogException(e);
				return;
			}
			c.yieldStep = inStep ? stepCount : stepCount - 1;
			c.resumeTime = 0f;
			c.waitFor = null;
			// Any other yielded value, including null, WaitForFixedUpdate and WaitForEndOfFrame,
			// resumes at the next step's coroutine pass here. Unity resumes WaitForFixedUpdate
			// after its physics step and WaitForEndOfFrame after rendering.
			if (y is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
			else if (y is IEnumerator inner) c.waitFor = StartRoutine(c.owner, inner, null);
			else if (y is Coroutine co) c.waitFor = co;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				if (stepCount > c.yieldStep && Time.time + 1e-4f >= c.resumeTime && (c.waitFor == null || c.waitFor.done)) Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---- destroying ----

		internal static void QueueDestroy(Object obj, float t)
		{
			destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		static void RunDestroys()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				List<KeyValuePair<Object, float>> due = destroys.FindAll(d => d.Value <= Time.time + 1e-4f);
				if (due.Count == 0) break;
				destroys.RemoveAll(d => d.Value <= Time.time + 1e-4f);
				foreach (KeyValuePair<Object, float> d in due)
					if (d.Key) DestroyNow(d.Key);
			}
			invokes.RemoveAll(i => i.target.destroyed);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) Deactivate(go);
				SendDestroy(go);
				Transform p = go.transform.parentValue;
				if (p != null) p.children.Remove(go.transform);
				go.transform.parentValue = null;
				MarkDestroyed(go);
			}
			else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					Sleep(mb);
					if (mb.awoken) Call(mb, "OnDestroy");
					behaviours.Remove(mb);
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void SendDestroy(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
			foreach (Transform child in go.transform.children.ToArray()) SendDestroy(child.gameObject);
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			objects.Remove(go);
			foreach (Component c in go.components)
			{
				c.destroyed = true;
				if (c is MonoBehaviour mb) behaviours.Remove(mb);
			}
			foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			bool wasBuilding = building;
			building = true;
			GameObject clone;
			try { clone = CloneTree(source, map); }
			finally { building = wasBuilding; }
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			clone.name = source.name + "(Clone)";
			Transform t = clone.transform, s = source.transform;
			if (parent != null)
			{
				t.parentValue = parent;
				parent.children.Add(t);
			}
			if (position.HasValue)
			{
				t.position = position.Value;
				t.rotation = rotation.Value;
			}
			else if (parent == null || worldSpace)
			{
				t.position = s.position;
				t.rotation = s.rotation;
			}
			if (!building && clone.activeInHierarchy) Activate(clone);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			GameObject clone = new GameObject(source.name, source.transform.GetType());
			clone.tag = source.tag;
			clone.layer = source.layer;
			clone.activeSelfValue = source.activeSelfValue;
			map[source] = clone;
			map[source.transform] = clone.transform;
			clone.transform.localPosition = source.transform.localPosition;
			clone.transform.localRotation = source.transform.localRotation;
			clone.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
				if (!(c is Transform) && !c.destroyed) map[c] = clone.AddComponent(c.GetType());
			foreach (Transform child in source.transform.children)
			{
				if (child.gameObject.destroyed) continue;
				GameObject cc = CloneTree(child.gameObject, map);
				cc.transform.parentValue = clone.transform;
				clone.transform.children.Add(cc.transform);
			}
			return clone;
		}

		static void CopyFields(Component source, Component target, Dictionary<object, object> map)
		{
			if (source is Behaviour b) ((Behaviour)target).enabledValue = b.enabledValue;
			foreach (FieldInfo f in ClonedFields(source.GetType()))
				f.SetValue(target, CloneValue(f.GetValue(source), map));
		}

		/// <summary>Fields Instantiate copies: all of the stand-in's own types, Unity's serialized ones of the game's scripts.</summary>
		static FieldInfo[] ClonedFields(Type type)
		{
			if (clonedFields.TryGetValue(type, out FieldInfo[] found)) return found;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (t.Assembly == typeof(Object).Assembly || IsSerializedField(f)) list.Add(f);
			found = list.ToArray();
			clonedFields[type] = found;
			return found;
		}

		internal static bool IsSerializedField(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType, true);
		}

		static bool IsSerializable(Type t, bool allowCollection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericType) return false;
			return t.Assembly == typeof(Object).Assembly || (t.Attributes & TypeAttributes.Serializable) != 0;
		}

		static object CloneValue(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || value is MemberInfo) return value;
			// Each delegate is copied with any target inside the clone rebound to its copy. So
			// when a copied field holds an event, listeners added at run time follow the clone.
			// Unity's Instantiate carries over only serialized data, so it does not copy such
			// listeners.
			if (value is Delegate del)
			{
				Delegate result = null;
				foreach (Delegate one in del.GetInvocationList())
					result = Delegate.Combine(result, one.Target is Object target && map.TryGetValue(target, out object own)
						? Delegate.CreateDelegate(one.GetType(), own, one.Method) : one);
				return result;
			}
			if (map.TryGetValue(value, out object done)) return done;
			if (value is Array a)
			{
				Array copy = (Array)a.Clone();
				map[value] = copy;
				if (a.Rank == 1)
					for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map), i);
				return copy;
			}
			if (value is IDictionary d)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(t);
				map[value] = copy;
				foreach (DictionaryEntry e in d) copy[CloneValue(e.Key, map)] = CloneValue(e.Value, map);
				return copy;
			}
			MethodInfo add = value is IEnumerable ? t.GetMethod("Add", BindingFlags.Instance | BindingFlags.Public) : null;
			if (add != null && add.GetParameters().Length == 1 && t.GetConstructor(Type.EmptyTypes) != null)
			{
				object copy = Activator.CreateInstance(t);
				map[value] = copy;
				foreach (object item in (IEnumerable)value) add.Invoke(copy, new object[] { CloneValue(item, map) });
				return copy;
			}
			object fresh = RuntimeHelpers.GetUninitializedObject(t);
			if (!t.IsValueType) map[value] = fresh;
			for (Type b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(fresh, CloneValue(f.GetValue(value), map));
			return fresh;
		}
	}
}
