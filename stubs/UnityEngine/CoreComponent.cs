// Stand-in for the Unity 4 engine (UnityEngine): Component, Behaviour and MonoBehaviour (coroutines,
// Invoke, and the lookups and messages forwarded to the GameObject).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject != null ? gameObject.transform : null; } }

		public override string name
		{
			get { return gameObject != null ? gameObject.name : base.name; }
			set { if (gameObject != null) gameObject.name = value; else base.name = value; }
		}

		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		/// <summary>
		/// Any string is compared as it stands here, so a tag that was never defined simply gives
		/// false, whereas Unity reports an error for a tag that is not defined.
		/// </summary>
		public bool CompareTag(string tag) { return gameObject.tag == tag; }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return gameObject.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

		public Renderer renderer { get { return gameObject.renderer; } }
		public Camera camera { get { return gameObject.camera; } }
		public Collider collider { get { return gameObject.collider; } }
		public ParticleSystem particleSystem { get { return gameObject.particleSystem; } }
		public AudioSource audio { get { return gameObject.audio; } }

		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			gameObject.SendMessageUpwards(methodName, value, options);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options) { gameObject.SendMessageUpwards(methodName, options); }

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			gameObject.BroadcastMessage(methodName, parameter, options);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) { gameObject.BroadcastMessage(methodName, options); }
	}

	/// <summary>A component that can be switched on and off; carries the life cycle state.</summary>
	public class Behaviour : Component
	{
		bool _enabled = true;
		internal MessageTable messages;
		internal bool awoken;     // Awake sent
		internal bool live;       // OnEnable sent and no OnDisable since
		internal bool started;    // Start sent
		internal bool starting;   // waiting in EngineLoop.starting
		internal bool seen;       // last OnBecameVisible/OnBecameInvisible state

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (!awoken) return;
				if (value) Life.Activate(this);
				else Life.Disable(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public bool useGUILayout { get; set; } = true;

		public static void print(object message) { Debug.Log(message); }

		/// <summary>Runs routine at once up to its first yield.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return StartRoutine(routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			Handler h = MessageTable.Pick(GetType(), methodName, value);
			IEnumerator routine = h == null ? null : Life.Invoke(this, h, value) as IEnumerator;
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StartRoutine(routine, methodName);
		}

		Coroutine StartRoutine(IEnumerator routine, string methodName)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Scheduler.Start(this, routine, methodName);
		}

		/// <summary>Stops only the coroutines started by this name.</summary>
		public void StopCoroutine(string methodName) { Scheduler.Stop(this, c => c.method == methodName); }
		public void StopCoroutine(IEnumerator routine) { Scheduler.Stop(this, c => c.routine == routine); }
		public void StopAllCoroutines() { Scheduler.Stop(this, c => true); }

		public void Invoke(string methodName, float time) { Scheduler.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Scheduler.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Scheduler.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Scheduler.CancelInvoke(this, methodName); }
		public bool IsInvoking() { return Scheduler.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return Scheduler.IsInvoking(this, methodName); }
	}
}
