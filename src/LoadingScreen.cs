/*
 * Sits between stage selection and gameplay. On activation it picks the challenge or per-stage
 * leaderboard, starts its score download, decides which stage to load and starts watching that
 * scene's stream progress. DownloadLevel re-enables the ready-to-play button once the scene can be
 * loaded and the 0.5-second timer no longer holds the loop. Clicking that button runs InitLevel,
 * which fades out, adds the scene, destroys cleanupWhenLoaded and waits for level and challenge
 * readiness before it switches to nextScreen. isDownloadingDone and isInitializing gate both
 * buttons in Draw.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class LoadingScreen : InterfaceScreen
{
	public InterfaceScreen nextScreen;
	public MainMenu mainMenuScreen;
	public GUIStyleAsset textStyle;
	public GUIStyleAsset backgroundStyle;
	public GUIStyleAsset loadingLevelFrameStyle;
	public GUIStyleAsset steelFontStyle;
	public GUIStyleAsset loadingLabelStyle;
	public GUIStyleAsset loadingBarFrameStyle;
	public GUIStyleAsset loadingProgressLabelStyle;

	public GUIStyleAsset bigButtonStyle;
	public GUIStyleAsset bigButtonDisabledStyle;

	public GUIStyleAsset levelThumbStyle;

	/// <summary>
	/// Set in Activate to one of the two screens below, depending on whether a challenge is active.
	/// </summary>
	public LeaderboardScreen leaderboardsScreen;
	public ChallengeLeaderboardScreen challengeLeaderBoardScreen;
	public GlobalLeaderboardScreen globalLeaderBoardScreen;

	/// <summary>
	/// Destroyed in InitLevel only after the level scene has been added.
	/// </summary>
	public GameObject[] cleanupWhenLoaded = new GameObject[0];
	public Material progressMat;

	private string[] buttonElements = new string[]
	{
		"loading-main-menu-button",
		"loading-ready-to-play-button",
	};

	private float progress;
	private bool isDownloadingDone = false;
	private bool isInitializing = false;

	public override void Activate()
	{
		base.Activate();

		if (SessionManager.currentChallenge != null)
		{
			leaderboardsScreen = challengeLeaderBoardScreen;
		}
		else
		{
			leaderboardsScreen = globalLeaderBoardScreen;
		}

		leaderboardsScreen.Download();
		leaderboardsScreen.Activate();
		
		foreach(string element in buttonElements)
		{
			buttonManager.SubscribeButton(element);
		}

		// In a challenge, the stage is the first entry of mainMenuScreen.stages whose stageId
		// equals the challenge's levelId; First throws if no entry matches.
		if (SessionManager.currentChallenge == null)
		{
			// Load current level.
			GameStages.currentStage = mainMenuScreen.CurrentStage;
		}
		else
		{
			// Load challenge level.
			GameStages.currentStage = mainMenuScreen.stages.Where(s => (int) s.stageId == SessionManager.currentChallenge.levelId).First();
		}

		Debug.Log(string.Format("[LOADING] Loading '{0}' scene.", GameStages.currentStage.Name));
		StartCoroutine(DownloadLevel());

		GA.API.Design.NewEvent("GameLoading");
	}

	public override void Deactivate()
	{
		base.Deactivate();
		leaderboardsScreen.Deactivate();

		foreach(string element in buttonElements)
		{
			buttonManager.UnsubscribeButton(element);
		}
	}

	private IEnumerator DownloadLevel()
	{
		// The ready button is unsubscribed here and subscribed again only after the wait loop
		// ends.
		buttonManager.UnsubscribeButton("loading-ready-to-play-button");
		isDownloadingDone = false;
		progress = 0f;

		Timer minWaitTime = new Timer(0.5f);
		// Multiplying by the timer's progress keeps the bar from filling before the timer does: a
		// stream progress of 1.0 at a timer progress of 0.5 shows 0.5.
		while (!Application.CanStreamedLevelBeLoaded(GameStages.currentStage.SceneName) || minWaitTime)
		{
			progress = Application.GetStreamProgressForLevel(GameStages.currentStage.SceneName) * minWaitTime.progress;
			yield return null;
		}

		// We fake the progress a bit, since the load level additive won't take that long, even though we're actually still loading.
		progress = 1f;

		isDownloadingDone = true;
		buttonManager.SubscribeButton("loading-ready-to-play-button");
	}

	private IEnumerator InitLevel()
	{
		isInitializing = true;
		yield return FaderOnGUI.FadeTo(1f, 0.2f);

		// The scene is added, not swapped in, so this screen's objects stay alive until
		// cleanupWhenLoaded is destroyed below.
		AsyncOperation ao = Application.LoadLevelAdditiveAsync(GameStages.currentStage.SceneName);
		while (!ao.isDone)
		{
			yield return null;
		}

		foreach(GameObject cleanup in cleanupWhenLoaded)
		{
			Destroy(cleanup);
		}

		// LevelInitialization is optional; when one is found, its ready flag must turn true before
		// the screen switch.
		LevelInitialization levelInitialization = Hierarchy.GetComponentWithTag<LevelInitialization>();
		if (levelInitialization != null)
		{
			while (!levelInitialization.ready)
			{
				yield return null;
			}
		}

		// If we're in a challenge, wait for all dependencies to be ready.
		if(SessionManager.currentChallenge != null)
		{
			while(!SessionManager.challengeLoaded)
			{
				yield return null;
			}
		}

		// While isInitializing was set, Draw ignored both buttons.
		isInitializing = false;
		manager.ActivateScreen(nextScreen, false);
	}

	public override void Draw()
	{
		// Background.
		GUI.DrawTexture(Master2D.screenRect, backgroundStyle.guiStyle.normal.background, ScaleMode.ScaleAndCrop);

		// "Loading first level"-label.
		string levelNameLabel = Localization.Translate("loading_part_label").ToUpper() + " " + GameStages.currentStage.Name + " " + Localization.Translate("level_label").ToUpper();
		TextUtils.LabelWithShadow(Master2D.Rectangle("loading-level-label"), levelNameLabel, loadingLabelStyle.guiStyle);
		TextUtils.LabelWithOverlay(Master2D.Rectangle("loading-level-label"), levelNameLabel, loadingLabelStyle.guiStyle, steelFontStyle.guiStyle.normal.background);

		// Level thumbnail.
		GUI.DrawTexture(Master2D.Rectangle("loading-level"), GameStages.currentStage.levelThumb);
		GUI.Box(Master2D.Rectangle("loading-level"), string.Empty, loadingLevelFrameStyle.guiStyle);

		// Progression-label.
		TextUtils.LabelWithShadow(Master2D.Rectangle("loading-progression-label"), Localization.Translate("progression_label").ToUpper(), loadingProgressLabelStyle.guiStyle);
		TextUtils.LabelWithOverlay(Master2D.Rectangle("loading-progression-label"), Localization.Translate("progression_label").ToUpper(), loadingProgressLabelStyle.guiStyle, steelFontStyle.guiStyle.normal.background);

		// Loading bar.
		GUI.Box(Master2D.Rectangle("loading-bar"), string.Empty, loadingBarFrameStyle.guiStyle);
		
		// Back to main menu button.
		GUI.Button(Master2D.Rectangle("loading-main-menu-button"), Localization.Translate("main_menu").ToUpper(), bigButtonStyle.guiStyle);

		// StopAllCoroutines stops only coroutines started on this component, such as
		// DownloadLevel; the leaderboard's download runs on its own component. The isInitializing
		// check keeps this button from interrupting the additive load.
		if (buttonManager.WasClicked("loading-main-menu-button") && !isInitializing)
		{
			StopAllCoroutines();
			manager.ActivateScreen(mainMenuScreen);
		}
		
		// Ready, play button.
		GUI.Button(Master2D.Rectangle("loading-ready-to-play-button"), Localization.Translate("ready_to_play").ToUpper(), isDownloadingDone ? bigButtonStyle.guiStyle : bigButtonDisabledStyle.guiStyle);

		// The button is always drawn but acts only after DownloadLevel has finished and while no
		// InitLevel is running, so InitLevel cannot be started twice.
		if(buttonManager.WasClicked("loading-ready-to-play-button") && isDownloadingDone && !isInitializing)
		{
			StartCoroutine(InitLevel());
		}

		// Draw the hax progress bar.
		progressMat.SetFloat("_AlphaCut", progress);
		// The bar's fill comes from the _AlphaCut value just set from progress, not from the size
		// of the rectangle.
		GUIUtils.Draw(Master2D.Rectangle("loading-bar"), progressMat);

		// Draw the leaderboard
		leaderboardsScreen.Draw();
	}
}
