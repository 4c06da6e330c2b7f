// The start-up path (the real ScreenManager and LevelInitialization) and LevelPhase's rules, run on the
// engine stand-in's frame loop.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartupTests
{
	/// <summary>Takes a number of frames, reporting its share done.</summary>
	class StepInitializer : Initializer
	{
		/// <summary>
		/// Frames the Initialize loop waits; done counts up to it, so with steps 4 progress reads
		/// 0, 0.25, 0.5, 0.75 and then 1.
		/// </summary>
		public int steps;
		int done;
		public override bool finished { get { return done >= steps; } }
		public override float progress { get { return (float)done / steps; } }
		public override IEnumerator Initialize()
		{
			// The first resume stops at the yield with done still 0, and each later resume adds
			// one, so the coroutine ends after steps further frames.
			while (done < steps) { yield return null; done++; }
		}
	}

	class TestScreen : InterfaceScreen
	{
		public int activations;
		public override void Activate() { activations++; }
		public override void Draw() { GUI.Label(new Rect(0, 0, 100, 20), name); }
	}

	class Phase : LevelPhase
	{
		public List<string> calls = new List<string>();
		public override void OnActivate() { calls.Add("activate"); }
		public override void OnDeactivate() { calls.Add("deactivate"); }
		public override void OnCompleted() { calls.Add("completed"); }
		public override void OnFailure() { calls.Add("failure"); }
	}

	/// <summary>
	/// Creates a GameObject with the given name and tag, attaches T, and returns the new component.
	/// </summary>
	static T Add<T>(string name, string tag = "Untagged") where T : Component
	{
		GameObject go = new GameObject(name);
		go.tag = tag;
		return go.AddComponent<T>();
	}

	[Fact]
	public void InitializersRunWithRisingProgressThenTheStartScreenOpensAndANewerScreenReplacesAFadingOne()
	{
		EngineLoop.Reset();
		Application.absoluteURL = "http://127.0.0.1/index.html?language=en-us";
		LevelInitialization init = null;
		ScreenManager manager = null;
		TestScreen start = null;
		// Every object is created inside BuildScene, which the shared engine loop was reset for on
		// the line before.
		EngineLoop.BuildScene(() => {
			init = Add<LevelInitialization>("LevelInitialization", "LevelInitialization");
			StepInitializer first = init.gameObject.AddComponent<StepInitializer>();
			StepInitializer second = init.gameObject.AddComponent<StepInitializer>();
			first.steps = 2;
			second.steps = 4;
			// Initializers of two and four steps let the progress asserts below find values both
			// under and over one half.
			init.initializers = new List<Initializer> { first, second };

			manager = Add<ScreenManager>("ScreenManager", "ScreenManager");
			start = Add<TestScreen>("start");
			manager.startScreen = start;
			manager.secondRunStartScreen = start;
			// The challenge start screen is a separate screen, so seeing start as the current
			// screen shows which start screen was chosen.
			manager.challengeStartScreen = Add<TestScreen>("challenge");
		});

		List<float> progress = new List<float>();
		// At most 300 frames, so a start-up that never opens a screen ends the loop instead of
		// hanging; progress is sampled once per frame.
		for (int i = 0; i < 300 && manager.currentScreen == null; i++)
		{
			Play.Frames(1);
			progress.Add(init.progress);
		}

		Assert.True(init.ready);
		// The samples equal their sorted copy, so progress never went down.
		Assert.Equal(progress.OrderBy(p => p), progress);
		Assert.Contains(progress, p => p > 0f && p < 0.5f);
		Assert.Contains(progress, p => p > 0.5f && p < 1f);
		Assert.Equal(1f, progress.Last());
		Assert.Same(start, manager.currentScreen);
		Assert.Equal(1, start.activations);

		// One more frame lets the current screen's Draw run and record its label.
		Play.Frames(1);
		Assert.Contains(GUI.drawn, d => d.kind == "Label" && d.text == "start");

		// A screen asked for while another transition still fades replaces it: the first never opens.
		TestScreen skipped = Add<TestScreen>("skipped"), next = Add<TestScreen>("next");
		manager.ActivateScreen(skipped);
		Play.Frames(2);
		manager.ActivateScreen(next);
		// Only next is waited for, so zero activations for skipped proves it was dropped.
		Play.RunUntil(() => manager.currentScreen == next);
		Assert.Equal(0, skipped.activations);
	}

	[Fact]
	public void CompletingUnlocksAndDeactivatesFailingUnlocksOnFailure()
	{
		EngineLoop.Reset();
		Phase a = null, b = null, c = null, d = null;
		EngineLoop.BuildScene(() => {
			a = Add<Phase>("a");
			b = Add<Phase>("b");
			c = Add<Phase>("c");
			d = Add<Phase>("d");
			foreach (Phase p in new[] { a, b, c, d })
			{
				p.unlocks = new List<LevelPhase>();
				p.deactivates = new List<LevelPhase>();
				p.unlockOnFailure = new List<LevelPhase>();
			}
			a.unlocks.Add(b);
			a.deactivates.Add(c);
			a.unlockOnFailure.Add(d);
		});
		// Two frames pass before any phase is driven, so the new components have started first.
		Play.Frames(1);
		Play.Frames(1);

		// c runs before a so that a's deactivates list has a running phase to stop.
		c.ActivatePhase(null);
		a.ActivatePhase(null);
		Assert.True(a.running && c.running);
		Assert.False(b.running || d.running);

		// Complete: a stops before OnCompleted, then b starts and c stops.
		a.completed = true;
		Assert.Equal(new[] { "activate", "deactivate", "completed" }, a.calls);
		Assert.True(b.running);
		Assert.Equal(new[] { "activate" }, b.calls);
		Assert.False(c.running);
		Assert.Equal(new[] { "activate", "deactivate" }, c.calls);
		Assert.False(d.running);

		// Setting the flag again does nothing.
		a.completed = true;
		// The count stays at three because no handler ran again.
		Assert.Equal(3, a.calls.Count);

		// Reactivating clears the flags; failing stops a and starts the failure phases only.
		a.ActivatePhase(null);
		Assert.False(a.completed);
		a.failed = true;
		// Reactivating logs a second activate, and failure logs deactivate before failure.
		Assert.Equal(new[] { "activate", "deactivate", "completed", "activate", "deactivate", "failure" }, a.calls);
		Assert.False(a.running);
		Assert.True(d.running);
		Assert.Equal(new[] { "activate" }, d.calls);
		// b still has a single activate, because unlocks run on completion only and not on
		// failure.
		Assert.Equal(new[] { "activate" }, b.calls);
	}
}
