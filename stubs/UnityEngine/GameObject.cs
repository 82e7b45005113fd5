// Stand-in for the Unity engine (written from the game's callers): GameObject (components, activation, messages, tags, layers).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Scene object with a list of components that starts with its Transform, and an active state
	/// that also depends on every parent. When that state changes, Activate and Deactivate send
	/// Awake, OnEnable or OnDisable down the tree.
	/// </summary>
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> m_components = new List<Component>();
		[NonSerialized] internal bool m_activeSelf = true;
		[NonSerialized] internal int m_layer;
		[NonSerialized] internal string m_tag = "Untagged";
		[NonSerialized] internal bool m_keepOnLoad;
		[NonSerialized] internal bool m_inScene;
		// Made by Resources.Load for missing art: it has whatever component is asked of it, blank.
		[NonSerialized] internal bool m_placeholder;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		// register false: an object outside the scene (a loaded prefab or a copy being built).
		internal GameObject(string name, bool register)
		{
			this.name = name;
			Transform t = new Transform();
			t.m_gameObject = this;
			m_components.Add(t);
			if (register)
				Engine.Register(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)m_components[0]; } }
		/// <summary>
		/// Any value is stored in this stub; Unity rejects a layer outside 0 to 31 with an error.
		/// </summary>
		public int layer { get { return m_layer; } set { m_layer = value; } }
		/// <summary>
		/// Any string is accepted as a tag in this stub, and CompareTag only compares strings;
		/// Unity reports an error for a tag that is not defined in its tag manager.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value; } }
		public bool CompareTag(string tag) { return m_tag == tag; }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!m_activeSelf)
					return false;
				Transform p = transform.m_parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		// Unity 4: reads activeInHierarchy, writes activeSelf.
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
				return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			OnActiveChanged(was);
		}

		// Awake/OnEnable or OnDisable for each object of the tree whose state changes, the root's included.
		public void SetActiveRecursively(bool state)
		{
			SetSelfRecursively(state);
			if (state)
				Activate();
			else
				Deactivate();
		}

		void SetSelfRecursively(bool state)
		{
			m_activeSelf = state;
			foreach (Transform child in transform.m_children)
				child.gameObject.SetSelfRecursively(state);
		}

		internal void OnActiveChanged(bool was)
		{
			bool now = activeInHierarchy;
			if (!was && now)
				Activate();
			else if (was && !now)
				Deactivate();
		}

		// Awake (once) and OnEnable for the active part of this tree.
		internal void Activate()
		{
			if (!m_inScene || m_destroyed || !activeInHierarchy || Engine.s_deferAwake)
				return;
			foreach (Component c in m_components.ToArray())
				if (c is MonoBehaviour mb)
					mb.Wake();
			foreach (Transform child in transform.m_children.ToArray())
				if (child.gameObject.m_activeSelf)
					child.gameObject.Activate();
		}

		// OnDisable for the tree that has just become inactive; its coroutines stop.
		internal void Deactivate()
		{
			if (!m_inScene)
				return;
			foreach (Component c in m_components.ToArray())
				if (c is MonoBehaviour mb)
				{
					mb.Disable();
					Engine.StopCoroutines(mb);
				}
			// Every child, whatever its own flag (SetActiveRecursively clears it first): one already disabled is passed over.
			foreach (Transform child in transform.m_children.ToArray())
				child.gameObject.Deactivate();
		}

		internal void RegisterTree()
		{
			Engine.Register(this);
			foreach (Transform child in transform.m_children)
				child.gameObject.RegisterTree();
		}

		internal override void DestroyNow()
		{
			if (m_destroyed)
				return;
			if (activeInHierarchy)
				Deactivate();
			DestroyTree();
			Transform t = transform;
			if (t.m_parent != null)
			{
				Engine.RemoveRef(t.m_parent.m_children, t);
				t.m_parent = null;
			}
		}

		void DestroyTree()
		{
			foreach (Transform child in transform.m_children.ToArray())
				child.gameObject.DestroyTree();
			foreach (Component c in m_components.ToArray())
				c.DestroyComponent();
			m_destroyed = true;
			Engine.Unregister(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type t)
		{
			if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + t);
				return null;
			}
			if (t == typeof(Transform))
				return transform;
			foreach (RequireComponent rc in (RequireComponent[])t.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null)
					AddComponent(rc.m_Type0);
			Component c = (Component)Activator.CreateInstance(t, true);
			c.m_gameObject = this;
			m_components.Add(c);
			if (c is MonoBehaviour mb && m_inScene && activeInHierarchy && !Engine.s_deferAwake)
				mb.Wake();
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c))
					return c;
			return m_placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract ? AddComponent(type) : null;
		}

		public T[] GetComponents<T>() { return Collect<T>(false, false).ToArray(); }

		public T GetComponentInChildren<T>()
		{
			List<T> list = Collect<T>(true, false);
			return list.Count > 0 ? list[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return Collect<T>(true, false).ToArray(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(true, includeInactive).ToArray(); }

		List<T> Collect<T>(bool children, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInto(typeof(T), list, children, includeInactive);
			List<T> result = new List<T>(list.Count);
			foreach (Component c in list)
				result.Add((T)(object)c);
			return result;
		}

		void CollectInto(Type type, List<Component> list, bool children, bool includeInactive)
		{
			if (children && !includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in m_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c))
					list.Add(c);
			if (!children)
				return;
			foreach (Transform child in transform.m_children)
				child.gameObject.CollectInto(type, list, true, includeInactive);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		// Calls the method of that name (any visibility) on every MonoBehaviour of this object.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// By name, or by a path from a root object ("Root/Child").
		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in Engine.s_objects)
			{
				if (go.m_destroyed || !go.activeInHierarchy || go.name != parts[0])
					continue;
				if (parts.Length == 1)
					return go;
				Transform t = go.transform.m_parent == null ? go.transform.Find(parts[1]) : null;
				if (t != null && t.gameObject.activeInHierarchy)
					return t.gameObject;
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.s_objects)
				if (!go.m_destroyed && go.m_tag == tag && go.activeInHierarchy)
					list.Add(go);
			return list.ToArray();
		}
	}
}
