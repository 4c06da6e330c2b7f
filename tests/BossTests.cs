// Bosses, camera, audio channel, heat vision, x-ray, breakable props, spawners and fades, through the real classes and the engine stand-in's frame loop.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in the xUnit collection "Engine" never run in parallel with one another, which these need
/// because they all drive the shared static EngineLoop and Time.
/// </summary>
[Collection("Engine")]
public class BossTests : IDisposable
{
	/// <summary>
	/// Resetting both before and after each test keeps the objects and loop state of one test out
	/// of the next.
	/// </summary>
	public BossTests() { EngineLoop.Reset(); }
	public void Dispose() { EngineLoop.Reset(); }

	/// <summary>A flying target: LimbLookup with a "Target" limb, PlayerSpeed, a trigger box, moving along its forward.</summary>
	static GameObject Target(Vector3 position, Vector3 forward, float speed)
	{
		GameObject player = new GameObject("Player");
		player.tag = "Player";
		player.transform.position = position;
		player.transform.forward = forward;
		player.AddComponent<LimbLookup>();
		GameObject limb = new GameObject("Target");
		limb.transform.parent = player.transform;
		limb.transform.localPosition = Vector3.zero;
		// The Target limb sits at the player's own origin, so the point PlayerSpeed tracks is the
		// player's position, which the assertions below compare against.
		player.AddComponent<PlayerSpeed>().targetPoint = limb.transform;
		player.AddComponent<SimpleMoveForward>().speed = speed;
		// The 4-unit trigger box gives shots something to strike; the missile test accepts up to 8
		// units between missile and player at impact.
		BoxCollider box = player.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = Vector3.one * 4f;
		return player;
	}

	static AudioAsset Sound()
	{
		// A fresh asset per call, holding a named clip, for components that need something to
		// play.
		AudioAsset a = ScriptableObject.CreateInstance<AudioAsset>();
		a.clip = new AudioClip("sound", 1f);
		return a;
	}

	static float Angle(Vector3 a, Vector3 b) { return Vector3.Angle(a, b); }

	[Fact]
	public void MissileLeadsTheTargetAndMeetsItAndWithoutATargetFliesStraightOn()
	{
		GameObject player = null, prefab = null;
		EngineLoop.BuildScene(() => {
			player = Target(Vector3.zero, Vector3.forward, 100f);
			prefab = new GameObject("Missile");
			Missile m = prefab.AddComponent<Missile>();
			// A turn limit this large lets the missile swing fully onto its course within one
			// frame, so the angle checks after one frame test the aim and not the turn rate.
			m.maxRotation = 100000f;
			m.missileTrailFX = new GameObject("Trail");
			m.missileTrailFX.transform.parent = prefab.transform;
			m.missileExplodeFX = new GameObject("Boom");
			m.missilePlayer = prefab.AddComponent<AudioPlayer>();
			m.floatAudio = Sound();
			EngineLoop.Prefab(prefab);
		});
		// Five frames let the scene start and PlayerSpeed measure a velocity before launch; the
		// check below expects about (0, 0, 100) from the mover's speed of 100 along +Z.
		Play.Frames(5);

		Vector3 start = new Vector3(300f, 0f, 1000f);
		// Launched from (300, 0, 1000) facing the origin, where the target is now; because the
		// target moves along +Z, the intercept lies elsewhere, and the test requires the heading
		// to differ from straight-at-target by more than 5 degrees.
		Missile missile = ((GameObject)UnityEngine.Object.Instantiate(prefab, start, Quaternion.LookRotation(-start))).GetComponent<Missile>();
		missile.AssignTarget(player);
		Vector3 targetPos = player.transform.position;
		Vector3 targetVel = player.GetComponent<PlayerSpeed>().velocity;
		Assert.True((targetVel - new Vector3(0f, 0f, 100f)).magnitude < 0.5f);
		Vector3 intercept = Math.FirstOrderIntercept(start, Vector3.zero, missile.projectileSpeed, targetPos, targetVel);

		float distanceAtImpact = -1f;
		// Only the first impact is recorded, as the distance between missile and player at that
		// moment.
		missile.onImpacted.Subscribe(() => { if (distanceAtImpact < 0f) distanceAtImpact = (missile.transform.position - player.transform.position).magnitude; });
		Play.Frames(1);
		// Turned onto the intercept course, not at the target's current position.
		Assert.True(Angle(missile.transform.forward, intercept - start) < 0.5f);
		Assert.True(Angle(missile.transform.forward, targetPos - start) > 5f);

		// Runs at most 300 frames and stops at the first impact; without one, distanceAtImpact
		// stays -1 and the range check fails.
		for (int i = 0; i < 300 && distanceAtImpact < 0f; i++) Play.Frames(1);
		Assert.InRange(distanceAtImpact, 0f, 8f);

		// Launched with no target assigned (as a dropship launches its shots), it flies straight on.
		Transform lone = ((GameObject)UnityEngine.Object.Instantiate(prefab, start, Quaternion.identity)).transform;
		Play.Frames(10);
		// Its identity rotation faces +Z, so ten frames of straight flight must show 20 to 40
		// units of progress in z.
		Assert.InRange(lone.position.z - start.z, 20f, 40f);
	}

