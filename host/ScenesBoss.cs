// The level scenes' bosses, special powers, camera effects, music, city intro and finish camera, as the
// scenes hold them; the level builders in ScenesRace.cs call Boss, Powers and CityIntro. HostLog writes what
// they do to the log ("[host] ..."). Art is blank, as in Scenes.cs.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The sound effects below all go on the SFX channel; only the level music uses the MUSIC
	/// channel.
	/// </summary>
	const Channel.Identifier SFX = Channel.Identifier.SFX;

	// ---- bosses

	/// <summary>Gives the area its boss and puts that boss (the chopper, one for all its areas, or a dropship) into the scene.</summary>
	static SegmentArea Boss(SegmentArea area, SegmentArea.BossType type)
	{
		// The area is returned so a level builder can wrap an area in this call inline.
		area.bossType = type;
		// Both chopper types share a single chopper, so a second chopper area finds the first one
		// and builds nothing. Any other boss type builds a new dropship on each call: DropshipA
		// gives Dropship_A, and every other value gives Dropship_B.
		if (type == SegmentArea.BossType.ChopperForwards || type == SegmentArea.BossType.ChopperSideways)
		{
			if (Object.FindObjectOfType(typeof(Chopper)) == null) Chopper();
		}
		else Dropship(type == SegmentArea.BossType.DropshipA);
		return area;
	}

	static void Chopper()
	{
		GameObject root = new GameObject("Chopper");
		Transform t = root.transform;
		Chopper chopper = root.AddComponent<Chopper>();
		// The missile is a registered prefab that the chopper fires from its two launchers, 3
		// units to each side.
		chopper.missilePrefab = Missile();
		chopper.launcher1 = Place(t, "Launcher1", new Vector3(-3f, -1f, 2f));
		chopper.launcher2 = Place(t, "Launcher2", new Vector3(3f, -1f, 2f));
		// The cutscene's zoom cameras sit on these and look at their parent, the chopper.
		chopper.viewFromStraight = Place(t, "ViewFromStraight", new Vector3(0f, 3f, 30f));
		chopper.viewFrom = Place(t, "ViewFrom", new Vector3(25f, 6f, 15f));
		chopper.RotorPlayer = Child(t, "Rotor").AddComponent<AudioPlayer>();
		chopper.RotorAudio = Audio("chopper-rotor", SFX);
		chopper.slowChopper = Audio("chopper-slow", SFX);
		chopper.panStartSound = Audio("pan-start", SFX);
		chopper.panEndSound = Audio("pan-end", SFX);
		// ChopperBank gets the root and an empty Graphic child at the chopper's origin.
		ChopperBank bank = root.AddComponent<ChopperBank>();
		bank.chopperRoot = t;
		bank.graphic = Place(t, "Graphic", Vector3.zero);

		// After its cutscene it closes in on the player, or swings out to the side (the chopper faces the player).
		ChopperMoveTowardTarget forward = root.AddComponent<ChopperMoveTowardTarget>();
		forward.chopper = chopper;
		// Both target spots are children of the chopper root, so their coordinates are offsets
		// from the chopper: 150 ahead and 20 up, or 120 to the side.
		forward.targetPosition = Place(t, "ForwardSpot", new Vector3(0f, 20f, 150f));
		ChopperMoveToSide side = root.AddComponent<ChopperMoveToSide>();
		side.chopper = chopper;
		side.targetPosition = Place(t, "SideSpot", new Vector3(120f, 10f, 60f));
		chopper.forwardBehaviour = forward;
		chopper.sideBehaviour = side;
	}

	static GameObject Missile()
	{
		GameObject go = new GameObject("Missile");
		// The "Missile" tag is what HostHitLog checks to log a hit, and it keeps the shot out of
		// its obstacle test.
		go.tag = "Missile";
		// A 3-unit trigger box gives the collider that trigger contacts need.
		Trigger(go, 3f);
		Missile missile = go.AddComponent<Missile>();
		missile.maxRotation = 0f;
		missile.missileTrailFX = Child(go.transform, "Trail");
		missile.missileTrailFX.AddComponent<ParticleSystem>();
		missile.missileExplodeFX = Effect("MissileDetonation");
		missile.missilePlayer = go.AddComponent<AudioPlayer>();
		missile.floatAudio = Audio("missile-float", SFX);
		// It flies straight at first (no steering of its own) and homes in on the player half a second after
		// launch; it explodes once past the player.
		go.AddComponent<Homing>().activateAfter = 0.5f;
		go.AddComponent<DetonateWhenPastTarget>();
		MissileExplode explode = go.AddComponent<MissileExplode>();
		explode.missileTrailFX = missile.missileTrailFX;
		// The explosion is its own prefab, holding two explosion sounds and a player for them;
		// MissileExplode references it.
		GameObject explosion = new GameObject("MissileExplosion");
		MissileExplosion sounds = explosion.AddComponent<MissileExplosion>();
		sounds.explodeAudio = new List<AudioAsset> { Audio("explosion-1", SFX), Audio("explosion-2", SFX) };
		sounds.explodePlayer = explosion.AddComponent<AudioPlayer>();
		EngineLoop.Prefab(explosion);
		explode.explosionPrefab = explosion;
		// The missile is registered only after all its components and the explosion prefab are
		// attached.
		EngineLoop.Prefab(go);
		return go;
	}

	static void Dropship(bool a)
	{
		GameObject root = new GameObject(a ? "Dropship_A" : "Dropship_B");
		// The cast lets both dropship kinds share the DropshipBase fields set below.
		DropshipBase ship = a ? (DropshipBase)root.AddComponent<Dropship_A>() : root.AddComponent<Dropship_B>();
		GameObject bullet = new GameObject("Bullet");
		// The bullet carries the same "Missile" tag as the chopper's missile, so a hit from it is
		// logged the same way.
		bullet.tag = "Missile";
		Trigger(bullet, 2f);
		// HostLog logs each Projectile once when it appears and follows its impact.
		bullet.AddComponent<Projectile>().projectileSpeed = 400f;
		bullet.AddComponent<ProjectileExplode>().explosionPrefab = Effect("BulletHit");
		EngineLoop.Prefab(bullet);
		ship.projectilePrefab = bullet;
		ship.weaponMuzzle = Place(root.transform, "Muzzle", new Vector3(0f, -2f, 6f));
		ship.flybyPlayer = Child(root.transform, "Flyby").AddComponent<AudioPlayer>();
		ship.flybyAudio = Audio("dropship-flyby", SFX);
		ship.shootSound = Audio("dropship-shot", SFX);
		ship.panStartSound = Audio("pan-start", SFX);
		ship.panEndSound = Audio("pan-end", SFX);
	}

	// ---- special powers, music and the finish camera

	/// <summary>
	/// What the level's powers and bosses need besides the race: heat vision and x-ray camera effects, the
	/// player's heat vision eyes and missile target limb, props that heat vision breaks and x-ray reveals on the
	/// road pieces, the level music, the finish camera and the host's log.
	/// </summary>
	static void Powers(CameraControl cameras, GameObject player, SegmentArea[] areas)
	{
		GameObject cam = cameras.mainCamera.gameObject;
		// This vignette is the one heat vision drives; it is also in the list of effects enabled
		// on activation.
		MappedVignetting vignette = ImageEffect<MappedVignetting>(cam);
		HeatVisionCameraEffects heatEffects = cameras.gameObject.AddComponent<HeatVisionCameraEffects>();
		heatEffects.heatVisionVignette = vignette;
		heatEffects.enableWhenActivated = new List<MonoBehaviour> { vignette, ImageEffect<EdgeDetectCombine>(cam) };

		// X-ray swaps the normal look for mesh edge lines and muffles the sound.
		XRayMode xray = cam.AddComponent<XRayMode>();
		// The edge lines start disabled. HostLog reads xrayScripts[0].enabled as whether the x-ray
		// look is on, so this order of list entries matters.
		EdgeDetectMeshLines lines = cam.AddComponent<EdgeDetectMeshLines>();
		lines.enabled = false;
		// ImageEffect adds a new component on every call, so this is a second MappedVignetting,
		// separate from the heat vision one.
		xray.normalScripts = new List<Behaviour> { ImageEffect<MappedVignetting>(cam) };
		xray.xrayScripts = new List<Behaviour> { lines };
		xray.lowPass = cam.AddComponent<AudioLowPassFilter>();
		// The low-pass filter also starts off; HostLog reports its state with the x-ray look.
		xray.lowPass.enabled = false;
		xray.heartbeat = Audio("xray-heartbeat", SFX);
		xray.effectIn = Audio("xray-in", SFX);
		xray.effectOut = Audio("xray-out", SFX);
		xray.heartbeatPlayer = Child(cam.transform, "Heartbeat").AddComponent<AudioPlayer>();

		Transform p = player.transform;
		player.AddComponent<LimbLookup>();
		// The Target child sits at the player's origin, and the eyes sit 1 up and 1 ahead.
		Place(p, "Target", Vector3.zero);
		Transform eyes = Place(p, "Eyes", new Vector3(0f, 1f, 1f));
		HeatVision heat = eyes.gameObject.AddComponent<HeatVision>();
		heat.origin = eyes;
		GameObject beam = new GameObject("HeatVisionBeam");
		beam.AddComponent<LineRenderer>().material = new Material(Shader.Find("HeatVisionBeam"));
		beam.AddComponent<ParticleBeam>();
		EngineLoop.Prefab(beam);
		heat.shotPrefab = beam;
		heat.explosionPrefab = Effect("TargetExplosion");
		heat.pickupToSpawn = energyPickup;
		heat.shotSound = Audio("heat-shot", SFX);
		heat.shotPlayer = eyes.gameObject.AddComponent<AudioPlayer>();
		heat.heartbeat = Audio("heat-heartbeat", SFX);
		heat.effectIn = Audio("heat-in", SFX);
		heat.effectOut = Audio("heat-out", SFX);
		heat.heartbeatPlayer = Child(eyes, "Heartbeat").AddComponent<AudioPlayer>();
		// The player is registered as a prefab only after its eyes, beam prefab and sounds are
		// attached.
		EngineLoop.Prefab(player);

		GameObject broken = new GameObject("WatchtowerBroken");
		broken.AddComponent<Destruction>();
		// Three chunks are stacked 6 units apart, at heights 0, 6 and 12, each with a Rigidbody.
		// HostLog logs each Destruction that appears as a replaced target.
		for (int i = 0; i < 3; i++) Place(broken.transform, "Chunk", new Vector3(0f, i * 6f, 0f)).gameObject.AddComponent<Rigidbody>();
		EngineLoop.Prefab(broken);
		GameObject hidden = Pickup("Pickup_Hidden", typeof(PickupEffect_Energy));
		// HostLog logs this pickup as revealed once its collider is enabled.
		hidden.AddComponent<EnableTriggerOnXRay>();
		// Every road-type prefab in every area gets props; segments of other types are left bare.
		foreach (SegmentArea area in areas)
			foreach (GameObject segment in area.prefabs)
				if (segment.GetComponent<Segment>().type == Segment.Type.Road) Props(segment, broken, hidden);

		PlayMusic music = new GameObject("LevelMusic").AddComponent<PlayMusic>();
		// The clip is named after the current stage's scene, for example "X-music" for scene X, or
		// "level-music" when no stage is current.
		music.asset = Audio((GameStages.currentStage != null ? GameStages.currentStage.SceneName : "level") + "-music", Channel.Identifier.MUSIC);
		music.fadeDuration = 2f;

		GameObject finish = new GameObject("FinishCameraScene");
		CameraWobbleFixedPosition wobble = finish.AddComponent<CameraWobbleFixedPosition>();
		wobble.wobbleDuration = 4f;
		// The finish scene wobbles for 4 s between two views 20 units to either side, 8 up and 30
		// back.
		wobble.positions = new[] { Place(finish.transform, "View1", new Vector3(-20f, 8f, -30f)), Place(finish.transform, "View2", new Vector3(20f, 8f, -30f)) };
		finish.AddComponent<EndGameCameraShot>().camScript = wobble;
		EngineLoop.Prefab(finish);
		// The finish camera scene is only a prefab; this spawner holds it, and HostLog reports its
		// copy half a second after it appears.
		new GameObject("FinishCamera").AddComponent<SpawnFinishCameraPrefab>().finishCameraScenePrefab = finish;

		new GameObject("HostLog").AddComponent<HostLog>();
	}

	/// <summary>A road piece's props: a watchtower beside the road (a heat vision target) and a pickup on it that only x-ray reveals.</summary>
	static void Props(GameObject segment, GameObject broken, GameObject hidden)
	{
		Curve curve = segment.GetComponent<Segment>().curveObject.curve;
		// This is the tangent direction at 80% along the road piece's curve.
		Vector3 along = curve.Derivative(0.8f).normalized;
		GameObject tower = Child(segment.transform, "Watchtower");
		// Cross(up, tangent) is the horizontal right of the road. For a tangent of (0,0,1) it is
		// (1,0,0), so the tower stands 45 units to the right of the curve point and 5 units up.
		tower.transform.localPosition = curve.Evaluate(0.8f) + Vector3.Cross(Vector3.up, along) * 45f + Vector3.up * 5f;
		tower.transform.localScale = new Vector3(8f, 20f, 8f);
		tower.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Outline"));
		HeatVisionTarget target = tower.AddComponent<HeatVisionTarget>();
		target.black = Texture("outline-black");
		target.selected = Texture("outline-selected");
		// Entering the Breakable child's trigger swaps it for the broken watchtower prefab.
		Child(tower.transform, "Breakable").AddComponent<ReplaceWithBrokenPrefabOnTriggerEnter>().replacement = broken;

		SpawnOnStart cache = Child(segment.transform, "HiddenPickup").AddComponent<SpawnOnStart>();
		// The hidden pickup sits on the curve itself at 25% along, with no sideways offset.
		cache.transform.localPosition = curve.Evaluate(0.25f);
		cache.prefabToSpawn = hidden;
	}

	static T ImageEffect<T>(GameObject camera) where T : ImageEffectBase
	{
		T effect = camera.AddComponent<T>();
		// The shader is looked up by the effect's type name, for example "MappedVignetting".
		effect.shader = Shader.Find(typeof(T).Name);
		return effect;
	}

	// ---- the city intro

	/// <summary>
	/// The city's intro: the hero's take-off filmed by the cutscene's shots on camera layer 4, run as a level
	/// phase between the level's initialization and the race (Space skips it). Call after Level(...).
	/// </summary>
	static void CityIntro()
	{
		// This needs the WaitForLevelInit made by the level builder; without one, old is null and
		// the rewiring below throws.
		GameObject set = new GameObject("CityIntro");
		Transform t = set.transform;
		CityIntroCutscenePhase intro = set.AddComponent<CityIntroCutscenePhase>();
		intro.unlocks = new List<LevelPhase>();
		intro.deactivates = new List<LevelPhase>();
		intro.unlockOnFailure = new List<LevelPhase>();
		// The level-init phase is made again after the intro's, so the intro has started (LevelPhase waits a
		// frame in Start) before that phase can unlock it: a phase unlocked sooner is activated twice.
		WaitForLevelInit old = (WaitForLevelInit)Object.FindObjectOfType(typeof(WaitForLevelInit));
		WaitForLevelInit wait = old.gameObject.AddComponent<WaitForLevelInit>();
		wait.levelInit = old.levelInit;
		wait._running = true;
		// The chain becomes level init, then the intro, then whatever the old level-init phase
		// unlocked, because the intro takes over those unlocks.
		wait.unlocks = new List<LevelPhase> { intro };
		wait.deactivates = new List<LevelPhase>();
		wait.unlockOnFailure = new List<LevelPhase>();
		intro.unlocks.AddRange(old.unlocks);
		// The old phase is destroyed at once, so only the new one stays on the object.
		Object.DestroyImmediate(old);
		intro.cutsceneObject = set;

		// The hero stands 20 units ahead of the set's origin; its PlayerSpeed tracks its own
		// transform, and the nudger below reads it.
		Transform hero = Place(t, "Hero", new Vector3(0f, 0f, 20f));
		intro.playerAnim = hero.gameObject.AddComponent<Animation>();
		PlayerSpeed heroSpeed = hero.gameObject.AddComponent<PlayerSpeed>();
		heroSpeed.targetPoint = hero;
		intro.cameraAnim = Child(t, "CameraRig").AddComponent<Animation>();
		intro.player = set.AddComponent<AudioPlayer>();
		intro.loadSound = Audio("takeoff-load", SFX);
		intro.boomSound = Audio("takeoff-boom", SFX);
		intro.dustFX = new[] { Child(hero, "Dust1").AddComponent<ParticleSystem>(), Child(hero, "Dust2").AddComponent<ParticleSystem>() };
		intro.takeOffBlast = Child(hero, "Blast").AddComponent<ParticleSystem>();
		intro.dof = set.AddComponent<DepthOfField34>();
		intro.decal = Child(hero, "Decal").AddComponent<MeshRenderer>();
		// The decal is hidden at the start of the intro.
		intro.decal.enabled = false;
		ParticleNudger nudger = Child(hero, "Nudger").AddComponent<ParticleNudger>();
		nudger.nudger = heroSpeed;
		nudger.nudgePos = hero;
		nudger.nudgeRadius = 10f;
		nudger.velocityPerc = 0.1f;
		nudger.particleCount = 20;
		// The nudger acts on the first dust system only, pushing up to 20 particles within 10
		// units at 0.1 of the hero's velocity.
		nudger.particleSys = intro.dustFX[0];
		intro.nudger = nudger;

		// Three shots: a pan down the street onto the hero, a wobbling close-up, the take-off seen from below.
		Cutscene cut = set.AddComponent<Cutscene>();
		cut.cutsceneName = "CityIntro";
		cut.CrossfadeOut = true;
		cut.fadeOutTime = 0.5f;
		// The street pan runs from 60 up and 150 back down to 5 up and 10 back, aiming at the hero
		// over 3 s.
		CameraPanToTarget street = Pan(t, "StreetShot", new Vector3(0f, 60f, -150f), new Vector3(0f, 5f, -10f), hero, 3f);
		CameraWobbleFixedPosition closeUp = Child(t, "CloseUpShot").AddComponent<CameraWobbleFixedPosition>();
		closeUp.wobbleDuration = 2f;
		closeUp.positions = new[] { Place(t, "CloseUp1", new Vector3(-4f, 2f, 14f)), Place(t, "CloseUp2", new Vector3(4f, 2f, 14f)) };
		CameraPanToTarget takeOff = Pan(t, "TakeOffShot", new Vector3(10f, 1f, 0f), new Vector3(10f, 2f, 5f), hero, 3f);
		// The shot durations add up to 8 s (3 + 2.5 + 2.5). The first shot starts on black, the
		// second crossfades in over 0.5 s, and the third cuts hard.
		cut.shots = new List<CameraShot> {
			new CameraShot { cameraScript = street, cutType = CameraCutType.hardcut, startOnBlack = true, shotDuration = 3f },
			new CameraShot { cameraScript = closeUp, cutType = CameraCutType.crossfade, cutDuration = 0.5f, easingType = EasingType.easeInOut, shotDuration = 2.5f },
			new CameraShot { cameraScript = takeOff, cutType = CameraCutType.hardcut, shotDuration = 2.5f },
		};
		intro.cut = cut;
	}

	static CameraPanToTarget Pan(Transform parent, string name, Vector3 from, Vector3 to, Transform lookAt, float duration)
	{
		CameraPanToTarget pan = Child(parent, name).AddComponent<CameraPanToTarget>();
		// From and To are children of the pan object, so their positions are relative to it.
		pan.origin = Place(pan.transform, "From", from);
		pan.destination = Place(pan.transform, "To", to);
		pan.target = lookAt;
		pan.duration = duration;
		return pan;
	}

	// ---- parts

	static Transform Place(Transform parent, string name, Vector3 localPosition)
	{
		Transform t = Child(parent, name).transform;
		t.localPosition = localPosition;
		return t;
	}

	static void Trigger(GameObject go, float size)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		// The size is the same on all three axes, for example 3 gives a 3×3×3 trigger box.
		box.size = Vector3.one * size;
	}
}

