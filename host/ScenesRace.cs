// The race levels as the engine loads them, additively over the menu: the level phases, the road (segment
// areas whose segment prefabs hold baked curves and pickup spawn points), the player prefab with what its
// scripts look up, the camera system, the finish and the HUD; bosses, powers and the city intro come from
// ScenesBoss.cs. Art is blank, as in Scenes.cs.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static partial class Scenes
{
	// The level's pickup prefabs, made before its segments, which spawn them.
	static GameObject energyPickup, shieldPickup, superPickup;

	/// <summary>
	/// The city: downtown avenues, over a bridge to the harbour front (the chopper's, coming on) or the docks
	/// (the chopper's, swinging out to the side), and back; it opens with the intro. Buildings stand on the
	/// right of the avenues and piers.
	/// </summary>
	public static void LevelCity()
	{
		Pickups();
		Level(
			Area("Downtown", 4, 8, new[] { "Harbour", "Docks" }, Bend("Bridge", 500, 0, 30, null),
				Straight("Start", Segment.Type.Start, 400, 0, null),
				Obstacle(Straight("Avenue", Segment.Type.Road, 400, 0, energyPickup), "Building", "BuildingCollider"),
				Bend("Corner", 350, 30, 0, shieldPickup),
				Bend("CornerLeft", 350, -30, 0, energyPickup),
				Bend("Overpass", 400, 0, 25, null),
				Bend("Underpass", 400, 0, -25, null),
				Straight("FinishAvenue", Segment.Type.End, 500, 0, null)),
			Boss(Area("Harbour", 3, 6, new[] { "Downtown" }, null,
				Obstacle(Straight("Pier", Segment.Type.Road, 450, 0, energyPickup), "Building", "BuildingCollider"),
				Bend("Quay", 400, 20, 0, superPickup),
				Bend("QuayLeft", 400, -20, 0, shieldPickup),
				Straight("FinishPier", Segment.Type.End, 500, 0, null)), SegmentArea.BossType.ChopperForwards),
			Boss(Area("Docks", 3, 5, new[] { "Downtown" }, null,
				Straight("Wharf", Segment.Type.Road, 450, 0, energyPickup),
				Bend("Basin", 400, -25, 0, shieldPickup),
				Straight("FinishWharf", Segment.Type.End, 500, 0, null)), SegmentArea.BossType.ChopperSideways));
		CityIntro();
	}

	/// <summary>The canyon: a river bed between walls and a high plateau (a dropship's); rocks stand on the right of the gorge and the mesa.</summary>
	public static void LevelCanyon()
	{
		Pickups();
		Level(
			Area("RiverBed", 4, 7, new[] { "Plateau" }, Bend("Climb", 500, 0, 60, null),
				Straight("Start", Segment.Type.Start, 400, 0, null),
				Bend("Meander", 400, 35, 0, energyPickup),
				Bend("MeanderLeft", 400, -35, 0, shieldPickup),
				Obstacle(Straight("Gorge", Segment.Type.Road, 350, 0, energyPickup), "Rock", "Rock"),
				Straight("FinishGorge", Segment.Type.End, 500, 0, null)),
			Boss(Area("Plateau", 3, 6, new[] { "RiverBed" }, Bend("Descent", 500, 0, -60, null),
				Obstacle(Straight("Mesa", Segment.Type.Road, 500, 0, superPickup), "Rock", "Rock"),
				Bend("Ridge", 450, 25, 10, energyPickup),
				Straight("FinishMesa", Segment.Type.End, 500, 0, null)), SegmentArea.BossType.DropshipB));
	}

	/// <summary>Space: an orbit lane and an asteroid field (a dropship's); a steel girder crosses the right of the gap.</summary>
	public static void LevelSpace()
	{
		Pickups();
		Level(
			Area("Orbit", 4, 8, new[] { "Asteroids" }, null,
				Straight("Start", Segment.Type.Start, 400, 0, null),
				Bend("Arc", 450, 25, 0, energyPickup),
				Bend("Dive", 450, 0, -30, shieldPickup),
				Bend("Rise", 450, 0, 30, energyPickup),
				Straight("FinishLane", Segment.Type.End, 500, 0, null)),
			Boss(Area("Asteroids", 3, 6, new[] { "Orbit" }, null,
				Bend("Slalom", 400, -30, 0, energyPickup),
				Bend("SlalomRight", 400, 30, 0, superPickup),
				Obstacle(Straight("Gap", Segment.Type.Road, 350, 0, shieldPickup), "Girder", "Steel"),
				Straight("FinishGap", Segment.Type.End, 500, 0, null)), SegmentArea.BossType.DropshipA));
	}

	/// <summary>The debug stage ("Game"): one area of straights and bends.</summary>
	public static void LevelDebug()
	{
		Pickups();
		Level(
			Area("Test", 5, 5, new string[0], null,
				Straight("Start", Segment.Type.Start, 400, 0, null),
				Straight("Straight", Segment.Type.Road, 400, 0, energyPickup),
				Bend("Bend", 400, 30, 0, shieldPickup),
				Straight("Finish", Segment.Type.End, 500, 0, null)));
	}

	// ---- the level

	/// <summary>The level's pickup prefabs, made first, since the areas' segments spawn them.</summary>
	static void Pickups()
	{
		energyPickup = Pickup("Pickup_Energy", typeof(PickupEffect_Energy));
		shieldPickup = Pickup("Pickup_Selsarex", typeof(PickupEffect_SelsarexShield));
		superPickup = Pickup("Pickup_Super", typeof(PickupEffect_SuperSomething));
	}

	/// <summary>One level scene around its segment areas (the first holds the Start segment).</summary>
	static void Level(params SegmentArea[] areas)
	{
		Resources.Register("font-steel-style", Style("font-steel-style"));

		SegmentPool pool = Add<SegmentPool>("SegmentPool", true);
		pool.areas = areas;

		RaceController race = Add<RaceController>("RaceController", true);
		PlayerSpawner spawner = new GameObject("PlayerSpawner").AddComponent<PlayerSpawner>();
		race.spawner = spawner;

		RoadManager road = Add<RoadManager>("RoadManager", true);
		road.beginType = Segment.Type.Start;
		road.pool = pool;
		road.playerSpawner = spawner;

		CameraControl cameras = CameraSystem(spawner);
		spawner.prefab = Player();

		FinishFlag finish = new GameObject("FinishFlag").AddComponent<FinishFlag>();
		finish.controller = race;
		finish.spawner = spawner;
		finish.flag = new GameObject("Flag");
		EngineLoop.Prefab(finish.flag);

		GameObject sun = new GameObject("Sun");
		sun.tag = "Flare";
		sun.AddComponent<LensFlare>();
		sun.AddComponent<Light>();

		// The level phases: wait for the level's initialization (it has no initializers, so it is ready at
		// once), then the race. Game comes first in the scene: its own start must be over before
		// WaitForLevelInit activates it, or it would activate twice.
		Game game = Phase<Game>("Game");
		game.road = road;
		game.spawner = spawner;
		LevelInitialization init = new GameObject("LevelInitialization").AddComponent<LevelInitialization>();
		init.initializers = new List<Initializer>();
		WaitForLevelInit wait = Phase<WaitForLevelInit>("WaitForLevelInit");
		wait.levelInit = init;
		wait._running = true;
		wait.unlocks.Add(game);

		GameObject hud = new GameObject("HUD");
		BoostBar boost = Blank(hud.AddComponent<BoostBar>());
		boost.playerSpawner = spawner;
		boost.boostMat = new Material(Shader.Find("boostMat"));
		RaceProgressGUI progress = Blank(hud.AddComponent<RaceProgressGUI>());
		progress.controller = race;
		progress.progressRaceMat = new Material(Shader.Find("progressRaceMat"));
		SpecialPowersGUI specials = Blank(hud.AddComponent<SpecialPowersGUI>());
		specials.spawner = spawner;
		Ghost(spawner, hud);

		Powers(cameras, spawner.prefab, areas);
		// Obstacle and Powers put children on the segment prefabs: they are part of the prefabs too.
		foreach (SegmentArea area in areas) foreach (GameObject prefab in area.prefabs) EngineLoop.Prefab(prefab);
	}

	static T Phase<T>(string name) where T : LevelPhase
	{
		T phase = new GameObject(name).AddComponent<T>();
		phase.unlocks = new List<LevelPhase>();
		phase.deactivates = new List<LevelPhase>();
		phase.unlockOnFailure = new List<LevelPhase>();
		return phase;
	}

	/// <summary>The camera system: the chase camera on layer 0, the close-up and two zoom scripts for CamSwitcher, the shakers.</summary>
	static CameraControl CameraSystem(PlayerSpawner spawner)
	{
		GameObject system = new GameObject("CameraSystem");
		system.tag = "CameraSystem";
		GameObject cameraObject = new GameObject("Main Camera");
		cameraObject.tag = "MainCamera";
		cameraObject.transform.parent = system.transform;
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.farClipPlane = 2000f;
		cameraObject.AddComponent<AudioListener>();

		CameraControl control = system.AddComponent<CameraControl>();
		control.mainCamera = camera;
		CameraFollowPlayer follow = system.AddComponent<CameraFollowPlayer>();
		follow.spawner = spawner;
		follow.offset = new Vector3(0f, 3f, -12f);
		control.mainScript = follow;
		control.defaultAdditiveScript = system.AddComponent<BoostShaker>();
		system.AddComponent<CameraShaker>();
		system.AddComponent<CameraCloseUp>();
		system.AddComponent<CameraZoomToObject>();
		system.AddComponent<CameraZoomToObject>();
		return control;
	}

	// ---- the player

	/// <summary>The player prefab: traveller, input, energy, shield, collider, effects, sounds, finish camera, travel recording.</summary>
	static GameObject Player()
	{
		GameObject go = new GameObject("Player");
		go.tag = "Player";
		Transform t = go.transform;

		RoadTraveller traveller = go.AddComponent<RoadTraveller>();
		PlayerInput input = go.AddComponent<PlayerInput>();
		input.traveller = traveller;
		input.boostStartAudio = Source(t, "BoostStart");
		input.boostDeniedAudio = Audio("boost-denied", Channel.Identifier.SFX);
		input.audioPlayer = Child(t, "Voice").AddComponent<AudioPlayer>();
		input.boostFX = new[] { Child(t, "BoostFX").AddComponent<ParticleSystem>() };
		go.AddComponent<PlayerSpeed>().targetPoint = t;

		traveller.playerAnimation = Child(t, "Model").AddComponent<Animation>();
		PlayerCamRotation rotation = go.AddComponent<PlayerCamRotation>();
		rotation.playerInput = input;
		traveller.playerCamRotation = rotation;
		traveller.camSwitcher = go.AddComponent<CamSwitcher>();
		traveller.energyControl = go.AddComponent<EnergyControl>();
		traveller.windNormal = Source(t, "WindNormal");
		traveller.windBoost = Source(t, "WindBoost");

		ShieldControl shield = go.AddComponent<ShieldControl>();
		shield.shieldOb = Child(t, "Shield");
		shield.shieldOb.AddComponent<Light>();
		shield.shieldRenderers = new Renderer[] { shield.shieldOb.AddComponent<MeshRenderer>() };
		traveller.shieldControl = shield;

		TravelData travel = go.AddComponent<TravelData>();
		travel.target = go;
		traveller.travelData = travel;

		// The body: a box the triggers (pickups, buildings, missiles) overlap.
		BoxCollider body = go.AddComponent<BoxCollider>();
		body.size = new Vector3(2f, 2f, 6f);
		PlayerCollider collider = go.AddComponent<PlayerCollider>();
		collider.traveller = traveller;
		collider.crashPlayer = Child(t, "Crash").AddComponent<AudioPlayer>();
		collider.crashSoundsBuildingIn.Add(Audio("crash-building-in", Channel.Identifier.SFX));
		collider.crashSoundsBuildingOut.Add(Audio("crash-building-out", Channel.Identifier.SFX));
		collider.crashSoundsSteelIn.Add(Audio("crash-steel-in", Channel.Identifier.SFX));
		collider.crashSoundsSteelOut.Add(Audio("crash-steel-out", Channel.Identifier.SFX));
		traveller.playerCollider = collider;

		// The crash effects are named "...FX": the host's log names each one that appears.
		ImpactEffectSpawner effects = go.AddComponent<ImpactEffectSpawner>();
		effects.effect = Effect("ImpactFX");
		effects.impactBuildingFX = Effect("BuildingImpactFX");
		effects.exitBuildingFX = Effect("BuildingExitFX");
		effects.impactSteel = Effect("SteelImpactFX");
		effects.insideEffect = Effect("Inside");
		effects.buildingExplosion = Effect("BuildingExplosion");
		effects.impactExplosionFX = effects.explosionFX = effects.smokeTrail = Effect("MissileHit");
		effects.traveller = traveller;
		effects.impactEffectLocation = t;
		collider.effectSpawner = effects;

		// Pickups home in on a point just behind the hero, so one met in front is always ahead of it.
		PickupTarget pickupTarget = go.AddComponent<PickupTarget>();
		pickupTarget.target = Child(t, "PickupTarget").transform;
		pickupTarget.target.localPosition = new Vector3(0f, 0f, -2f);

		GroundScratchEffect scratch = Child(t, "Scratch").AddComponent<GroundScratchEffect>();
		scratch.waterSpray = scratch.waterSprayCanyon = Effect("WaterSpray");
		go.AddComponent<SurfaceScratcher>().fx = scratch;

		go.AddComponent<FinishRaceSequence>().cameraScript = go.AddComponent<CameraFlyBehindPlayerAfterTheLatterHasFinished>();

		EngineLoop.Prefab(go);
		return go;
	}

	static GameObject Child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	static AudioSource Source(Transform parent, string name)
	{
		AudioSource source = Child(parent, name).AddComponent<AudioSource>();
		source.clip = new AudioClip(name, 2f);
		return source;
	}

	/// <summary>An effect prefab: particles that move forward (ImpactEffectSpawner sets their speed).</summary>
	static GameObject Effect(string name)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<ParticleSystem>();
		go.AddComponent<SimpleMoveForward>();
		EngineLoop.Prefab(go);
		return go;
	}

	static GameObject Pickup(string name, System.Type effect)
	{
		GameObject go = new GameObject(name);
		go.tag = "Pickup";
		SphereCollider sphere = go.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		sphere.radius = 2f;
		go.AddComponent<PickupCatch>().pickupSound = Audio(name, Channel.Identifier.SFX);
		Child(go.transform, "Effect").AddComponent(effect);
		EngineLoop.Prefab(go);
		return go;
	}

	// ---- the road

	/// <summary>A segment area: its prefabs, how many segments it lasts, and where it leads (through a connecting segment).</summary>
	static SegmentArea Area(string name, int minDuration, int maxDuration, string[] next, GameObject connectingSegment, params GameObject[] prefabs)
	{
		return new SegmentArea {
			name = name,
			minDuration = minDuration,
			maxDuration = maxDuration,
			prefabs = prefabs,
			connections = System.Array.ConvertAll(next, area => new SegmentAreaConnection { area = area, segment = connectingSegment }),
		};
	}

	static GameObject Straight(string name, Segment.Type type, float length, float rise, GameObject pickup)
	{
		return SegmentPrefab(name, type, Points(length, 0f, rise), pickup);
	}

	/// <summary>A road segment turning by yaw degrees (right positive) or climbing by rise units, ending level.</summary>
	static GameObject Bend(string name, float length, float yaw, float rise, GameObject pickup)
	{
		return SegmentPrefab(name, Segment.Type.Road, Points(length, yaw, rise), pickup);
	}

	/// <summary>Two control points: a circular arc of the given yaw (a straight line for 0), raised by rise.</summary>
	static List<CurveControlPoint> Points(float length, float yaw, float rise)
	{
		float a = yaw * Mathf.Deg2Rad;
		Vector3 end = new Vector3(0f, rise, length);
		float handle = length / 3f;
		if (a != 0f)
		{
			float r = length / Mathf.Abs(a);
			end = new Vector3(Mathf.Sign(a) * r * (1f - System.MathF.Cos(a)), rise, r * System.MathF.Sin(Mathf.Abs(a)));
			handle = 4f / 3f * System.MathF.Tan(Mathf.Abs(a) / 4f) * r;
		}
		CurveControlPoint from = new CurveControlPoint(Vector3.zero, Vector3.forward) { ctrlIn = handle, ctrlOut = handle };
		CurveControlPoint to = new CurveControlPoint(end, new Vector3(System.MathF.Sin(a), 0f, System.MathF.Cos(a))) { ctrlIn = handle, ctrlOut = handle };
		return new List<CurveControlPoint> { from, to };
	}

	/// <summary>
	/// A segment prefab: its CurveObject's points baked to the CurveCache as the editor bakes them (the game
	/// reads the cache), and a pickup spawn point halfway along.
	/// </summary>
	static GameObject SegmentPrefab(string name, Segment.Type type, List<CurveControlPoint> points, GameObject pickup)
	{
		GameObject go = new GameObject(name);
		CurveObject curveObject = go.AddComponent<CurveObject>();
		curveObject.points = points;
		CompoundedCurve curve = (CompoundedCurve)curveObject.curve;
		curveObject.cache = go.AddComponent<CurveCache>();
		curveObject.cache.CacheCurve(curve);
		curveObject.MarkDirty();

		Segment segment = go.AddComponent<Segment>();
		segment.type = type;
		segment.connectedTypes = type == Segment.Type.End ? new[] { Segment.Type.End } : new[] { Segment.Type.Road };
		segment.width = 30f;
		segment.height = 16f;
		segment.curveObject = curveObject;

		if (pickup != null)
		{
			SpawnPickupOnStart spawn = Child(go.transform, "PickupSpawn").AddComponent<SpawnPickupOnStart>();
			spawn.prefabToSpawn = pickup;
			spawn.transform.localPosition = curve.Evaluate(0.5f);
		}
		EngineLoop.Prefab(go);
		return go;
	}

	/// <summary>
	/// An obstacle trigger halfway along the segment, on the right at the edge of the steering range (the
	/// player flies up to half the road's width, 15, from its middle): steering right runs into it. Its box is
	/// narrow and short enough that its world box misses the middle and the left however the road turns.
	/// </summary>
	static GameObject Obstacle(GameObject segment, string name, string tag)
	{
		Curve curve = segment.GetComponent<Segment>().curveObject.curve;
		GameObject go = Child(segment.transform, name);
		go.tag = tag;
		go.transform.localPosition = curve.Evaluate(0.5f) + Vector3.Cross(Vector3.up, curve.Derivative(0.5f).normalized) * 17f;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(4f, 40f, 20f);
		return segment;
	}

	// ---- the host's look at the race

	/// <summary>One line of race state: player distance, speed, steering, energy (and the boost bar), shield, clock, progress, road.</summary>
	public static void RaceState(TextWriter output)
	{
		PlayerSpawner spawner = PlayerSpawner.Instance;
		RoadTraveller player = spawner != null ? spawner.instance : null;
		if (player == null) { output.WriteLine("no player"); return; }
		RaceController race = Hierarchy.GetComponentWithTag<RaceController>();
		BoostBar bar = Object.FindObjectOfType(typeof(BoostBar)) as BoostBar;
		object shown = bar != null ? typeof(BoostBar).GetField("_boostPerc", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(bar) : null;
		RoadManager road = Hierarchy.GetComponentWithTag<RoadManager>();
		List<string> chain = new List<string>();
		for (Segment s = road.firstSeg; s != null; s = s.connectedSegment) chain.Add(s.name.Replace("(Clone)", "") + (s == player.currentSegment ? "*" : ""));
		Vector3 p = player.position;
		output.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
			"distance={0:0.0} speed={1:0.0} pos=({2:0.0},{3:0.0},{4:0.0}) steer=({5:0.00},{6:0.00}) steeringLost={16} energy={7:0.0} boostbar={8:0.00} boosting={9} shield={10} time={11:0.00} progress={12:0.000} timeScale={13} seed={14} road={15}",
			player.distanceFlown, player.forward_speed, p.x, p.y, p.z, player.xInput, player.yInput,
			player.energyControl.energyPercentage * 100f, shown, player.boosting, player.shieldControl.shieldActive,
			TravelData.TRAVEL_TIME, race.progress, Time.timeScale, SegmentPool.mySpecialRandomSeed, string.Join(" ", chain), player.inputLost));
	}

	/// <summary>
	/// The first segments a copy of the level's pool hands out for seed, chained as RoadManager chains them
	/// (Start, then each segment's connected types); the race's own pool and random stay as they were.
	/// </summary>
	public static void RoadForSeed(TextWriter output, int seed, int count)
	{
		SegmentPool pool = Hierarchy.GetComponentWithTag<SegmentPool>("SegmentPool");
		if (pool == null) { output.WriteLine("no level"); return; }
		System.Random random = SegmentPool.mySpecialRandom;
		int randomSeed = SegmentPool.mySpecialRandomSeed;
		SegmentPool copy = ((GameObject)Object.Instantiate(pool.gameObject)).GetComponent<SegmentPool>();
		copy.Initialize(seed);
		List<string> names = new List<string>();
		for (Segment s = copy.GetSegment(Segment.Type.Start); s != null; )
		{
			names.Add(s.name.Replace("(Clone)", ""));
			Segment.Type[] next = s.connectedTypes;
			Object.DestroyImmediate(s.gameObject);
			s = names.Count < count ? copy.GetSegment(next) : null;
		}
		Object.DestroyImmediate(copy.gameObject);
		SegmentPool.mySpecialRandom = random;
		SegmentPool.mySpecialRandomSeed = randomSeed;
		output.WriteLine("seed " + seed + ": " + string.Join(" ", names));
	}
}