	[Fact]
	public void HomingTurnsOntoTheInterceptAndHits()
	{
		GameObject player = null, prefab = null;
		EngineLoop.BuildScene(() => {
			player = Target(Vector3.zero, Vector3.right, 80f);
			prefab = new GameObject("Shot");
			prefab.AddComponent<Projectile>().projectileSpeed = 250f;
			Homing homing = prefab.AddComponent<Homing>();
			// Homing stays off for 0.2 s; at the frame step of about 1/60 s these tests assume,
			// that is about 12 frames, so the 6-frame check still sees the launch heading and the
			// check after 18 frames sees homing.
			homing.activateAfter = 0.2f;
			homing.maxRotation = 100000f;
			prefab.AddComponent<BoxCollider>().size = Vector3.one * 2f;
			EngineLoop.Prefab(prefab);
		});
		Play.Frames(5);

		// Launched straight up, away from the target; homing takes over after activateAfter.
		Vector3 start = new Vector3(0f, 0f, 500f);
		GameObject shot = (GameObject)UnityEngine.Object.Instantiate(prefab, start, Quaternion.LookRotation(Vector3.up));
		Projectile projectile = shot.GetComponent<Projectile>();
		projectile.AssignTarget(player);
		bool hit = false;
		projectile.onImpacted.Subscribe(() => hit = true);

		Play.Frames(6);
		Assert.True(Angle(shot.transform.forward, Vector3.up) < 0.1f);
		Play.Frames(12);
		Vector3 here = shot.transform.position;
		// The intercept is computed from the shot's position one frame before the check, so the
		// heading is compared with the course it should steer onto from there.
		Vector3 intercept = Math.FirstOrderIntercept(here, Vector3.zero, 250f, player.transform.position, player.GetComponent<PlayerSpeed>().velocity);
		Play.Frames(1);
		Assert.True(Angle(shot.transform.forward, intercept - here) < 2f);

		for (int i = 0; i < 240 && !hit; i++) Play.Frames(1);
		Assert.True(hit);
		// Besides hitting within 240 frames, the hit must come before 4 s of game time.
		Assert.True(Time.time < 4f);
	}

	[Fact]
	public void FinishingDuringTheChopperCutsceneLeavesFullSpeedAndNoZoom()
	{
		EngineLoop.BuildScene(Scenes.LevelCity);
		CityIntroCutscenePhase intro = (CityIntroCutscenePhase)UnityEngine.Object.FindObjectOfType(typeof(CityIntroCutscenePhase));
		Play.RunUntil(() => intro.running, 20);
		// Space skips the intro; the wait below then needs the spawned player moving at
		// RoadTraveller.DEFAULT_SPEED.
		Play.Press(KeyCode.Space);
		Play.RunUntil(() => PlayerSpawner.Instance.instance != null && PlayerSpawner.Instance.instance.forward_speed == RoadTraveller.DEFAULT_SPEED, 20);
		GameEvents.instance.signalChopperForwards.Invoke(PlayerSpawner.Instance.instance.currentSegment);
		// The chopper signal must bring the time scale below 0.1 before the finish is raised, so
		// the finish lands in the slowed sequence.
		Play.RunUntil(() => Time.timeScale < 0.1f, 20);
		Play.Frames(30);
		GameEvents.instance.playerFinished.Invoke();
		Play.Frames(60);
		// After the finish the time scale must be back to 1, and neither camera layer 2000 nor
		// 2001 may keep any weight.
		Assert.Equal(1f, Time.timeScale);
		CameraControl cameras = Hierarchy.GetComponentWithTag<CameraControl>("CameraSystem");
		Assert.DoesNotContain(cameras.layers, l => (l.layerNumber == 2000 || l.layerNumber == 2001) && l.weight > 0f);
	}