/// <summary>
/// The host's log of the level: phases, the intro's shots, bosses, shots fired and exploding, hits and crashes
/// and the player's speed, crash effects, the camera's shake and hit camera, heat vision beams and broken
/// targets, x-ray, the music players and the music channel.
/// </summary>
public class HostLog : MonoBehaviour
{
	/// <summary>
	/// seen holds the objects already logged once. running holds the last running or playing state
	/// of each phase and intro shot, so only changes are logged.
	/// </summary>
	readonly HashSet<Object> seen = new HashSet<Object>();
	readonly Dictionary<Object, bool> running = new Dictionary<Object, bool>();
	string music = "";
	/// <summary>
	/// finishShot is a real-time moment for the delayed finish log, with 0 meaning none is pending;
	/// nextMusic throttles the music line.
	/// </summary>
	float nextMusic, finishShot;
	bool slow, heat, xrayLook, blink, shaking, hitCam, chopperMoving;
	Vector3 chopperAt;

	/// <summary>
	/// The output looks like "[host] 12.34s text": the game time with two decimals.
	/// </summary>
	public static void Log(string line) { Debug.Log(string.Format("[host] {0:0.00}s {1}", Time.time, line)); }

	/// <summary>
	/// This is null until the spawner has made the player; Speed and Distance return an empty
	/// string then.
	/// </summary>
	static RoadTraveller player { get { return PlayerSpawner.Instance != null ? PlayerSpawner.Instance.instance : null; } }

