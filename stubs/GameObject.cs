// Stand-in for Unity's UnityEngine.GameObject (host engine); not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool dontDestroyOnLoad;
		Transform transformValue;

		/// <summary>
		/// Any string is accepted as a tag here; Unity throws when the tag is not defined in the
		/// project.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// Any int is stored here; Unity only accepts layers 0 to 31.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, new Type[0]) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Type transformType = typeof(Transform);
			foreach (Type t in components)
				if (typeof(Transform).IsAssignableFrom(t)) transformType = t;
			transformValue = (Transform)UnityHost.NewComponent(transformType);
			Attach(transformValue);
			UnityHost.Register(this);
			foreach (Type t in components)
				if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public Transform transform { get { return transformValue; } }

		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transformValue; t != null; t = t.parentValue)
					if (!t.gameObject.activeSelfValue) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			bool before = activeInHierarchy;
			activeSelfValue = value;
			if (before != activeInHierarchy) UnityHost.ActivationChanged(this, !before);
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		internal void Attach(Component c)
		{
			c.gameObjectValue = this;
			components.Add(c);
		}

		internal void ReplaceTransform(Transform t)
		{
			Transform old = transformValue;
			t.CopyFrom(old);
			components[components.IndexOf(old)] = t;
			t.gameObjectValue = this;
			transformValue = t;
			old.destroyed = true;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = UnityHost.NewComponent(type);
			if (c is Transform t)
			{
				ReplaceTransform(t);
				return t;
			}
			Attach(c);
			if (c is MonoBehaviour mb) UnityHost.Added(mb);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
				if (c is T t && !c.destroyed) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			Collect(transformValue, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(Transform t, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			list.AddRange(t.gameObject.GetComponents<T>());
			foreach (Transform child in t.children) Collect(child, includeInactive, list);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transformValue; t != null; t = t.parentValue)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			bool rooted = name.StartsWith("/");
			foreach (GameObject go in UnityHost.AllObjects)
			{
				if (!go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
				Transform t = go.transformValue;
				bool match = true;
				for (int i = path.Length - 2; i >= (rooted ? 1 : 0) && match; i--)
				{
					t = t.parentValue;
					match = t != null && t.name == path[i];
				}
				if (match && (!rooted || t.parentValue == null)) return go;
			}
			return null;
		}

		/// <summary>
		/// An undefined tag gives null here; Unity throws a UnityException for it.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in UnityHost.AllObjects)
				if (go.tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		/// <summary>
		/// An undefined tag gives an empty array here; Unity throws a UnityException for it.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in UnityHost.AllObjects)
				if (go.tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}
	}
}