	static CameraFlyBehindPlayerAfterTheLatterHasFinished Shot(GameObject on, Vector3 position)
	{
		CameraFlyBehindPlayerAfterTheLatterHasFinished s = on.AddComponent<CameraFlyBehindPlayerAfterTheLatterHasFinished>();
		// Each shot is frozen at a fixed position looking along +Z, so the camera's position alone
		// tells which shot is showing.
		s.FreezeCamera(position, Vector3.forward, Vector3.up);
		return s;
	}

	[Fact]
	public void CameraLayersBlendByWeightAndHardCutsJump()
	{
		CameraControl control = null;
		CameraScript a = null, b = null, c = null;
		EngineLoop.BuildScene(() => {
			GameObject system = new GameObject("CameraSystem");
			control = system.AddComponent<CameraControl>();
			control.mainCamera = system.AddComponent<Camera>();
			a = Shot(system, new Vector3(0f, 0f, 0f));
			b = Shot(system, new Vector3(100f, 0f, 0f));
			c = Shot(system, new Vector3(0f, 50f, 0f));
			control.mainScript = a;
		});
		Play.Frames(3);
		Transform cam = control.mainCamera.transform;
		Assert.True(cam.position.magnitude < 0.01f);

		// A higher layer fading in over 1 s takes its weight from the main layer below it.
		control.CrossFade(b, 1f, 5);
		Play.Frames(30);
		// Thirty frames into the 1 s fade is about halfway between a at x 0 and b at x 100, hence
		// the window 40 to 60.
		Assert.InRange(cam.position.x, 40f, 60f);
		Play.Frames(40);
		// Seventy frames is past the full second, so the camera sits exactly on b.
		Assert.True((cam.position - new Vector3(100f, 0f, 0f)).magnitude < 0.01f);

		// A hard cut on the main layer is hidden by the full layer above; cutting that one to null jumps at once.
		control.HardCut(c);
		Play.Frames(1);
		// Still on b: the cut replaced a with c only on the main layer, underneath layer 5 at full
		// weight.
		Assert.True((cam.position - new Vector3(100f, 0f, 0f)).magnitude < 0.01f);
		control.HardCut(null, 5);
		Play.Frames(1);
		// Once layer 5 is cut to null, the camera shows c at (0, 50, 0) in that same frame, and b
		// has stopped playing.
		Assert.True((cam.position - new Vector3(0f, 50f, 0f)).magnitude < 0.01f);
		Assert.False(b.playing);

		// A cut ends a crossfade under way; a layer fading out leaves the camera in place, and a cut ends that fade too.
		control.CrossFade(a, 1f);
		Play.Frames(30);
		control.HardCut(b);
		Play.Frames(40);
		// Cutting to b 30 frames into the fade toward a leaves only b, at x 100, once the rest of
		// the time has passed.
		Assert.True((cam.position - new Vector3(100f, 0f, 0f)).magnitude < 0.01f);
		control.CrossFade(null, 1f);
		Play.Frames(30);
		// Fading the top layer out to null keeps the camera on b's position midway through the
		// fade.
		Assert.True((cam.position - new Vector3(100f, 0f, 0f)).magnitude < 0.01f);
		control.HardCut(c);
		Play.Frames(40);
		Assert.True(c.playing);

		// A pan with an end override and no destination holds its origin.
		CameraPanToTarget pan = new GameObject("Pan").AddComponent<CameraPanToTarget>();
		pan.origin = new GameObject("From").transform;
		pan.origin.position = new Vector3(5f, 0f, 0f);
		pan.overrideEndPos = new GameObject("To").transform;
		control.HardCut(pan);
		Play.Frames(2);
		// The pan sets only origin and overrideEndPos, so the camera must rest on the origin at
		// (5, 0, 0).
		Assert.True((cam.position - new Vector3(5f, 0f, 0f)).magnitude < 0.01f);
	}

