// Stand-in for the Unity 4 engine (UnityEngine): how script messages are found (reflection, any
// visibility, cached per type) and sent, and the Awake/OnEnable/OnDisable/OnDestroy life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>A method that can receive a message: with no parameter or with one.</summary>
	internal sealed class Handler
	{
		public MethodInfo method;
		public Type parameter;   // null when it takes none
	}

	internal sealed class MessageTable
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, MessageTable> tables = new Dictionary<Type, MessageTable>();
		static readonly Dictionary<KeyValuePair<Type, string>, List<Handler>> handlers = new Dictionary<KeyValuePair<Type, string>, List<Handler>>();

		public Handler Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnGUI, OnDisable, OnDestroy;
		public Handler OnLevelWasLoaded, OnBecameVisible, OnBecameInvisible;
		public bool perFrame;    // has a message that the frame loop sends

		public static MessageTable For(Type t)
		{
			MessageTable m;
			if (tables.TryGetValue(t, out m)) return m;
			m = new MessageTable();
			m.Awake = Find(t, "Awake");
			m.OnEnable = Find(t, "OnEnable");
			m.Start = Find(t, "Start");
			m.Update = Find(t, "Update");
			m.FixedUpdate = Find(t, "FixedUpdate");
			m.LateUpdate = Find(t, "LateUpdate");
			m.OnGUI = Find(t, "OnGUI");
			m.OnDisable = Find(t, "OnDisable");
			m.OnDestroy = Find(t, "OnDestroy");
			m.OnLevelWasLoaded = Find(t, "OnLevelWasLoaded", true);
			m.OnBecameVisible = Find(t, "OnBecameVisible");
			m.OnBecameInvisible = Find(t, "OnBecameInvisible");
			m.perFrame = m.Update != null || m.FixedUpdate != null || m.LateUpdate != null || m.OnGUI != null
				|| m.OnLevelWasLoaded != null || m.OnBecameVisible != null || m.OnBecameInvisible != null;
			tables[t] = m;
			return m;
		}

		static Handler Find(Type t, string name, bool oneParameter = false)
		{
			foreach (Handler h in Handlers(t, name)) if ((h.parameter != null) == oneParameter) return h;
			return null;
		}

		/// <summary>Methods called name with at most one parameter, on t and its script bases, most derived first.</summary>
		static List<Handler> Handlers(Type t, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(t, name);
			List<Handler> list;
			if (handlers.TryGetValue(key, out list)) return list;
			list = new List<Handler>();
			for (Type b = t; b != null && b != typeof(MonoBehaviour) && b != typeof(Behaviour); b = b.BaseType)
				foreach (MethodInfo m in b.GetMethods(Declared))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					ParameterInfo[] p = m.GetParameters();
					if (p.Length <= 1) list.Add(new Handler { method = m, parameter = p.Length == 1 ? p[0].ParameterType : null });
				}
			handlers[key] = list;
			return list;
		}

		/// <summary>The method that takes value best: with a value, one accepting it, else one without a parameter.</summary>
		public static Handler Pick(Type t, string name, object value)
		{
			Handler fallback = null;
			foreach (Handler h in Handlers(t, name))
			{
				bool takes = h.parameter != null && (value == null ? !h.parameter.IsValueType : h.parameter.IsInstanceOfType(value));
				if (value == null ? h.parameter == null : takes) return h;
				if (fallback == null && (value == null ? takes : h.parameter == null)) fallback = h;
			}
			return fallback;
		}
	}

	internal static class Life
	{
		// Behaviours waiting for Awake/OnEnable while a scene is built or a copy is made.
		static List<Behaviour> deferred;

		internal static List<Behaviour> BeginDefer()
		{
			List<Behaviour> outer = deferred;
			deferred = new List<Behaviour>();
			return outer;
		}

		internal static void EndDefer(List<Behaviour> outer)
		{
			List<Behaviour> mine = deferred;
			deferred = outer;
			if (outer != null) outer.AddRange(mine);
			else foreach (Behaviour b in mine) Activate(b);
		}

		internal static void ResetDeferred() { deferred = null; }

		internal static void RequestActivate(Behaviour b)
		{
			if (deferred != null) deferred.Add(b);
			else Activate(b);
		}

		static bool InActiveScene(Behaviour b) { return !b.destroyed && b.gameObject.inScene && b.gameObject.activeInHierarchy; }

		/// <summary>Awake once, then OnEnable if enabled; Start follows at the frame's start.</summary>
		internal static void Activate(Behaviour b)
		{
			if (!InActiveScene(b)) return;
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, b.messages.Awake);
				if (!InActiveScene(b)) return;
			}
			if (!b.enabled || b.live) return;
			b.live = true;
			Call(b, b.messages.OnEnable);
			if (!b.started && !b.starting)
			{
				b.starting = true;
				EngineLoop.starting.Add(b);
			}
		}

		internal static void Disable(Behaviour b)
		{
			if (!b.live) return;
			b.live = false;
			Call(b, b.messages.OnDisable);
		}

		/// <summary>The object went inactive: OnDisable, and its coroutines end.</summary>
		internal static void Deactivate(Behaviour b)
		{
			Disable(b);
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb != null) Scheduler.Stop(mb, c => true);
		}

		internal static void DestroyNow(Object o)
		{
			if (!Object.Alive(o)) return;
			GameObject go = o as GameObject;
			Component c = o as Component;
			if (go != null)
			{
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				DestroyTree(go);
			}
			else if (c is Transform) Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
			else if (c != null)
			{
				c.gameObject.components.Remove(c);
				DestroyComponent(c);
			}
			else o.destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) DestroyComponent(c);
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
			go.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null)
			{
				Deactivate(b);
				if (b is MonoBehaviour) Scheduler.CancelInvoke((MonoBehaviour)b, null);
				if (b.awoken) Call(b, b.messages.OnDestroy);
			}
			c.destroyed = true;
		}

		/// <summary>Sends a message to every script on go; IEnumerator methods start as coroutines.</summary>
		internal static bool Send(GameObject go, string name, object value)
		{
			if (!go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				Handler h = MessageTable.Pick(c.GetType(), name, value);
				if (h == null) continue;
				received = true;
				IEnumerator routine = Invoke(mb, h, value) as IEnumerator;
				if (routine != null) mb.StartCoroutine(routine);
			}
			return received;
		}

		internal static void Require(bool received, string name, SendMessageOptions options)
		{
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static void Call(Behaviour b, Handler h) { if (h != null) Invoke(b, h, null); }

		/// <summary>Calls h; an exception is logged, as Unity does, and the caller goes on.</summary>
		internal static object Invoke(Object target, Handler h, object value)
		{
			try { return h.method.Invoke(target, h.parameter == null ? null : new object[] { value }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}
	}
}
