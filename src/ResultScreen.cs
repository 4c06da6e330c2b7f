/*
 * Shows the end-of-race results over a dimmed game view: the stage name, the race time, an award
 * or challenge rank, a leaderboard, and buttons to go back, challenge friends or post a challenge
 * result. Activate picks the challenge or global leaderboard depending on
 * SessionManager.currentChallenge, resolves the played stage and wires login events, saving the
 * game at once when already logged in. The challenge button is driven by a set of Set methods that
 * each fix its text, style, unlock flag and click subscription; only SetChallengesAvailable,
 * reached after a successful save, unlocks it. Posting a challenge result hands a message to the
 * hosting page and waits for OnChallengeResultPosted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class ResultScreen : InterfaceScreen {
	public MainMenu mainMenuScreen;
	public GUIStyleAsset bigButtonStyle;
	public GUIStyleAsset bigButtonDisabled;
	public GUIStyleAsset levelCompletedLabel;
	public GUIStyleAsset steelFontStyle;
	public GUIStyleAsset challengeInvitationText;
	public GUIStyleAsset separatorStyle;
	public GUIStyleAsset timeTextStyle;
	public GUIStyleAsset awardTextStyle;
	public GUIStyleAsset award2TextStyle;
	public GUIStyleAsset levelCompletedThumbStyle;
	public Texture2D backgroundImage;
	public Texture2D backgroundBorderImage;

	public LeaderboardScreen leaderboardScreen;
	public ChallengeLeaderboardScreen challengeLeaderBoardScreen;
	public GlobalLeaderboardScreen globalLeaderBoardScreen;
	

	private GUIStyle challengeButtonStyle;
	private string challengeButtonText;
	private bool isChallengeButtonUnlocked;

	private Stage playedStage;

	public List<Award> awards;

	private int newRank;

	private bool postingChallengeResult;
	private ShareStatus shareStatus;

	/// <summary>
	/// Every id this screen may subscribe, so Deactivate can unsubscribe all of them whatever state
	/// the buttons reached.
	/// </summary>
	private string[] buttonElements = new string[] {
			"results-challenge-friends",
			"results-main-menu",
			"results-post-to-facebook"
		};

	private string btn_challenge = "results-challenge-friends";
	private string btn_main =  "results-main-menu";
	private string btn_post = "results-post-to-facebook";

	/// <summary>
	/// Formats milliseconds as minutes, seconds and hundredths; 83456 ms gives 01:23:45, the
	/// integer division by ten dropping the last millisecond digit.
	/// </summary>
	public static string FormatedGameTime(int time) {
		TimeSpan t = TimeSpan.FromMilliseconds(time);
		return string.Format("{0:D2}:{1:D2}:{2:D2}", t.Minutes, t.Seconds, Mathf.RoundToInt((float)(t.Milliseconds/10)));
	}

	public override void Activate() {
		base.Activate();
		if (SessionManager.currentChallenge != null) {
			leaderboardScreen = challengeLeaderBoardScreen;
			// In a challenge the rank comes from inserting the last race time into the challenge
			// leaderboard; Draw shows it as #rank.
			newRank = leaderboardScreen.InsertScore(SessionManager.currentUserData, TravelData.LAST_TRAVEL_TIME_IN_MS);
		} else {
			leaderboardScreen = globalLeaderBoardScreen;
		}

		leaderboardScreen.Activate();


		// A challenge names its stage by id, so the menu's stage list must hold a stage with that
		// id or First throws.
		playedStage = SessionManager.currentChallenge == null ? mainMenuScreen.CurrentStage : 
			mainMenuScreen.stages.Where(s => (int)s.stageId == SessionManager.currentChallenge.levelId).First();

		buttonManager.SubscribeButton(btn_main, false);

		// The current login state is handled once before subscribing, so the button starts in the
		// right state and later logins or logouts update it.
		if (SessionManagerBase.loggedIn) {
			HandleOnLogin();
		} else {
			HandleOnLogout();
		}
		SessionManagerBase.onLogin += HandleOnLogin;
		SessionManagerBase.onLogout += HandleOnLogout;
	}

	public override void Deactivate() {
		base.Deactivate();
		leaderboardScreen.Deactivate();
		foreach (string buttonId in buttonElements) {
			buttonManager.UnsubscribeButton(buttonId);
		}

		SessionManagerBase.onLogin -= HandleOnLogin;
		SessionManagerBase.onLogout -= HandleOnLogout;
	}

	private void HandleOnLogin() {
		StartCoroutine(SaveGame());
	}

	private void HandleOnLogout() {
		// Stopping every coroutine also abandons a save, challenge creation or post still in
		// progress before the button falls back to the login prompt.
		StopAllCoroutines();
		SetLoginToChallenge();
	}

	private IEnumerator SaveGame() {
		SetGameSaving();
		if (SessionManager.currentChallenge == null) {
			yield return SessionManager.SaveGame(TravelData.LAST_TRAVEL_TIME_IN_MS, (int)playedStage.stageId);
		} else {
			yield return SessionManager.CompleteChallenge(SessionManager.currentChallenge, TravelData.LAST_TRAVEL_TIME_IN_MS);
		}

		// Success is judged by SessionManager.lastSavedGame after the call, not by a return value.
		if (SessionManager.lastSavedGame != null) {
			SetChallengesAvailable();
		} else {
			SetSaveError();
		}
	}

	private IEnumerator CreateChallenge() {
		// The challenge is built from the saved game plus the travel data; the button that starts
		// this is only unlocked after SaveGame set lastSavedGame.
		yield return SessionManager.CreateChallenge(SessionManager.lastSavedGame, TravelData.Instance.saveData());
		if (SessionManager.lastChallengeSuccessful) {
			SetChallengeCreated();
		} else {
			SetChallengeError();
		}
	}

	private Texture2D _black;
	/// <summary>
	/// Lazily built 1x1 black texture at 35% alpha, stretched over the whole screen in Draw to dim
	/// the scene behind the panel.
	/// </summary>
	private Texture2D black {
		get
		{
			if (_black == null) {
				_black = Imaging.blankTexture;
				_black = new Texture2D(1, 1, TextureFormat.ARGB32, false);
				var col = Color.black; col.a = 0.35f;
				_black.SetPixel(0, 0, col);
				_black.Apply();
			}
			return _black;
		}
	}

	

	public override void Draw()
	{
		GUI.DrawTexture(Master2D.screenRect, black, ScaleMode.StretchToFill);

		var backRect = Master2D.Rectangle("results-tab-background");
		backRect.xMin = -1;
		backRect.yMin = -1;
		backRect.yMax = Screen.height+1;
		GUI.DrawTexture(backRect, backgroundImage, ScaleMode.StretchToFill);
		
		var backBorderRect = new Rect(backRect.xMax, -1, backgroundBorderImage.width, Screen.height+2);	
		// The v range of rect height over texture height tiles the border vertically instead of
		// stretching it.
		var backBorderTexCoord = new Rect(0, 0, 1, backBorderRect.height / backgroundBorderImage.height);
		GUI.DrawTextureWithTexCoords(backBorderRect, backgroundBorderImage, backBorderTexCoord);
		
		var title = Localization.Translate("level_finished", new Localization.Replacement("level-name", playedStage.Name));
		TextUtils.LabelWithShadow(Master2D.Rectangle("results-level"), title.ToUpper(), levelCompletedLabel.guiStyle);
		TextUtils.LabelWithOverlay(Master2D.Rectangle("results-level"), title.ToUpper(), levelCompletedLabel.guiStyle, steelFontStyle.guiStyle.normal.background);
		
		TextUtils.LabelWithShadow(Master2D.Rectangle("results-race-time"), FormatedGameTime(TravelData.LAST_TRAVEL_TIME_IN_MS), timeTextStyle.guiStyle);
		TextUtils.LabelWithOverlay(Master2D.Rectangle("results-race-time"), FormatedGameTime(TravelData.LAST_TRAVEL_TIME_IN_MS), timeTextStyle.guiStyle, steelFontStyle.guiStyle.normal.background);
		GUI.Box(Master2D.Rectangle("results-time-award-separator"), string.Empty, separatorStyle.guiStyle);
		
		string award1 = string.Empty;
		string award2 = string.Empty;

		// Outside a challenge the second line stays empty; in a challenge the lines read the rank
		// message and #newRank.
		if (SessionManager.currentChallenge == null) {
			// Awards are judged on the shown race time, in seconds (TRAVEL_TIME is 0 once stopped).
			Award highestAward = Award.HighestAward(awards, TravelData.LAST_TRAVEL_TIME_IN_MS / 1000f);
			if (highestAward == null) {
				award1 =  Localization.Translate("no_award").ToUpper();
			} else {
				award1 = highestAward.Name.ToUpper();
			}
		} else {
			award1 = Localization.Translate("you_ranked").ToUpper();
			award2 = "#" + newRank;
		}

		TextUtils.LabelWithShadow(Master2D.Rectangle("results-race-award"), award1, awardTextStyle.guiStyle);
		TextUtils.LabelWithOverlay(Master2D.Rectangle("results-race-award"), award1, awardTextStyle.guiStyle, steelFontStyle.guiStyle.normal.background);

		TextUtils.LabelWithShadow(Master2D.Rectangle("results-race-award-2"), award2, award2TextStyle.guiStyle);
		TextUtils.LabelWithOverlay(Master2D.Rectangle("results-race-award-2"), award2, award2TextStyle.guiStyle, steelFontStyle.guiStyle.normal.background);
		
		GUI.Button(Master2D.Rectangle("results-challenge-friends"), challengeButtonText, challengeButtonStyle);
		// The unlock flag is cleared in the same frame as the click, so later clicks cannot start
		// a second CreateChallenge before its result arrives.
		if (buttonManager.WasClicked("results-challenge-friends") && isChallengeButtonUnlocked) {
			StartCoroutine(CreateChallenge());
			isChallengeButtonUnlocked = false;
		}
		
		GUI.Button(Master2D.Rectangle("results-main-menu"), Localization.Translate("back_to_menu").ToUpper(), bigButtonStyle.guiStyle);
		if (buttonManager.WasClicked("results-main-menu")){
			Application.LoadLevel("Menu");
		}

		if (SessionManager.currentChallenge != null) {
			// The style only shows the post button as disabled; clicks are gated by its
			// subscription and by the status check in _PostChallengeResult.
			var enable = SessionManager.lastSavedGame != null && shareStatus != ShareStatus.BUSY && shareStatus != ShareStatus.SUCCESS;
			var postButtonStyle = enable ? bigButtonStyle.guiStyle : bigButtonDisabled.guiStyle;
			GUI.Button(Master2D.Rectangle("results-post-to-facebook"), Localization.Translate("button_post_to_wall").ToUpper(), postButtonStyle);
			if (buttonManager.WasClicked("results-post-to-facebook")){
				PostChallengeResult();
			}
		}

		leaderboardScreen.Draw();

	}

	/// <summary>
	/// All these setters write the same four fields; every one but SetChallengesAvailable disables
	/// and unsubscribes the challenge button.
	/// </summary>
	private void SetLoginToChallenge() {
		challengeButtonText = Localization.Translate("login_to_challenge_button").ToUpper();
		challengeButtonStyle = bigButtonDisabled.guiStyle;
		isChallengeButtonUnlocked = false;
		buttonManager.UnsubscribeButton(btn_challenge);
	}

	private void SetGameSaving() {
		challengeButtonText = Localization.Translate("saving_game").ToUpper();
		challengeButtonStyle = bigButtonDisabled.guiStyle;
		isChallengeButtonUnlocked = false;
		buttonManager.UnsubscribeButton(btn_challenge);
	}

	private void SetSaveError() {
		challengeButtonText = Localization.Translate("error_saving").ToUpper();
		challengeButtonStyle = bigButtonDisabled.guiStyle;
		isChallengeButtonUnlocked = false;
		buttonManager.UnsubscribeButton(btn_challenge);
	}

	private void SetChallengesAvailable() {
		challengeButtonText = Localization.Translate("challenge_friends").ToUpper();
		challengeButtonStyle = bigButtonStyle.guiStyle;
		isChallengeButtonUnlocked = true;
		buttonManager.SubscribeButton(btn_challenge, false);
		// The post button is only drawn in challenge mode, so it is subscribed only then.
		if (SessionManager.currentChallenge != null) {
			buttonManager.SubscribeButton(btn_post, false);
		}
	}

	private void SetChallengeCreated() {
		challengeButtonText = Localization.Translate("challenge_set").ToUpper();
		challengeButtonStyle = bigButtonDisabled.guiStyle;
		isChallengeButtonUnlocked = false;
		buttonManager.UnsubscribeButton(btn_challenge);
	}

	private void SetChallengeError() {
		challengeButtonText = Localization.Translate("error_creating_challenge").ToUpper();
		challengeButtonStyle = bigButtonDisabled.guiStyle;
		isChallengeButtonUnlocked = false;
		buttonManager.UnsubscribeButton(btn_challenge);
	}

	private Coroutine PostChallengeResult() {
		// Unsubscribing first stops repeated clicks from starting more posts while the share is
		// pending.
		buttonManager.UnsubscribeButton(btn_post);
		return StartCoroutine(_PostChallengeResult());
	}

	private IEnumerator _PostChallengeResult() {
		// A post already running or already succeeded is not repeated.
		if (shareStatus == ShareStatus.BUSY || shareStatus == ShareStatus.SUCCESS) yield break;

		shareStatus = ShareStatus.BUSY;

		// Lower time wins: the win message is chosen when the challenger's time is greater than
		// this race's.
		string key = SessionManager.currentChallenge.time > TravelData.LAST_TRAVEL_TIME_IN_MS ? 
			"post_to_wall_message_win" : "post_to_wall_message_lose";

		string message = Localization.Translate(key,
		    new Localization.Replacement("user-name", SessionManager.currentUserData.firstName),
		    new Localization.Replacement("challenger-name", SessionManager.currentChallenge.challenger.firstName),
		    new Localization.Replacement("user-time", FormatedGameTime(TravelData.LAST_TRAVEL_TIME_IN_MS)),
		    new Localization.Replacement("challenger-time", FormatedGameTime(SessionManager.currentChallenge.time)),
		    new Localization.Replacement("level-name", playedStage.Name)
		);

		if (Screen.fullScreen) Screen.fullScreen = false;

		// The page gets the message, the challenger's Facebook id, and this object's name with the
		// callback method name, so it can answer through OnChallengeResultPosted; the status stays
		// BUSY until then.
		Application.ExternalCall(
			"shareChallengeResult", 
			message, 
			SessionManager.currentChallenge.challenger.facebookId, 
			gameObject.name,
			"OnChallengeResultPosted"
		);
	}

	private void OnChallengeResultPosted(string response) {
		Debug.Log("[RESULTS] Share result: " + response);
		// The page reports "1" for a successful post; any other response counts as an error.
		if (response == "1") {
			shareStatus = ShareStatus.SUCCESS;
		} else {
			shareStatus = ShareStatus.ERROR;
		}

		var enable = SessionManager.lastSavedGame != null && shareStatus != ShareStatus.BUSY && shareStatus != ShareStatus.SUCCESS;
		// After an error with a saved game the button is subscribed again so the post can be
		// retried; after success it stays off.
		if (enable) {
			buttonManager.SubscribeButton(btn_post, false);
		}
	}

	/// <summary>
	/// NONE is the default before any post; BUSY covers the wait for the page's reply.
	/// </summary>
	private enum ShareStatus {
		NONE, BUSY, SUCCESS, ERROR
	}
}