	[Fact]
	public void ChannelTakesTheLowestModifierAndFades()
	{
		Channel channel = new GameObject("Channel").AddComponent<Channel>();
		GameObject mute = new GameObject("mute"), duck = new GameObject("duck");
		float heard = -1f;
		channel.SubscribeToVolumeChanges(v => heard = v);

		channel.AddVolumeModifier(duck, 0.8f);
		channel.AddVolumeModifier(mute, 0.3f);
		// The lowest modifier wins: with 0.8 and 0.3 present the volume is 0.3, and the subscriber
		// hears that at once.
		Assert.Equal(0.3f, channel.GetVolume());
		Assert.Equal(0.3f, heard);
		channel.RemoveVolumeModifier(mute);
		Assert.Equal(0.8f, channel.GetVolume());
		channel.RemoveVolumeModifier(duck);
		// With no modifiers left the volume is 1.
		Assert.Equal(1f, channel.GetVolume());

		// Fades from the channel's volume on the real clock, so slow motion does not stretch it.
		Time.timeScale = 0.1f;
		channel.FadeVolume(mute, 0f, 1f);
		Play.Frames(30);
		// With timeScale 0.1, 30 frames are about half a second of real time but only a twentieth
		// of a second of game time, so a volume near 0.5 shows the fade runs on the real clock.
		Assert.InRange(channel.GetVolume(), 0.4f, 0.6f);
		Play.Frames(31);
		// Sixty-one frames exceed the 1 s fade, so the volume rests on its target 0 and the
		// subscriber has been told.
		Assert.Equal(0f, channel.GetVolume());
		Assert.Equal(0f, heard);

		// Two callers' fades run side by side, each to its own volume.
		channel.RemoveVolumeModifier(mute);
		channel.FadeVolume(duck, 0.5f, 1f);
		Play.Frames(10);
		// duck fades toward 0.5 over 1 s and mute starts 10 frames later toward 0.8 over 0.5 s;
		// after 80 frames both are done, and with mute removed only duck's 0.5 remains.
		channel.FadeVolume(mute, 0.8f, 0.5f);
		Play.Frames(70);
		channel.RemoveVolumeModifier(mute);
		Assert.Equal(0.5f, channel.GetVolume());
	}