	// The level's GameEvents (the menu's) goes with it when the menu is loaded again, so nothing unsubscribes.
	void Start()
	{
		GameEvents.instance.bossArrived.Subscribe(OnBossArrived);
		GameEvents.instance.bossLeft.Subscribe(OnBossLeft);
		GameEvents.instance.XRayActivated.Subscribe(OnXRayOn);
		GameEvents.instance.XRayDeactivated.Subscribe(OnXRayOff);
		GameEvents.instance.playerFinished.Subscribe(OnFinished);
		GameEvents.instance.gameEnded.Subscribe(OnEnded);
	}

	void OnBossArrived() { Log("boss arrived in the " + player.currentSegment.area.name + ": " + Boss() + Speed()); }
	void OnBossLeft() { Log("boss left" + Speed()); }
	void OnXRayOn() { Log("x-ray on, specials left " + player.specialsLeft); }
	void OnXRayOff() { Log("x-ray off"); }
	void OnFinished() { Log("player finished" + Speed()); }
	void OnEnded() { Log("game ended"); }

	static string Speed()
	{
		// Energy is a fraction shown as a percentage, so 0.75 prints as 75.
		return player == null ? "" : string.Format(" (player speed {0:0.0}, energy {1:0})", player.forward_speed, player.energyControl.energyPercentage * 100f);
	}

