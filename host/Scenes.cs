// The scenes as the engine loads them: each builder makes a scene's objects with their field values (run
// inside EngineLoop.BuildScene, so Awake comes after). Objects found by tag carry the tag the code looks up
// (GetComponentWithTag<T> looks for the type's name). Art is blank: placeholder textures and styles named
// after their fields.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The build settings' level list: one line per level (order = level index).</summary>
	public static void Register()
	{
		EngineLoop.RegisterLevel("Menu", Menu);
	}

	/// <summary>The menu: screen manager and every screen, initializers, buttons, session, audio, JS console.</summary>
	public static void Menu()
	{
		GameObject camera = new GameObject("Menu Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioListener>();

		Add<ButtonManager>("ButtonManager", true);
		Add<GameEvents>("GameEvents", true);
		Add<SessionManager>("SessionManager", false);
		if (Application.isEditor)
		{
			// The developer overlays: session tester (editor only) and the social test's save/load.
			Add<SessionTester>("SessionTester", false);
			Add<SocialTest>("SocialTest", false);
		}
		Add<JSConsole>("JSConsole", false);

		LevelInitialization init = Add<LevelInitialization>("LevelInitialization", true);
		Localization localization = init.gameObject.AddComponent<Localization>();
		ExternalImages images = init.gameObject.AddComponent<ExternalImages>();
		images.imagesToLoad.Add(new ExternalImages.Image { identifier = "game_logo", fileName = "game_logo.png" });	// the site's external/img/<language>.game_logo.png
		init.initializers = new List<Initializer> { localization, images };

		Notification notification = Blank(Add<Notification>("Notification", true));
		notification.beepAudio = Audio("beep", Channel.Identifier.INTERFACE);

		PlayMusic music = Add<PlayMusic>("Music", false);
		music.asset = Audio("menu-music", Channel.Identifier.MUSIC);

		ScreenManager manager = Add<ScreenManager>("ScreenManager", true);
		AVButtons av = Blank(Add<AVButtons>("AVButtons", false));
		av.gameObject.AddComponent<FullScreener>();
		av.pauseButton = Toggle("AV_PAUSE", manager);
		av.audioButton = Toggle("AV_AUDIO", manager);
		av.fullscreenButton = Toggle("AV_FULLSCREEN", manager);

		Intro intro = Screen<Intro>(manager);
		MainMenu mainMenu = Screen<MainMenu>(manager);
		LoadingScreen loading = Screen<LoadingScreen>(manager);
		GlobalLeaderboardScreen globalBoard = Screen<GlobalLeaderboardScreen>(manager);
		ChallengeLeaderboardScreen challengeBoard = Screen<ChallengeLeaderboardScreen>(manager);
		ChallengeScreen challenges = Screen<ChallengeScreen>(manager);
		ChallengersBar bar = Screen<ChallengersBar>(manager);
		GameScreen game = Screen<GameScreen>(manager);
		PauseScreen pause = Screen<PauseScreen>(manager);
		ResultScreen result = Screen<ResultScreen>(manager);

		manager.startScreen = intro;
		manager.secondRunStartScreen = mainMenu;
		manager.challengeStartScreen = challenges;

		intro.nextScreen = mainMenu;

		mainMenu.nextScreen = loading;
		mainMenu.challengersBar = bar;
		mainMenu.stages = new List<Stage> {
			Stage(GameStagesEnum.STAGE_SPACE, false),
			Stage(GameStagesEnum.STAGE_CITY, true),
			Stage(GameStagesEnum.STAGE_CANYON, false),
		};

		loading.nextScreen = game;
		loading.mainMenuScreen = mainMenu;
		loading.globalLeaderBoardScreen = globalBoard;
		loading.challengeLeaderBoardScreen = challengeBoard;
		loading.cleanupWhenLoaded = new GameObject[] { camera };
		loading.progressMat = new Material(Shader.Find("progressMat"));

		globalBoard.mainMenu = mainMenu;

		challenges.nextScreen = loading;
		challenges.previousScreen = mainMenu;

		bar.challengeLoadingScreen = loading;
		bar.challengeOverviewScreen = challenges;

		game.gameOverScreen = result;
		game.pauseScreen = pause;
		game.avButtons = av;

		pause.nextScreen = game;
		pause.avButtons = av;

		result.mainMenuScreen = mainMenu;
		result.globalLeaderBoardScreen = globalBoard;
		result.challengeLeaderBoardScreen = challengeBoard;
		// The race is 25000 m: 143 s at cruising speed (the bosses' hits add some), 83 s boosting all the way.
		result.awards = new List<Award> {
			new Award { maxTime = 130f, localizationKey = "award_gold" },
			new Award { maxTime = 150f, localizationKey = "award_silver" },
			new Award { maxTime = 170f, localizationKey = "award_bronze" },
		};
	}

	// ---- the scene's parts

	/// <summary>A new object with one component, tagged with the component's type name when the code finds it by tag.</summary>
	static T Add<T>(string name, bool tagged) where T : Component
	{
		GameObject go = new GameObject(name);
		if (tagged) go.tag = typeof(T).Name;
		return go.AddComponent<T>();
	}

	/// <summary>A screen on its own child of the screen manager, with blank art.</summary>
	static T Screen<T>(ScreenManager manager) where T : Component
	{
		T screen = Add<T>(typeof(T).Name, false);
		screen.transform.parent = manager.transform;
		return Blank(screen);
	}

	static Stage Stage(GameStagesEnum id, bool playableByDefault)
	{
		return new Stage { stageId = id, playableByDefault = playableByDefault, levelThumb = Texture("levelThumb." + GameStages.GetStageSceneName(id)) };
	}

	static AVButtons.ToggleButton Toggle(string element, ScreenManager manager)
	{
		AVButtons.ToggleButton button = new AVButtons.ToggleButton { elementIdentifier = element, screenManager = manager };
		return Blank(button, element + ".");
	}

	/// <summary>Gives every unset public texture and style field of holder a placeholder named after the field.</summary>
	static T Blank<T>(T holder, string prefix = "")
	{
		foreach (FieldInfo f in holder.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.GetValue(holder) != null) continue;
			if (f.FieldType == typeof(Texture2D)) f.SetValue(holder, Texture(prefix + f.Name));
			else if (f.FieldType == typeof(GUIStyleAsset)) f.SetValue(holder, Style(prefix + f.Name));
		}
		return holder;
	}

	static Texture2D Texture(string name)
	{
		return new Texture2D(40, 40) { name = name };
	}

	static GUIStyleAsset Style(string name)
	{
		GUIStyleAsset style = ScriptableObject.CreateInstance<GUIStyleAsset>();
		style.name = name;
		style.guiStyle.name = name;
		style.guiStyle.normal.background = Texture(name);
		style.guiStyle.normal.textColor = Color.white;
		return style;
	}

	static AudioAsset Audio(string name, Channel.Identifier channel)
	{
		AudioAsset asset = ScriptableObject.CreateInstance<AudioAsset>();
		asset.name = name;
		asset.clip = new AudioClip(name, 60f);
		asset.channelId = channel;
		return asset;
	}
}