	[Fact]
	public void ABreakableTowerBreaksOnceThoughEnteredAgain()
	{
		GameObject body = null;
		EngineLoop.BuildScene(() => {
			GameObject broken = new GameObject("TowerBroken");
			broken.AddComponent<Destruction>();
			EngineLoop.Prefab(broken);
			GameObject breakable = new GameObject("Breakable");
			breakable.transform.parent = new GameObject("Tower").transform;
			breakable.AddComponent<BoxCollider>().isTrigger = true;
			ReplaceWithBrokenPrefabOnTriggerEnter r = breakable.AddComponent<ReplaceWithBrokenPrefabOnTriggerEnter>();
			r.replacement = broken;
			// Layer-mask bit 8 matches the body's layer 8 set below.
			r.msk = 1 << 8;
			body = new GameObject("Body");
			body.layer = 8;
			body.AddComponent<BoxCollider>();
		});
		// The body enters the trigger at the origin and leaves to z 50, twice; breaking a second
		// time would leave a second Destruction in the scene.
		for (int i = 0; i < 2; i++)
		{
			body.transform.position = Vector3.zero;
			Play.Frames(3);
			body.transform.position = new Vector3(0f, 0f, 50f);
			Play.Frames(3);
		}
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(Destruction)));
	}

	[Fact]
	public void AHiddenPickupMadeWhileXRayRunsIsRevealedWhenThePlayerComesNear()
	{
		EngineLoop.BuildScene(Scenes.LevelDebug);
		Play.RunUntil(() => PlayerSpawner.Instance.instance != null, 20);
		RoadTraveller player = PlayerSpawner.Instance.instance;
		bool on = false;
		GameEvents.instance.XRayActivated.Subscribe(() => on = true);
		// Use must succeed, and the test waits for XRayActivated so that the pickup below is made
		// while x-ray is already running.
		Assert.True(player.xray.Use());
		Play.RunUntil(() => on, 5);
		// Takes the first prefab in the pool's first area whose SpawnOnStart spawns something
		// carrying EnableTriggerOnXRay, so the level's own hidden pickup is used.
		GameObject prefab = Hierarchy.GetComponentWithTag<SegmentPool>().areas[0].prefabs
			.SelectMany(p => p.GetComponentsInChildren<SpawnOnStart>()).First(s => s.prefabToSpawn.GetComponent<EnableTriggerOnXRay>() != null).prefabToSpawn;
		// Placed 700 units ahead so it starts out of reach; its collider must begin disabled and
		// be enabled within 90 frames as the player closes in.
		GameObject hidden = (GameObject)UnityEngine.Object.Instantiate(prefab, player.position + player.transform.forward * 700f, Quaternion.identity);
		Assert.False(hidden.collider.enabled);
		Play.Frames(90);
		Assert.True(hidden.collider.enabled);
	}

	static HeatVisionTarget Prop(string name, Vector3 position, Texture2D black, Texture2D selected)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		// Props that heat vision never touches keep a null _OutlineColorCode, as the assertions on
		// aside and far expect.
		go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Outline"));
		HeatVisionTarget t = go.AddComponent<HeatVisionTarget>();
		t.black = black;
		t.selected = selected;
		return t;
	}

	[Fact]
	public void HeatVisionPicksTheTargetInsideItsCone()
	{
		Texture2D black = new Texture2D(1, 1), selected = new Texture2D(1, 1);
		GameObject player = null;
		HeatVision hv = null;
		HeatVisionTarget ahead = null, aside = null, far = null;
		EngineLoop.BuildScene(() => {
			// A camera system with the heat vision effects but no edge detection.
			GameObject system = new GameObject("CameraSystem");
			system.tag = "CameraSystem";
			system.AddComponent<HeatVisionCameraEffects>().heatVisionVignette = system.AddComponent<MappedVignetting>();
			new GameObject("Main").AddComponent<Camera>().tag = "MainCamera";
			player = new GameObject("Player");
			player.tag = "Player";
			hv = player.AddComponent<HeatVision>();
			hv.origin = player.transform;
			hv.effectIn = Sound();
			// From the origin facing +Z, ahead is about 5.7 degrees off (atan 20/200), aside about
			// 59 degrees off (atan 200/120), and far is dead ahead but 450 away; only ahead is to
			// be picked.
			ahead = Prop("ahead", new Vector3(20f, 0f, 200f), black, selected);
			aside = Prop("aside", new Vector3(200f, 0f, 120f), black, selected);
			far = Prop("far", new Vector3(0f, 0f, 450f), black, selected);
		});
		Play.Frames(4);
		Assert.Same(selected, ahead.renderer.material.GetTexture("_OutlineColorCode"));
		Assert.Null(aside.renderer.material.GetTexture("_OutlineColorCode"));
		Assert.Null(far.renderer.material.GetTexture("_OutlineColorCode"));

		// Turned away: the target leaves the cone and is let go; turned back, it is picked again.
		player.transform.forward = new Vector3(-1f, 0f, 1f);
		// Facing (-1, 0, 1) puts ahead about 51 degrees off (45 plus 5.7), and a let-go target
		// shows the black texture, not null.
		Play.Frames(1);
		Assert.Same(black, ahead.renderer.material.GetTexture("_OutlineColorCode"));
		player.transform.forward = Vector3.forward;
		Play.Frames(1);
		Assert.Same(selected, ahead.renderer.material.GetTexture("_OutlineColorCode"));

		// Activate must succeed, and 20 frames later canFire must be true.
		Assert.True(hv.Activate());
		Play.Frames(20);
		Assert.True(hv.canFire);
	}

	[Fact]
	public void ASpawnerFacesItsForwardAndAFadeKeepingAlphaTakesItsWholeTime()
	{
		GameObject prefab = new GameObject("HiddenPickup");
		// The prefab is registered before the scene is built, ahead of the spawner's first frame.
		EngineLoop.Prefab(prefab);
		EngineLoop.BuildScene(() => {
			SpawnOnStart spawner = new GameObject("Spawner").AddComponent<SpawnOnStart>();
			spawner.transform.forward = Vector3.right;
			spawner.prefabToSpawn = prefab;
		});
		Play.Frames(1);
		// The clone carries the prefab's name with "(Clone)" added and must face the spawner's
		// forward, +X.
		Assert.True(Angle(Vector3.right, GameObject.Find("HiddenPickup(Clone)").transform.forward) < 0.1f);

		MeshRenderer r = new GameObject("Prop").AddComponent<MeshRenderer>();
		r.materials = new[] { new Material(Shader.Find("Diffuse")) { color = new Color(1f, 0f, 0f, 0.8f) }, new Material(Shader.Find("Diffuse")) { color = Color.blue } };
		FadeOutObject.DoFadeAlpha(r, 1f);
		Play.Frames(30);
		// The window 0.35 to 0.45 brackets 0.4, half of the starting 0.8, showing that 30 frames
		// into a 1 s fade the alpha has covered half its way; the blue material's b channel must
		// stay 1.
		Assert.InRange(r.materials[0].color.a, 0.35f, 0.45f);
		Assert.Equal(1f, r.materials[1].color.b);
	}
}