	static string Boss()
	{
		// The chopper is checked before a dropship; "?" means neither is in the scene.
		foreach (System.Type type in new[] { typeof(Chopper), typeof(DropshipBase) })
		{
			Component boss = Object.FindObjectOfType(type) as Component;
			if (boss != null) return boss.name + Distance(boss.transform);
		}
		return "?";
	}

	void Update()
	{
		foreach (Object o in Object.FindObjectsOfType(typeof(LevelPhase)))
		{
			LevelPhase phase = (LevelPhase)o;
			bool was;
			// A phase is logged the first time it is seen and whenever its running flag changes.
			// Its label is running, completed or waiting, in that order of precedence.
			if (!running.TryGetValue(phase, out was) || was != phase.running) Log("phase " + phase.GetType().Name + (phase.running ? " running" : phase.completed ? " completed" : " waiting"));
			running[phase] = phase.running;
		}
		Cutscene cut = Object.FindObjectOfType(typeof(Cutscene)) as Cutscene;
		if (cut != null)
			for (int i = 0; i < cut.shots.Count; i++)
			{
				CameraScript shot = cut.shots[i].cameraScript;
				bool was;
				// A missing entry reads as false, so a shot is first logged when it starts
				// playing.
				running.TryGetValue(shot, out was);
				if (was != shot.playing) Log("intro shot " + (i + 1) + " " + shot.name + (shot.playing ? " starts" : " ends") + ", camera at " + Pos(Camera.main.transform.position));
				running[shot] = shot.playing;
			}
		foreach (Object o in Object.FindObjectsOfType(typeof(Projectile)))
			if (seen.Add(o)) Fired((Projectile)o);
		// Only instantiated copies whose names end in "FX(Clone)" are logged, each once, with
		// "(Clone)" removed from the name.
		foreach (Object o in Object.FindObjectsOfType(typeof(ParticleSystem)))
			if (o.name.EndsWith("FX(Clone)") && seen.Add(o)) Log("effect " + o.name.Replace("(Clone)", ""));
		Chopper chopper = Object.FindObjectOfType(typeof(Chopper)) as Chopper;
		float moved = chopper != null ? (chopper.transform.position - chopperAt).magnitude : 0f;
		// A move of over 20 units in one frame counts as a placement. Otherwise a change across
		// 0.1 units logs "moves" or "stops". After a placement chopperMoving is false, so the next
		// small move logs as moving.
		if (moved > 20f) Log("chopper placed at " + Pos(chopper.transform.position) + Distance(chopper.transform));
		else if (moved > 0.1f != chopperMoving) Log("chopper " + (moved > 0.1f ? "moves" : "stops") + " at " + Pos(chopper.transform.position) + Distance(chopper.transform));
		chopperMoving = moved > 0.1f && moved <= 20f;
		if (chopper != null) chopperAt = chopper.transform.position;
		CameraShaker shaker = Object.FindObjectOfType(typeof(CameraShaker)) as CameraShaker;
		// The shake strength is a non-public field read by reflection; any nonzero value counts as
		// shaking.
		bool shake = shaker != null && (float)typeof(CameraShaker).GetField("shakeMagnitude", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(shaker) != 0f;
		if (shake != shaking) Log(shake ? "camera shakes" : "camera shake over");
		shaking = shake;
		CameraControl cameras = Hierarchy.GetComponentWithTag<CameraControl>("CameraSystem");
		// The hit camera is taken to be the camera layer numbered 1000 while its weight is above
		// zero.
		bool close = cameras != null && cameras.layers.Exists(l => l.layerNumber == 1000 && l.weight > 0f);
		if (close != hitCam) Log(close ? "hit camera blends in" : "hit camera gone");
		hitCam = close;
		foreach (Object o in Object.FindObjectsOfType(typeof(ParticleBeam)))
			if (seen.Add(o)) Log("heat vision beam fired, specials left " + player.specialsLeft);
		foreach (Object o in Object.FindObjectsOfType(typeof(Destruction)))
			if (seen.Add(o)) Log("target replaced by " + o.name + " at " + Pos(((Component)o).transform.position));
		// The hit logger is attached to the player once, the first frame the player exists.
		if (player != null && seen.Add(player)) player.gameObject.AddComponent<HostHitLog>();
		foreach (Object o in Object.FindObjectsOfType(typeof(CameraFlyBehindPlayerAfterTheLatterHasFinished)))
			if (((CameraScript)o).playing && seen.Add(o)) Log("finish: the camera flies behind the player, camera at " + Pos(Camera.main.transform.position));
		EndGameCameraShot end = Object.FindObjectOfType(typeof(EndGameCameraShot)) as EndGameCameraShot;
		// Real time is used so that slow motion does not delay the log; it comes 0.5 s after the
		// finish scene first appears.
		if (end != null && seen.Add(end)) finishShot = Time.realtimeSinceStartup + 0.5f;
		if (finishShot > 0f && Time.realtimeSinceStartup > finishShot)
		{
			// The road pieces still alive are counted as the RoadManager's direct children.
			Log("finish camera scene " + end.name + ", camera at " + Pos(Camera.main.transform.position) + ", road pieces left " + Hierarchy.GetComponentWithTag<RoadManager>().transform.childCount);
			finishShot = 0f;
		}
		foreach (Object o in Object.FindObjectsOfType(typeof(EnableTriggerOnXRay)))
			if (((Component)o).collider.enabled && seen.Add(o)) Log("x-ray revealed a hidden pickup" + Distance(((Component)o).transform));
		bool heating = player != null && player.heatVision.isActive;
		if (player != null && heating != heat) Log("heat vision " + (heating ? "on" : "off") + ", specials left " + player.specialsLeft);
		heat = heating;
		// The look is on when the first x-ray script, the edge lines set up in Powers, is enabled.
		bool look = player != null && player.xray != null && player.xray.xrayScripts[0].enabled;
		if (player != null && player.xray != null && look != xrayLook)
			Log(string.Format("x-ray look {0}: {1} {0}, {2} {3}, low-pass {4}", look ? "on" : "off", player.xray.xrayScripts[0].GetType().Name,
				player.xray.normalScripts[0].GetType().Name, player.xray.normalScripts[0].enabled ? "on" : "off", player.xray.lowPass.enabled ? "on" : "off"));
		xrayLook = look;
		// The icons count as blinking while a drawn "specialIconOverlay" image has an alpha above
		// 0.05; only the start of a blink is logged.
		bool blinking = GUI.drawn.Exists(d => d.image == "specialIconOverlay" && d.color.a > 0.05f);
		if (blinking && !blink) Log("special icons blink: no specials while a boss is present, specials left " + player.specialsLeft);
		blink = blinking;
		// A time scale below 0.5 counts as slow motion; both entering and leaving it are logged.
		bool slowed = Time.timeScale < 0.5f;
		if (slowed != slow) Log((slowed ? "slow motion, time scale " + Time.timeScale : "time scale back to " + Time.timeScale) + ", camera at " + Pos(Camera.main.transform.position));
		slow = slowed;

		if (Time.realtimeSinceStartup < nextMusic) return;
		// The music line is built at most every 0.25 real seconds and logged only when its text
		// changes.
		nextMusic = Time.realtimeSinceStartup + 0.25f;
		string now = string.Format("music channel {0:0.00}, listener {1:0.00}:", Channel.GetChannel(Channel.Identifier.MUSIC).GetVolume(), AudioListener.volume);
		GameObject control = GameObject.Find("Music Control");
		// Each audio source under "Music Control" adds its clip name and volume, plus "(stopped)"
		// when it is not playing.
		if (control != null)
			foreach (AudioSource source in control.GetComponentsInChildren<AudioSource>())
				now += string.Format(" {0} {1:0.00}{2}", source.clip.name, source.volume, source.isPlaying ? "" : " (stopped)");
		if (now != music) Log(now);
		music = now;
	}

	/// <summary>
	/// Positions are rounded to whole units, so (1.4, 2.6, 10.2) prints as (1,3,10).
	/// </summary>
	static string Pos(Vector3 v) { return string.Format("({0:0},{1:0},{2:0})", v.x, v.y, v.z); }

	static string Distance(Transform t)
	{
		if (player == null) return "";
		Vector3 d = t.position - player.position;
		// The second number is the offset along the player's right, so it is negative on the left.
		// For an offset of (3,0,4) with the player's right at (1,0,0), this gives 5 units away and
		// 3 to the right.
		return string.Format(", {0:0} units from the player, {1:0} to its right", d.magnitude, Vector3.Dot(d, player.transform.right));
	}

	/// <summary>Logs a shot and, once, its explosion: on the player or past it, where, and how far it turned since it was first seen.</summary>
	static void Fired(Projectile shot)
	{
		Log(shot.name + " fired from " + Pos(shot.transform.position) + Distance(shot.transform));
		// The launch direction is the shot's forward when it is first seen, and the turn angle is
		// measured from it.
		Vector3 launched = shot.transform.forward;
		bool exploded = false;
		shot.onImpacted.Subscribe(() => {
			// The flag keeps a second impact from logging, and nothing is logged once the player
			// is gone.
			if (exploded || player == null) return;
			exploded = true;
			// An explosion within 8 units of the player counts as on the player; anything farther
			// is past it.
			bool hit = (player.position - shot.transform.position).magnitude < 8f;
			Log(string.Format("{0} exploded {1} the player{2}, turned {3:0} degrees since launch", shot.name, hit ? "on" : "past", Distance(shot.transform), Vector3.Angle(launched, shot.transform.forward)));
		});
	}
}

/// <summary>
/// Logs the shots that hit the player and the obstacles it crashes into and leaves (steering, crash sound),
/// with its speed then and a moment later.
/// </summary>
public class HostHitLog : MonoBehaviour
{
	RoadTraveller traveller;

