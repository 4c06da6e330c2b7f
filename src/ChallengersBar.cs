/*
 * Draws a challenges tab that shows a login prompt, a loading or error message, or the first
 * challenge with links to accept it or view all of them. Login and logout events drive a small
 * state machine. Each change goes through SetState, which slides the tab down out of view, swaps
 * in a new State snapshot and slides it back. offset holds the slide position, and Draw turns it
 * into a vertical GUI.matrix shift. Loading runs as a named coroutine so that a login or the retry
 * link can restart it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChallengersBar : InterfaceScreen
{
	/// <summary>
	/// Snapshot taken when a transition starts: the target type, the first challenge and the list
	/// size, so Draw never reads the live list.
	/// </summary>
	private struct State
	{
		public enum Type
		{
			LOGGED_OUT,
			LOADING,
			LOADED,
			ERROR
		};			

		public Type type;
		public Challenge mainChallenge;
		public int totalChallenges;

		public State(Type type, Challenge mainChallenge, int totalChallenges)
		{
			this.type = type;
			this.mainChallenge = mainChallenge;
			this.totalChallenges = totalChallenges;
		}
	};

    public InterfaceScreen challengeLoadingScreen;
    public InterfaceScreen challengeOverviewScreen;
    
    public GUIStyleAsset steelFontStyle;
    public GUIStyleAsset challengesTabStyle;
	public GUIStyleAsset challengesTabTextStyle;
	public GUIStyleAsset challengesTabCondensedTextStyle;
    public GUIStyleAsset challengesTabLinkStyle;
	public Texture2D photoFrame;
	/// <summary>
	/// Slide position: 0 fully shown, 1 pushed down out of view.
	/// </summary>
	private float offset = 0;

	private State state = new State();

    public override void Activate()
    {
        InitBar();
        SessionManagerBase.onLogin += HandleOnLogin;
        SessionManagerBase.onLogout += HandleOnLogout;
        
        // Already logged in means no login event will come, so the load is started directly.
        if(SessionManagerBase.loggedIn)
        {
            HandleOnLogin();
        }
    }

    public override void Deactivate()
    {
        SessionManagerBase.onLogin -= HandleOnLogin;
        SessionManagerBase.onLogout -= HandleOnLogout;
        
        // Stops any load and any slide; offset stays wherever it stopped until InitBar resets it
        // to 1 on the next Activate.
        StopAllCoroutines();
    }
    
    void HandleOnLogin()
    {
        // Stopping by name first keeps only one load running when logins repeat.
        StopCoroutine("LoadChallenges");
        StartCoroutine("LoadChallenges");
    }
    
    void HandleOnLogout()
    {
        SetState(State.Type.LOGGED_OUT);
    }

    IEnumerator LoadChallenges()
    {
        // Go into loading state
		SetState(State.Type.LOADING);
		yield return SessionManager.LoadChallenges();
		// A null list after loading counts as a failure; an empty list counts as success, and Draw
		// shows the empty message.
		SetState(SessionManager.challenges != null ? State.Type.LOADED : State.Type.ERROR);
    }

    private void InitBar()
    {
		// Starts hidden so that the first SetState slides the tab in: the hide pass goes from 1 to
		// 1 in zero time, then the show pass takes 0.2 s.
		offset = 1;
		state.type = State.Type.LOGGED_OUT;
		SetState(State.Type.LOGGED_OUT);
    }
    
	public override void Draw()
	{
        Matrix4x4 oldMatrix = GUI.matrix;
		// The shift is the distance from the tab's top to the screen bottom, times offset: on a
		// 768-pixel screen with the tab at y 600, offset 1 moves it down 168 pixels and 0.5 moves
		// it 84.
		Matrix4x4 m = Matrix4x4.TRS(new Vector3(0, (Screen.height - Master2D.Rectangle("menu-challenges-tab").y) * offset, 0), Quaternion.identity, Vector3.one);
		// Multiplied onto the current matrix, and the saved matrix is restored at the end so later
		// GUI is unaffected.
		GUI.matrix = GUI.matrix * m;

		GUI.Box(Master2D.Rectangle("menu-challenges-tab"), string.Empty, challengesTabStyle.guiStyle);
		
		switch(state.type)
		{
			case State.Type.LOGGED_OUT:
			{
				string txt = Localization.Translate("login_to_challenge").ToUpper();
				TextUtils.LabelWithShadow(Master2D.Rectangle("menu-challenges-tab"), txt, challengesTabTextStyle.guiStyle);
				TextUtils.LabelWithOverlay(Master2D.Rectangle("menu-challenges-tab"), txt, challengesTabTextStyle.guiStyle, steelFontStyle.guiStyle.normal.background);
			}
			break;

			case State.Type.LOADING:
			{
				string txt = Localization.Translate("challengers_loading");
				TextUtils.LabelWithShadow(Master2D.Rectangle("menu-challenger-invitation"), txt, challengesTabCondensedTextStyle.guiStyle);
			}
			break;

			case State.Type.LOADED:
			{
				if(state.totalChallenges == 0)
				{
					string txt = Localization.Translate("challengers_empty");
					TextUtils.LabelWithShadow(Master2D.Rectangle("menu-challenger-invitation"), txt, challengesTabCondensedTextStyle.guiStyle);
				}
				else
				{
					GUI.DrawTexture(Master2D.Rectangle("menu-challenger-photo-frame"), photoFrame);
					GUI.DrawTexture(Master2D.Rectangle("menu-challenger-photo"), state.mainChallenge.challenger.picture, ScaleMode.ScaleAndCrop);
					string txt = Localization.Translate("challenge_notification", new Localization.Replacement("challenger", state.mainChallenge.challenger.firstName));
					TextUtils.LabelWithShadow(Master2D.Rectangle("menu-challenger-invitation"), txt, challengesTabCondensedTextStyle.guiStyle);
					if(GUI.Button(Master2D.Rectangle("menu-challenge-accept"), Localization.Translate("accept_challenge").ToUpper(), challengesTabLinkStyle.guiStyle))
					{
						AcceptChallenge(state.mainChallenge);
					}

					// The total in parentheses comes from the snapshot, not the live list.
					if(GUI.Button(Master2D.Rectangle("menu-challenges-view"), Localization.Translate("view_challenges").ToUpper() + "(" + state.totalChallenges + ")", challengesTabLinkStyle.guiStyle))
					{
						manager.ActivateScreen(challengeOverviewScreen);
					}
				}
			}
			break;

			case State.Type.ERROR:
			default:
			{
				string txt = Localization.Translate("challengers_error");
				TextUtils.LabelWithShadow(Master2D.Rectangle("menu-challenger-invitation"), txt, challengesTabCondensedTextStyle.guiStyle);
				string prompt = Localization.Translate("error_retry").ToUpper();
         	    if(GUI.Button(Master2D.Rectangle("menu-challenges-view"), prompt, challengesTabLinkStyle.guiStyle))
         	    {
         	        // Started by name and stopped first, so a retry never runs beside another load.
         	        StopCoroutine("LoadChallenges");
         	        StartCoroutine("LoadChallenges");
                }
			}
			break;
		}

		GUI.matrix = oldMatrix;
    }

    private void AcceptChallenge(Challenge c)
    {
        SessionManager.AcceptChallenge(c);
        manager.ActivateScreen(challengeLoadingScreen);
    }

	/// <summary>
	/// Stops any running transition so the newest request wins.
	/// </summary>
	private Coroutine SetState(State.Type targetState)
	{
		StopCoroutine("AnimateOffset");
		StopCoroutine("AnimateState");
		return StartCoroutine("AnimateState", targetState);
	}

	private IEnumerator AnimateState(State.Type targetState)
	{
		// Read before the slide-out begins; it holds a challenge only when logged in with a
		// non-empty list, and otherwise a count of 0.
		State newState = SessionManagerBase.loggedIn && SessionManager.challenges != null && SessionManager.challenges.Count > 0 ? new State(targetState, SessionManager.challenges[0], SessionManager.challenges.Count) : new State(targetState, null, 0);

		StopCoroutine("AnimateOffset");
		// The state is swapped while hidden, so the content never changes on screen.
		yield return StartCoroutine("AnimateOffset", false);
		state = newState;
		StopCoroutine("AnimateOffset");
		yield return StartCoroutine("AnimateOffset", true);
	}

	private IEnumerator AnimateOffset(bool visible)
	{
		float start = offset;
		float tgt = visible ? 0 : 1;
		// Duration scales with the distance left: a full move takes 0.2 s, and a move from 0.5
		// takes 0.1 s.
		Timer t = new Timer(0.2f * Mathf.Abs(tgt - start), true);
		while(t)
		{
			offset = Mathf.Lerp(start, tgt, t.progress);
			yield return null;
		}
		offset = tgt;
	}
}
