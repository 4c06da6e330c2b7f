// Stand-in for the Unity 4 engine (UnityEngine): coroutines, the yield instructions, AsyncOperation
// and MonoBehaviour.Invoke timers, stepped by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Something a coroutine can wait on until isDone (AsyncOperation, WWW, AssetBundleRequest).</summary>
	internal interface IPendingOperation
	{
		bool isDone { get; }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction, IPendingOperation
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly string method;       // set when started by name
		internal bool done;
		internal Scheduler.Wait wait;
		internal int frame;                    // frame of the last yield
		internal float until;                  // WaitForSeconds: game time to go on
		internal object on;                    // the Coroutine or operation waited on
		internal List<Coroutine> waiters;      // coroutines that yielded this one

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			this.owner = owner;
			this.routine = routine;
			this.method = method;
		}
	}

	internal static class Scheduler
	{
		internal enum Wait { Frame, Seconds, Operation, Nested, EndOfFrame, FixedUpdate }

		sealed class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float due, rate;
		}

		static readonly List<Coroutine> running = new List<Coroutine>();
		static readonly List<Invocation> invocations = new List<Invocation>();

		internal static void Reset()
		{
			running.Clear();
			invocations.Clear();
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
		{
			Coroutine c = new Coroutine(owner, routine, method);
			running.Add(c);
			Step(c);
			return c;
		}

		/// <summary>Runs c up to its next yield and notes what it waits for.</summary>
		static void Step(Coroutine c)
		{
			while (true)
			{
				bool more;
				try { more = c.routine.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); more = false; }
				if (c.done) return;
				if (!more)
				{
					Finish(c);
					return;
				}
				object y = c.routine.Current;
				c.frame = Time.frameCount;
				Coroutine inner = y as Coroutine;
				if (inner != null)
				{
					if (inner.done) continue;
					c.wait = Wait.Nested;
					if (inner.waiters == null) inner.waiters = new List<Coroutine>();
					inner.waiters.Add(c);
				}
				else if (y is WaitForSeconds) { c.wait = Wait.Seconds; c.until = Time.time + ((WaitForSeconds)y).seconds; }
				else if (y is WaitForEndOfFrame) c.wait = Wait.EndOfFrame;
				else if (y is WaitForFixedUpdate) c.wait = Wait.FixedUpdate;
				else if (y is IPendingOperation) { c.wait = Wait.Operation; c.on = y; }
				else c.wait = Wait.Frame;
				return;
			}
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			if (c.waiters != null) foreach (Coroutine w in c.waiters) Resume(w);
		}

		static void Resume(Coroutine c)
		{
			if (c.done) return;
			if (!Object.Alive(c.owner) || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
			Step(c);
		}

		/// <summary>Resumes the coroutines whose wait ends at this point of the frame.</summary>
		internal static void Run(Wait point)
		{
			for (int i = 0, n = running.Count; i < n; i++)
			{
				Coroutine c = running[i];
				if (!c.done && Ready(c, point)) Resume(c);
			}
			running.RemoveAll(c => c.done);
		}

		static bool Ready(Coroutine c, Wait point)
		{
			if (point != Wait.Frame) return c.wait == point;
			if (c.frame >= Time.frameCount) return false;
			switch (c.wait)
			{
				case Wait.Frame: return true;
				case Wait.Seconds: return Time.time >= c.until;
				case Wait.Operation: return ((IPendingOperation)c.on).isDone;
				default: return false;
			}
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in running) if (ReferenceEquals(c.owner, owner) && match(c)) c.done = true;
		}

		// ---- Invoke timers (game time)

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			invocations.Add(new Invocation { owner = owner, method = method, due = Time.time + time, rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invocations.RemoveAll(v => ReferenceEquals(v.owner, owner) && (method == null || v.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invocations.Exists(v => ReferenceEquals(v.owner, owner) && (method == null || v.method == method));
		}

		internal static void RunInvokes()
		{
			foreach (Invocation v in invocations.ToArray())
			{
				if (!Object.Alive(v.owner)) { invocations.Remove(v); continue; }
				if (Time.time < v.due) continue;
				if (v.rate > 0f) v.due += v.rate;
				else invocations.Remove(v);
				// Pick with a null value falls back to a method whose single parameter is a
				// reference type, so this stub can call such a method and pass it null. Unity's
				// Invoke calls only methods without parameters and logs this error otherwise.
				Handler h = MessageTable.Pick(v.owner.GetType(), v.method, null);
				if (h == null) Debug.LogError("Trying to Invoke method: " + v.owner.GetType().Name + "." + v.method + " couldn't be called.");
				else Life.Invoke(v.owner, h, null);
			}
		}
	}
}
