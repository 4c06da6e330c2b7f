// Stand-in for the Unity 4 engine (UnityEngine): the player's frame loop, driven by the host. It keeps the
// scene's objects, loads the levels the host registers and destroys objects at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineLoop
	{
		/// <summary>Every Debug line: "Log: ...", "Warning: ...", "Error: ...".</summary>
		public static List<string> log = new List<string>();

		sealed class Load
		{
			public int level;
			public bool additive;
			public AsyncOperation op;
		}

		internal static readonly List<KeyValuePair<string, Action>> levels = new List<KeyValuePair<string, Action>>();
		internal static readonly List<GameObject> objects = new List<GameObject>();      // destroyed ones and prefabs leave at frame end
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();     // those with per-frame messages
		internal static readonly List<Behaviour> starting = new List<Behaviour>();       // waiting for Start
		static readonly List<KeyValuePair<Object, float>> destroying = new List<KeyValuePair<Object, float>>();
		static readonly List<Load> loads = new List<Load>();
		static float fixedTimeLeft;

		// ---- host API

		/// <summary>Adds a level (index = order of registration); a known name gets the new builder.</summary>
		public static void RegisterLevel(string name, Action build)
		{
			int i = LevelIndex(name);
			KeyValuePair<string, Action> level = new KeyValuePair<string, Action>(name, build);
			if (i >= 0) levels[i] = level;
			else levels.Add(level);
		}

		/// <summary>
		/// Runs build with Awake/OnEnable held back until it returns, as a loaded scene's objects have their
		/// field values before Awake. Prefabs made inside it (see Prefab) get no messages at all.
		/// </summary>
		public static void BuildScene(Action build)
		{
			List<Behaviour> outer = Life.BeginDefer();
			try { build(); }
			finally { Life.EndDefer(outer); }
		}

		/// <summary>Makes go and its children an asset: no messages, not found; Instantiate gives live copies.</summary>
		public static void Prefab(GameObject go)
		{
			foreach (GameObject g in go.Tree()) g.inScene = false;
		}

		/// <summary>Empties the scene and the log and restarts time; registered levels stay.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			starting.Clear();
			destroying.Clear();
			loads.Clear();
			Scheduler.Reset();
			Life.ResetDeferred();
			Time.Reset();
			fixedTimeLeft = 0f;
			Application.loadedLevel = 0;
			lock (log) log.Clear();
		}

		/// <summary>Runs one frame of dt seconds (real time; game time moves dt * Time.timeScale).</summary>
		public static void Frame(float dt)
		{
			Time.Advance(dt);
			Input.NextFrame();
			RunLoads();
			RunStarts();

			float frameDelta = Time.deltaTime;
			fixedTimeLeft += frameDelta;
			while (Time.fixedDeltaTime > 0f && fixedTimeLeft >= Time.fixedDeltaTime)
			{
				fixedTimeLeft -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Send(m => m.FixedUpdate);
				Physics.Step();
				Scheduler.Run(Scheduler.Wait.FixedUpdate);
			}
			Time.deltaTime = frameDelta;

			Send(m => m.Update);
			Scheduler.Run(Scheduler.Wait.Frame);
			Scheduler.RunInvokes();
			Send(m => m.LateUpdate);
			SendVisibility();
			GUI.BeginFrame();
			Send(m => m.OnGUI, GUI.BeginOnGUI);
			Scheduler.Run(Scheduler.Wait.EndOfFrame);
			RunDestroys();

			objects.RemoveAll(g => g.destroyed || !g.inScene);
			behaviours.RemoveAll(b => b.destroyed);
		}

		// ---- the frame's parts

		/// <summary>Sends a per-frame message to the behaviours that are enabled, active and started.</summary>
		static void Send(Func<MessageTable, Handler> pick, Action before = null)
		{
			for (int i = 0, n = behaviours.Count; i < n; i++)
			{
				Behaviour b = behaviours[i];
				Handler h = pick(b.messages);
				if (h == null || !b.live || !b.started) continue;
				if (before != null) before();
				Life.Invoke(b, h, null);
			}
		}

		static void RunStarts()
		{
			while (starting.Count > 0)
			{
				Behaviour[] batch = starting.ToArray();
				starting.Clear();
				foreach (Behaviour b in batch)
				{
					b.starting = false;
					if (!b.live || b.started) continue;
					b.started = true;
					if (b.messages.Start == null) continue;
					IEnumerator routine = Life.Invoke(b, b.messages.Start, null) as IEnumerator;
					if (routine != null) ((MonoBehaviour)b).StartCoroutine(routine);
				}
			}
		}

		/// <summary>OnBecameVisible/OnBecameInvisible when the object's renderer enters or leaves the main camera's view.</summary>
		static void SendVisibility()
		{
			Camera cam = Camera.main;
			for (int i = 0, n = behaviours.Count; i < n; i++)
			{
				Behaviour b = behaviours[i];
				MessageTable m = b.messages;
				if (!b.live || (m.OnBecameVisible == null && m.OnBecameInvisible == null)) continue;
				bool seen = InView(b.renderer, cam);
				if (seen == b.seen) continue;
				b.seen = seen;
				Life.Call(b, seen ? m.OnBecameVisible : m.OnBecameInvisible);
			}
		}

		/// <summary>The renderer's bounding sphere lies within the camera's view cone and far clip plane.</summary>
		static bool InView(Renderer r, Camera cam)
		{
			if (r == null || cam == null || !r.enabled) return false;
			Bounds bounds = r.bounds;
			Transform t = cam.transform;
			Vector3 to = bounds.center - t.position;
			float distance = to.magnitude, radius = bounds.extents.magnitude;
			if (distance <= radius) return true;
			if (distance - radius > cam.farClipPlane) return false;
			double aspect = Math.Max(1.0, (double)Screen.width / Screen.height);
			double halfFov = Math.Atan(Math.Tan(cam.fieldOfView * Math.PI / 360.0) * aspect);
			double angle = Math.Acos(Math.Clamp(Vector3.Dot(t.forward, to) / distance, -1.0, 1.0));
			return angle <= halfFov + Math.Asin(radius / distance);
		}

		// ---- destruction

		internal static void QueueDestroy(Object o, float delay)
		{
			destroying.Add(new KeyValuePair<Object, float>(o, Time.time + delay));
		}

		static void RunDestroys()
		{
			for (int i = 0; i < destroying.Count; i++)
			{
				if (Time.time < destroying[i].Value) continue;
				Object o = destroying[i].Key;
				destroying.RemoveAt(i--);
				Life.DestroyNow(o);
			}
		}

		// ---- scene objects and levels

		/// <summary>Live scene GameObjects, active or not (no prefabs).</summary>
		internal static IEnumerable<GameObject> SceneObjects()
		{
			for (int i = 0; i < objects.Count; i++)
			{
				GameObject go = objects[i];
				if (!go.destroyed && go.inScene) yield return go;
			}
		}

		internal static int LevelIndex(string name) { return levels.FindIndex(l => l.Key == name); }
		internal static string LevelName(int index) { return index >= 0 && index < levels.Count ? levels[index].Key : ""; }
		internal static bool LoadPending { get { return loads.Count > 0; } }

		internal static AsyncOperation QueueLoad(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			int level = LevelIndex(name);
			if (level < 0) Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
			else loads.Add(new Load { level = level, additive = additive, op = op });
			return op;
		}

		static void RunLoads()
		{
			foreach (Load load in loads.ToArray())
			{
				if (!load.op.allowSceneActivation) { load.op.progress = 0.9f; continue; }
				loads.Remove(load);
				if (!load.additive)
				{
					foreach (GameObject go in objects.ToArray())
						if (!go.destroyed && go.inScene && go.transform.parent == null && !go.persistent) Life.DestroyNow(go);
					Application.loadedLevel = load.level;
					Time.levelLoadTime = Time.time;
				}
				BuildScene(levels[load.level].Value);
				load.op.progress = 1f;
				load.op.isDone = true;
				for (int i = 0, n = behaviours.Count; i < n; i++)
				{
					Behaviour b = behaviours[i];
					if (b.live && b.messages.OnLevelWasLoaded != null) Life.Invoke(b, b.messages.OnLevelWasLoaded, load.level);
				}
			}
		}
	}
}
