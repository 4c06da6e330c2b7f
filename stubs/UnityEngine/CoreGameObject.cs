// Stand-in for the Unity 4 engine (UnityEngine): GameObject, a named node of the scene holding
// components; activation, tags, finds, component lookups and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene = true;    // false for prefabs (EngineLoop.Prefab) and their children
		internal bool persistent;        // DontDestroyOnLoad, set on roots
		bool _activeSelf = true;

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			EngineLoop.objects.Add(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		// ---- activation

		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		internal void SetActiveRaw(bool value) { _activeSelf = value; }

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			if (was == activeInHierarchy || !inScene) return;
			foreach (GameObject go in Tree())
				foreach (Component c in go.components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if (b == null) continue;
					if (value) Life.RequestActivate(b);
					else Life.Deactivate(b);
				}
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (GameObject go in Tree()) if (go != this) go._activeSelf = state;
			_activeSelf = !state;
			SetActive(state);
		}

		/// <summary>This object and all its descendants, parents first.</summary>
		internal List<GameObject> Tree()
		{
			List<GameObject> list = new List<GameObject> { this };
			for (int i = 0; i < list.Count; i++)
				foreach (Transform child in list[i].transform.children) list.Add(child.gameObject);
			return list;
		}

		// ---- finds (active scene objects only)

		/// <summary>By name, or by path "a/b/c" of names (a leading '/' asks for a root).</summary>
		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			foreach (GameObject go in EngineLoop.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				Transform t = go.transform;
				int i = path.Length - 1;
				while (i >= 0 && t != null && path[i] == t.name) { t = t.parent; i--; }
				if (i < 0 || (i == 0 && path[0] == "" && t == null)) return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		/// <summary>
		/// A tag that no object carries gives null here, and any string is taken as a tag; Unity
		/// throws a UnityException when the tag is not defined in the project's tag list.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EngineLoop.SceneObjects()) if (go.tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		/// <summary>
		/// A tag that no object carries gives an empty array here; Unity throws a UnityException
		/// when the tag is not defined in the project's tag list.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in EngineLoop.SceneObjects()) if (go.tag == tag && go.activeInHierarchy) found.Add(go);
			return found.ToArray();
		}

		// ---- components

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			return c;
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			Behaviour b = c as Behaviour;
			if (b == null) return;
			b.messages = MessageTable.For(b.GetType());
			if (b.messages.perFrame) EngineLoop.behaviours.Add(b);
			Life.RequestActivate(b);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() { return GetComponent(typeof(T)) is T t ? t : default(T); }

		public Component GetComponent(string type)
		{
			foreach (Component c in components) if (c.GetType().Name == type) return c;
			return null;
		}

		public Component[] GetComponents(Type type) { return components.FindAll(c => type.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponents<T>() { return Cast<T>(GetComponents(typeof(T))); }

		/// <summary>Depth first through this object and its children; active objects only.</summary>
		public Component GetComponentInChildren(Type type)
		{
			if (!activeInHierarchy) return null;
			return FirstInTree(type);
		}

		Component FirstInTree(Type type)
		{
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in transform.children)
			{
				if (!child.gameObject._activeSelf) continue;
				c = child.gameObject.FirstInTree(type);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren(typeof(T)) is T t ? t : default(T); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> found = new List<Component>();
			if (includeInactive || activeInHierarchy) Collect(type, includeInactive, found);
			return found.ToArray();
		}

		void Collect(Type type, bool includeInactive, List<Component> found)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c)) found.Add(c);
			foreach (Transform child in transform.children)
				if (includeInactive || child.gameObject._activeSelf) child.gameObject.Collect(type, includeInactive, found);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }

		static T[] Cast<T>(Component[] all) { return Array.ConvertAll(all, c => (T)(object)c); }

		// ---- shortcuts

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		// ---- messages (inactive objects get none)

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Life.Require(Life.Send(this, methodName, value), methodName, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			for (Transform t = transform; t != null; t = t.parent) received |= Life.Send(t.gameObject, methodName, value);
			Life.Require(received, methodName, options);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (GameObject go in Tree()) received |= Life.Send(go, methodName, parameter);
			Life.Require(received, methodName, options);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
	}
}