	void Start() { traveller = GetComponent<RoadTraveller>(); }

	void OnTriggerEnter(Collider c)
	{
		// Shots come first. A collider tagged "BuildingCollider" counts as an obstacle, while
		// "Pickup" and other "...Collider" tags do not. Untagged-by-rule contacts return here and
		// start no follow-up.
		if (c.tag == "Missile") HostLog.Log(string.Format("{0} hit the player: speed {1:0.0}, energy {2:0}{3}", c.name, traveller.forward_speed, traveller.energyControl.energyPercentage * 100f, traveller.shieldControl.shieldActive ? ", shield on" : ""));
		else if (Obstacle(c)) HostLog.Log("crashed into " + Crash(c));
		else return;
		// Restarting the coroutine means a hit during the 0.3 s wait replaces the pending
		// follow-up, so only the latest hit's speed is logged.
		StopCoroutine("After");
		StartCoroutine("After");
	}

	void OnTriggerExit(Collider c)
	{
		// Only obstacles are logged on exit; shots are not.
		if (Obstacle(c)) HostLog.Log("left " + Crash(c));
	}

	/// <summary>What PlayerCollider takes for a crash: any tag but pickups, missiles and the particle colliders.</summary>
	static bool Obstacle(Collider c) { return c.tag != "Pickup" && c.tag != "Missile" && (!c.tag.EndsWith("Collider") || c.tag == "BuildingCollider"); }

	string Crash(Collider c)
	{
		AudioPlayer sound = traveller.playerCollider.crashPlayer;
		// The crash sound is named only when it is playing with its clip time under 1 ms, which
		// means it started with this contact.
		return string.Format("{0} ({1}): speed {2:0.0}, energy {3:0}, steering {4}{5}{6}", c.name, c.tag, traveller.forward_speed, traveller.energyControl.energyPercentage * 100f,
			traveller.inputLost ? "lost" : "free", traveller.shieldControl.shieldActive ? ", shield on" : "", sound.isPlaying && sound.source.time < 0.001f ? ", crash sound " + sound.source.clip.name : "");
	}

	System.Collections.IEnumerator After()
	{
		// WaitForSeconds follows scaled time, so in slow motion this wait lasts longer in real
		// time.
		yield return new WaitForSeconds(0.3f);
		HostLog.Log(string.Format("player speed 0.3 s after the hit {0:0.0}", traveller.forward_speed));
	}
}
