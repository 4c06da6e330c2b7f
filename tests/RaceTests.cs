// The race: the road's curves and their cache, RoadManager's append/delete rule, the finish event, pickups,
// a crash into a building, the city intro and the pause screen, through the real classes, the host's level
// scenes and the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class RaceTests : IDisposable
{
	public RaceTests() { EngineLoop.Reset(); }
	public void Dispose() { EngineLoop.Reset(); }

	/// <summary>Seconds of real time a wait may take (the level's and the menu's downloads).</summary>
	const int Wait = 20;

	static void AssertNear(Vector3 expected, Vector3 actual, float tolerance)
	{
		Assert.True((expected - actual).magnitude <= tolerance, "expected " + expected + ", got " + actual);
	}

	/// <summary>The point d units along the Bezier, measured with fine chords.</summary>
	static Vector3 PointAtDistance(Bezier b, float d)
	{
		Vector3 prev = b.Evaluate(0);
		for (int i = 1; i <= 10000; i++)
		{
			Vector3 p = b.Evaluate(i / 10000f);
			d -= (p - prev).magnitude;
			if (d <= 0) return p;
			prev = p;
		}
		return prev;
	}

	[Fact]
	public void CompoundedCurveMapsFractionsOfItsLengthToArcLengthAndFindsTheClosestPoint()
	{
		Bezier bend = new Bezier(new Vector3(0, 0, 10), new Vector3(0, 0, 20), new Vector3(10, 0, 30), new Vector3(20, 0, 30));
		CompoundedCurve curve = new CompoundedCurve(new Curve[] { new Line(Vector3.zero, new Vector3(0, 0, 10)), bend });
		Assert.Equal(10f + bend.length, curve.length, 3);

		// A fraction of the length, reparameterized, lands that far along the path: on the line, then on the bend.
		AssertNear(new Vector3(0, 0, 0.2f * curve.length), curve.Evaluate(curve.Reparameterize(0.2f, 100)), 0.01f);
		foreach (float f in new[] { 0.4f, 0.6f, 0.9f })
			AssertNear(PointAtDistance(bend, f * curve.length - 10f), curve.Evaluate(curve.Reparameterize(f, 100)), 0.1f);

		// A point beside the path finds its foot on the path, and the time given evaluates to that foot.
		Vector3 foot = PointAtDistance(bend, 12f);
		float time;
		bend.ClosestPointOnCurve(foot, 200, out time);
		Vector3 side = Vector3.Cross(Vector3.up, bend.Derivative(time)).normalized;
		Vector3 closest = curve.ClosestPointOnCurve(foot + side * 2f, 50, out time);
		AssertNear(foot, closest, 0.05f);
		AssertNear(closest, curve.Evaluate(time), 0.001f);
		closest = curve.ClosestPointOnCurve(new Vector3(3, 0, 4), 50, out time);
		AssertNear(new Vector3(0, 0, 4), closest, 0.001f);
		Assert.Equal(4f / curve.length, time, 4);
	}

	[Fact]
	public void CurveObjectBakesToItsCacheAndTheCacheGivesTheSameCurveBack()
	{
		CurveObject authoring = null;
		EngineLoop.BuildScene(() => {
			authoring = new GameObject("Segment").AddComponent<CurveObject>();
			authoring.points = new List<CurveControlPoint> {
				new CurveControlPoint(Vector3.zero, Vector3.forward) { ctrlIn = 10, ctrlOut = 10 },
				new CurveControlPoint(new Vector3(0, 0, 30), Vector3.forward) { ctrlIn = 10, ctrlOut = 10 },
				new CurveControlPoint(new Vector3(20, 0, 50), Vector3.right) { ctrlIn = 10, ctrlOut = 10 },
			};
		});
		// Without a cache the curve comes from the points: the straight piece becomes a Line.
		CompoundedCurve authored = (CompoundedCurve)authoring.curve;
		Assert.Equal(new[] { typeof(Line), typeof(Bezier) }, authored.GetCurves().Select(c => c.GetType()));

		CurveCache cache = authoring.gameObject.AddComponent<CurveCache>();
		cache.CacheCurve(authored);
		cache.CacheCurve(authored);	// baking again replaces the stored pieces
		Assert.Equal(2, cache.transform.FindChild("Cache").GetComponents<CurveCache.CurvePiece>().Length);
		authoring.cache = cache;
		authoring.MarkDirty();

		// The game reads the cache, also in a copy of the object (a segment made from its prefab).
		CurveObject copy = ((GameObject)UnityEngine.Object.Instantiate(authoring.gameObject)).GetComponent<CurveObject>();
		Assert.NotSame(cache, copy.cache);
		foreach (CurveObject reader in new[] { authoring, copy })
		{
			CompoundedCurve baked = (CompoundedCurve)reader.curve;
			Assert.NotSame(authored, baked);
			Assert.Equal(new[] { typeof(Line), typeof(Bezier) }, baked.GetCurves().Select(c => c.GetType()));
			Assert.Equal(authored.length, baked.length, 4);
			for (float f = 0; f <= 1f; f += 0.125f)
			{
				AssertNear(authored.Evaluate(f), baked.Evaluate(f), 1e-4f);
				AssertNear(authored.Derivative(f), baked.Derivative(f), 1e-4f);
				Assert.Equal(authored.Reparameterize(f, 20), baked.Reparameterize(f, 20), 5);
			}
		}
	}

	// ---- the level (the host's debug stage: one area of straights and a bend, then Finish segments)

	static RoadTraveller StartLevel()
	{
		EngineLoop.BuildScene(Scenes.LevelDebug);
		Play.RunUntil(() => PlayerSpawner.Instance.instance != null, Wait);
		return PlayerSpawner.Instance.instance;
	}

	static List<Segment> Chain(RoadManager road)
	{
		List<Segment> chain = new List<Segment>();
		for (Segment s = road.firstSeg; s != null; s = s.connectedSegment) chain.Add(s);
		return chain;
	}

	static void SetDistance(RoadTraveller player, float distance)
	{
		typeof(RoadTraveller).GetField("_distanceFlown", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(player, distance);
	}

	[Fact]
	public void RoadAppendsAheadAndDeletesBehindThreeSecondsAfterEachSegmentChange()
	{
		RoadTraveller player = StartLevel();
		RoadManager road = Hierarchy.GetComponentWithTag<RoadManager>();
		List<Segment> start = Chain(road);
		Assert.Equal(1 + RoadManager.SEG_COUNT, start.Count);
		Assert.Equal(Segment.Type.Start, start[0].type);

		float changedAt = -1;
		player.onSegmentChanged += (from, to) => { if (changedAt < 0) changedAt = Time.time; };
		Play.RunUntil(() => road.firstSeg != start[0], Wait);

		// Three seconds after the first change the first segment went and one more came at the end.
		Assert.Equal(3f, Time.time - changedAt, 1);
		Play.Frames(1);
		Assert.True(start[0] == null);
		List<Segment> now = Chain(road);
		Assert.Same(start[1], now[0]);
		Assert.Equal(start.Count, now.Count);
		for (int i = 1; i < now.Count; i++)
		{
			AssertNear(now[i - 1].endPoint, now[i].beginPoint, 0.01f);
			AssertNear(now[i - 1].endDirection, now[i].beginDirection, 0.001f);
		}

		// Past 80% of the race only End segments are appended.
		SetDistance(player, 0.81f * RaceController.RACE_DISTANCE);
		road.AddSegmentsToEnd();
		Assert.Equal(Segment.Type.End, Chain(road).Last().type);
	}

	[Fact]
	public void TheFinishEventFiresOnceAndTheGameEndsThreeSecondsLater()
	{
		TravelData.LAST_TRAVEL_TIME_IN_MS = 0;
		RoadTraveller player = StartLevel();
		int finished = 0, ended = 0;
		GameEvents.instance.playerFinished.Subscribe(() => finished++);
		GameEvents.instance.gameEnded.Subscribe(() => ended++);
		Play.Frames(60);
		Assert.Equal(0, finished);

		SetDistance(player, RaceController.RACE_DISTANCE - 10f);
		Play.Frames(60);
		Assert.Equal(1, finished);
		Assert.True(player.raceDone);
		Assert.Contains(GUI.drawn, d => d.image == "_txtrWin");	// the RaceResult badge, with no ghost to beat
		Assert.True(TravelData.LAST_TRAVEL_TIME_IN_MS > 500);
		Play.Frames(240);
		Assert.Equal(1, finished);
		Assert.Equal(1, ended);
	}

	/// <summary>A copy of the level's own pickup with that effect, put on the player's path a little ahead.</summary>
	static GameObject PickupAhead(RoadTraveller player, System.Type effect)
	{
		GameObject prefab = Hierarchy.GetComponentWithTag<SegmentPool>().areas[0].prefabs
			.Select(p => p.GetComponentInChildren<SpawnPickupOnStart>()).First(s => s != null && s.prefabToSpawn.GetComponentInChildren(effect) != null).prefabToSpawn;
		return (GameObject)UnityEngine.Object.Instantiate(prefab, player.position + player.transform.forward * 20f, Quaternion.identity);
	}

	[Fact]
	public void FlyingThroughAnEnergyPickupAddsEnergyAndThroughAShieldPickupPutsTheShieldOn()
	{
		RoadTraveller player = StartLevel();
		Play.Frames(10);
		player.energyControl.useEnergy(50f);

		// Still on the Start segment, which has no pickups of its own.
		GameObject energy = PickupAhead(player, typeof(PickupEffect_Energy));
		Play.Frames(30);
		Assert.True(energy == null);
		Assert.Equal(0.65f, player.energyControl.energyPercentage, 3);

		Assert.False(player.shieldControl.shieldActive);
		GameObject shield = PickupAhead(player, typeof(PickupEffect_SelsarexShield));
		Play.Frames(30);
		Assert.True(shield == null);
		Assert.True(player.shieldControl.shieldActive);
		Assert.Equal(Segment.Type.Start, player.currentSegment.type);
	}

	[Fact]
	public void APickupTouchedFromBehindStaysAndIsCaughtWhenFlownThroughLater()
	{
		RoadTraveller player = StartLevel();
		Play.Frames(10);
		GameObject energy = PickupAhead(player, typeof(PickupEffect_Energy));
		for (int i = 0; i < 3; i++) { energy.transform.position = player.transform.position - player.transform.forward * 3f; Play.Frames(1); }
		Assert.True(energy != null);
		energy.transform.position = player.transform.position + player.transform.forward * 20f;
		Play.Frames(30);
		Assert.True(energy == null);
	}

	[Fact]
	public void TheCityIntroPlaysAndHandsOverToTheRaceAndASkipInTheTakeOffSlowDownLeavesFullSpeed()
	{
		EngineLoop.BuildScene(Scenes.LevelCity);
		CityIntroCutscenePhase intro = (CityIntroCutscenePhase)UnityEngine.Object.FindObjectOfType(typeof(CityIntroCutscenePhase));
		Game game = (Game)UnityEngine.Object.FindObjectOfType(typeof(Game));
		Play.RunUntil(() => intro.running, Wait);
		Assert.True(intro.cut.playing);
		Assert.False(game.running);

		// The take-off shot slows time down; Space there skips the rest.
		Play.RunUntil(() => Time.timeScale < 1f, Wait);
		Assert.True(intro.cut.playing);
		Play.Press(KeyCode.Space);
		Play.RunUntil(() => game.running, Wait);
		Assert.False(intro.cut.playing);
		Play.RunUntil(() => PlayerSpawner.Instance.instance != null, Wait);
		Play.Frames(120);
		Assert.Equal(1f, Time.timeScale);
	}

	/// <summary>A copy of the level's own obstacle with that tag, put on the player's path a little ahead.</summary>
	static GameObject ObstacleAhead(RoadTraveller player, string tag)
	{
		GameObject prefab = Hierarchy.GetComponentWithTag<SegmentPool>().areas.SelectMany(a => a.prefabs)
			.SelectMany(p => p.GetComponentsInChildren<BoxCollider>()).First(c => c.tag == tag).gameObject;
		return (GameObject)UnityEngine.Object.Instantiate(prefab, player.position + player.transform.forward * 30f, player.transform.rotation);
	}

	static float Shake()
	{
		CameraShaker shaker = (CameraShaker)UnityEngine.Object.FindObjectOfType(typeof(CameraShaker));
		return (float)typeof(CameraShaker).GetField("shakeMagnitude", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(shaker);
	}

	[Fact]
	public void ABuildingCostsEnergyAndSteeringInsideAndOnLeavingSteeringReturnsSpeedDropsAndTheCameraShakesButAShieldKeepsAll()
	{
		EngineLoop.BuildScene(Scenes.LevelCity);
		CityIntroCutscenePhase intro = (CityIntroCutscenePhase)UnityEngine.Object.FindObjectOfType(typeof(CityIntroCutscenePhase));
		Play.RunUntil(() => intro.running, Wait);
		Play.Press(KeyCode.Space);
		Play.RunUntil(() => PlayerSpawner.Instance.instance != null && PlayerSpawner.Instance.instance.forward_speed == RoadTraveller.DEFAULT_SPEED, Wait);
		RoadTraveller player = PlayerSpawner.Instance.instance;
		Play.Frames(60);

		ObstacleAhead(player, "BuildingCollider");
		Play.RunUntil(() => player.inputLost, 1);
		Assert.Equal(0.75f, player.energyControl.energyPercentage, 3);
		Assert.Equal(0f, Shake());
		Play.RunUntil(() => !player.inputLost, 1);
		Play.Frames(1);
		Assert.NotEqual(0f, Shake());
		Play.Frames(4);
		Assert.True(player.forward_speed < RoadTraveller.DEFAULT_SPEED - 10f);

		// Under a shield: no energy, steering or speed lost, and no shake.
		PickupAhead(player, typeof(PickupEffect_SelsarexShield));
		Play.RunUntil(() => player.shieldControl.shieldActive && player.forward_speed == RoadTraveller.DEFAULT_SPEED && Shake() == 0f, 3);
		float energy = player.energyControl.energyPercentage;	// the road's own energy pickups may add to it
		ObstacleAhead(player, "BuildingCollider");
		bool lost = false;
		for (int i = 0; i < 60; i++) { Play.Frames(1); lost |= player.inputLost || Shake() != 0f || player.energyControl.energyPercentage < energy; }
		Assert.False(lost);
		Assert.Equal(RoadTraveller.DEFAULT_SPEED, player.forward_speed);
	}

	// ---- pause, through the host's menu (the shipped site read from disk) and city level

	[Fact]
	public void PauseStopsTimeAndThePlayerAndContinueResumes()
	{
		EngineLoop.RegisterLevel("Menu", Scenes.Menu);
		EngineLoop.RegisterLevel("GameCity", Scenes.LevelCity);
		ScreenManager manager = Play.OpenMainMenu();
		Play.Click("menu-load-level-button", 2);
		Play.RunUntil(() => manager.currentScreen is LoadingScreen, Wait);
		Play.Frames(60);
		Play.Click("loading-ready-to-play-button", 2);
		Play.RunUntil(() => manager.currentScreen is GameScreen, Wait);
		Play.Press(KeyCode.Space);	// skips the city intro
		Play.RunUntil(() => PlayerSpawner.Instance != null && PlayerSpawner.Instance.instance != null && PlayerSpawner.Instance.instance.distanceFlown > 100f, Wait);
		RoadTraveller player = PlayerSpawner.Instance.instance;

		Play.Press(KeyCode.P);
		Assert.IsType<PauseScreen>(manager.currentScreen);
		Assert.True(Game.Paused);
		Assert.Equal(0f, Time.timeScale);
		Assert.False(player.GetComponent<PlayerInput>().enabled);
		float distance = player.distanceFlown, clock = TravelData.TRAVEL_TIME;
		Play.Frames(60);
		Assert.Equal(distance, player.distanceFlown);
		Assert.Equal(clock, TravelData.TRAVEL_TIME);
		Assert.Contains(GUI.drawn, d => d.text == "CONTINUE PLAYING");

		Play.Click("pause-continue", 2);
		Play.Frames(5);
		Assert.IsType<GameScreen>(manager.currentScreen);
		Assert.False(Game.Paused);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(player.GetComponent<PlayerInput>().enabled);
		Play.Frames(30);
		Assert.True(player.distanceFlown > distance);
	}

	[Fact]
	public void TheGameScreenOpensWithNoStageSet()
	{
		ScreenManager manager = Play.StartMenu(new Uri(System.IO.Path.Combine(Play.Site(), "index.html")).AbsoluteUri + "?language=en-us");
		GameScreen game = (GameScreen)UnityEngine.Object.FindObjectOfType(typeof(GameScreen));
		GameStages.currentStage = null;
		manager.ActivateScreen(game);
		Play.RunUntil(() => manager.currentScreen == game, Wait);
		Play.Frames(2);
		Assert.DoesNotContain(EngineLoop.log, l => l.Contains("NullReferenceException"));
	}
}
