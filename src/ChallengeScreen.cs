/*
 * Shows the player's challenges three at a time, with page arrows, accept and remove links, and a
 * button back to the main menu. Activate loads the list through SessionManager when needed.
 * ManageChallengeButtons then registers button names with buttonManager, and Draw later polls
 * those same names with WasClicked, so the two must build identical names. CurrentTab and
 * ChallengeOffset together pick the visible rows. Every page change or removal runs as a coroutine
 * that fades the rows out, changes state and fades them back in, while animating blocks input. A
 * logout sends the player back to the previous screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChallengeScreen : InterfaceScreen
{
    public InterfaceScreen nextScreen;
    public InterfaceScreen previousScreen;

    public GUIStyleAsset backgroundStyle;
    public GUIStyleAsset bigButtonStyle;
    public GUIStyleAsset steelFontStyle;
    public GUIStyleAsset oldChallengesNotificationStyle;
    public GUIStyleAsset challengesTextStyle;
    public GUIStyleAsset challengeTabStyle;
    public GUIStyleAsset nextScreeenButtonStyle;
    public GUIStyleAsset nextScreeenButtonDisabledStyle;
    public GUIStyleAsset nextScreeenButtonCurrentStyle;
    public GUIStyleAsset previousScreenButtonStyle;
    public GUIStyleAsset previousScreenButtonDisabledStyle;
    public GUIStyleAsset previousScreenButtonCurrentStyle;
    public GUIStyleAsset razorSeparatorStyle;
    public GUIStyleAsset challengesTabTextStyle;
    public GUIStyleAsset challengesTabLinkStyle;
    public GUIStyleAsset removeButtonStyle;
    
    public Texture2D photoFrame;
    
    private int _challengeOffset = 0;
    private int _currentTab = 0;
    /// <summary>
    /// Clamped to a valid list index, or 0 for an empty list: with 7 challenges, page 2 asks for 6
    /// and keeps it, while 9 would become 6.
    /// </summary>
    private int ChallengeOffset
    {
        get { return _challengeOffset; }
        set
        {
            _challengeOffset = Mathf.Clamp(value, 0, Mathf.Max(SessionManager.challenges.Count -1, 0));
        }
    }
    
    /// <summary>
    /// Rows per page, and also the number of accept/remove button slots that Draw,
    /// ManageChallengeButtons and Deactivate loop over.
    /// </summary>
    private const int challengesPerTab = 3;
    
    /// <summary>
    /// The last tab's index: 7 challenges give 2, 6 give 1.
    /// </summary>
    private int NumTabs
    {
        get
        {
            // Integer division truncates toward zero, so an empty list gives (0 - 1) / 3 = 0 and
            // still has one page, tab 0.
            return (SessionManager.challenges.Count - 1) / challengesPerTab;
        }
    }
    
    private bool HasNextPage
    {
        get
        {
            // Tabs run 0 through NumTabs inclusive.
            return CurrentTab < NumTabs;
        }
    }
    
    private bool HasPrevPage
    {
        get
        {
            return CurrentTab > 0;
        }
    }
    
    private int CurrentTab
    {
        get
        {
            return _currentTab;
        }
        set
        {
            // Clamped against NumTabs only when set; the stored value is not rechecked if the list
            // later shrinks, which is what DoRemoveChallenge tests for.
            _currentTab = Mathf.Clamp(value, 0, NumTabs);
        }
    }
    
    /// <summary>
    /// True while a fade-driven page change or removal runs; Draw disables the menu, accept, remove
    /// and arrow buttons while it is set.
    /// </summary>
    private bool animating = false;

    /// <summary>
    /// Button names that Master2D uses for rectangles and buttonManager uses for clicks; Deactivate
    /// repeats them as literals.
    /// </summary>
    private string prevButton = "challenges-previous-button";
    private string nextButton = "challenges-next-button";

    /// <summary>
    /// Alpha applied to the challenge rows in Draw; Fade moves it between 1 and 0.
    /// </summary>
    private float buttonAlpha =  1;

    public override void Activate()
    {
        if(SessionManagerBase.loggedIn)
        {
            HandleOnLogin();
        }
        else
        {
            // Handed back: there is no challenge list to manage while logged out.
            HandleOnLogout();
            return;
        }
        
        // Subscribed only on the logged-in path; Deactivate removes them anyway, which is a no-op
        // in C# for handlers never added.
        SessionManagerBase.onLogin += HandleOnLogin;
        SessionManagerBase.onLogout += HandleOnLogout;

		// Only the main menu button is registered here; row and arrow buttons are registered by
		// ManageChallengeButtons once the list exists.
		buttonManager.SubscribeButton("loading-main-menu-button", false);
	}

    public override void Deactivate()
    {
        SessionManagerBase.onLogin -= HandleOnLogin;
        SessionManagerBase.onLogout -= HandleOnLogout;

        buttonManager.UnsubscribeButton("loading-main-menu-button");
        buttonManager.UnsubscribeButton("challenges-previous-button");
		buttonManager.UnsubscribeButton("challenges-next-button");
		
		// Row buttons are named by slot index 0 to 2, not by challenge, so the same names are
		// reused on every page.
		for(int i = 0; i < challengesPerTab; i++)
		{
			buttonManager.UnsubscribeButton("challenges-" + i + "-accept");
		}
	}

    private void HandleOnLogin()
    {
        StartCoroutine(LoadChallenges());
    }

    /// <summary>
    /// A challenge link opens this screen before the challengers bar has loaded the list.
    /// </summary>
    IEnumerator LoadChallenges()
    {
        // Loads only when no list is held yet; an existing SessionManager.challenges is reused
        // without a refresh before the buttons are registered for the current tab.
        if(SessionManager.challenges == null) yield return SessionManager.LoadChallenges();
        ManageChallengeButtons();
    }

    private void HandleOnLogout()
    {
        PreviousScreen();
    }

    /// <summary>
    /// Arguments are packed into one Vector3 because coroutines started by name accept a single
    /// parameter: y is the target alpha and z the seconds for a full 0-to-1 swing. The duration
    /// scales with the distance left, so 1 to 0 with z 0.1 takes 0.1 s and 0.4 to 0 takes 0.04 s.
    /// </summary>
    IEnumerator Fade(Vector3 input)
    {
        float src = buttonAlpha;
        float dst = input.y;
        float rem = Mathf.Abs(buttonAlpha - dst);
        
        Timer t = new Timer(input.z * rem);
        
        // Lerps from the starting alpha by the timer's progress each frame; the assignment after
        // the loop snaps to the exact target.
        while(t)
        {
            buttonAlpha = Mathf.Lerp(src, dst, t.progress);
            yield return null;
        }
        
        buttonAlpha = dst;
    }

    /// <summary>
    /// With 7 challenges on tab 1, an increment of 1 gives tab 2 and offset 6, so only one row
    /// shows; a step past either end is clamped away.
    /// </summary>
    IEnumerator ToNewScreen(int increment)
	{
		animating = true;
        yield return StartCoroutine("Fade", new Vector3(1, 0, 0.1f));
        
        CurrentTab += increment;
        
		ChallengeOffset = CurrentTab * challengesPerTab;
		ManageChallengeButtons();
		
		// Lets one frame pass with the new rows, still at alpha 0, before the fade-in begins.
		yield return null;

        yield return StartCoroutine("Fade", new Vector3(0, 1, 0.1f));

        animating = false;
    }

    /// <summary>
    /// Row and arrow buttons act through buttonManager.WasClicked rather than GUI.Button's return
    /// value, while the main menu button uses the GUI.Button result directly.
    /// </summary>
    public override void Draw()
    {
        GUI.DrawTexture(Master2D.screenRect, backgroundStyle.guiStyle.normal.background, ScaleMode.ScaleAndCrop);

        string screenTitle = Localization.Translate("challenges_label").ToUpper();
		// Each label is drawn twice at the same rectangle, first as a shadow and then with the
		// steel texture overlaid.
		TextUtils.LabelWithShadow(Master2D.Rectangle("challenges-label"), screenTitle, challengesTextStyle.guiStyle); 
		TextUtils.LabelWithOverlay(Master2D.Rectangle("challenges-label"), screenTitle, challengesTextStyle.guiStyle, steelFontStyle.guiStyle.normal.background); 

		string notification = Localization.Translate("old_challenges_notification").ToUpper();
		TextUtils.LabelWithShadow(Master2D.Rectangle("challenges-old-notification-label"), notification, oldChallengesNotificationStyle.guiStyle); 
		TextUtils.LabelWithOverlay(Master2D.Rectangle("challenges-old-notification-label"), notification, oldChallengesNotificationStyle.guiStyle, steelFontStyle.guiStyle.normal.background);

		GUI.enabled = !animating;
		if(GUI.Button(Master2D.Rectangle("loading-main-menu-button"), Localization.Translate("main_menu").ToUpper(), bigButtonStyle.guiStyle))
		{
			PreviousScreen();
		}
		GUI.enabled = true;

		GUI.Box(Master2D.Rectangle("challenges-separator-left"), string.Empty, razorSeparatorStyle.guiStyle);
		GUI.Box(Master2D.Rectangle("challenges-separator-right"), string.Empty, razorSeparatorStyle.guiStyle);


		GUI.enabled = true;
		// No list while it loads, or once logged out while the screen fades back.
		if(SessionManager.challenges == null) return;
		
		for(int i = 0; i < challengesPerTab; i++)
		{
		    // Tinting every row with buttonAlpha lets Fade dim the whole row, including its photo
		    // and text.
		    Color col = Color.white; col.a = buttonAlpha;
		    GUI.color = col;
            
            // Skips slots past the end of the list: on the last page of 7 challenges (offset 6),
            // only slot 0 draws.
            if(ChallengeOffset  + i < SessionManager.challenges.Count)
            {
				string tab = "challenges-" + i;
				GUI.Box(Master2D.Rectangle(tab), string.Empty, challengeTabStyle.guiStyle);
                string photoFrame = "challenges-" + i + "-photo-frame";
				GUI.DrawTexture(Master2D.Rectangle(photoFrame), this.photoFrame);
				string photo = "challenges-" + i + "-photo";
				// DrawTexture's default scale mode stretches the picture to fill the photo
				// rectangle.
				GUI.DrawTexture(Master2D.Rectangle(photo), SessionManager.challenges[ChallengeOffset + i].challenger.picture);
            
				string text = "challenges-" + i + "-text";
				// levelId is cast to GameStagesEnum to look up the stage name, which is lowercased
				// into the sentence next to the challenger's name.
				string notificationText = Localization.Translate("challenge_notification_full", new Localization.Replacement("challenger", SessionManager.challenges[ChallengeOffset + i].challenger.name), new Localization.Replacement("level-name", GameStages.GetStageName((GameStagesEnum)SessionManager.challenges[ChallengeOffset + i].levelId).ToLower()));
				GUI.Label(Master2D.Rectangle(text), notificationText, challengesTabTextStyle.guiStyle);            
            
				string accept = "challenges-" + i + "-accept";
				// Accept and remove stay disabled during animations so that a click cannot act on
				// a row that is fading or changing.
				GUI.enabled = !animating; 
				GUI.Button(Master2D.Rectangle(accept), Localization.Translate("accept_challenge").ToUpper(), challengesTabLinkStyle.guiStyle);
				if(buttonManager.WasClicked(accept))
				AcceptChallenge(SessionManager.challenges[ChallengeOffset + i]);
				
				string remove = "challenges-" + i + "-remove";
				GUI.Button(Master2D.Rectangle(remove), string.Empty, removeButtonStyle.guiStyle);
				// The Challenge object is captured at click time, so rows shifting afterwards do
				// not change which one is removed.
				if(buttonManager.WasClicked(remove))
				RemoveChallenge(SessionManager.challenges[ChallengeOffset + i]);

				GUI.enabled = true;
            }
        }
        
        // Resets the tint so the page arrows are not dimmed by the row fade.
        GUI.color = new Color(1, 1, 1, 2);
        
        bool interactable = HasNextPage && !animating;
        if(interactable)
        {
		    // The current-style fields are reassigned every frame to the enabled or disabled
		    // asset, so any inspector value on them is overwritten.
		    nextScreeenButtonCurrentStyle = nextScreeenButtonStyle;
        }
        else
        {
		    nextScreeenButtonCurrentStyle = nextScreeenButtonDisabledStyle;
        }
        GUI.enabled = interactable;
        
        GUI.Button(Master2D.Rectangle(nextButton), string.Empty, nextScreeenButtonCurrentStyle.guiStyle);

        // A click is only reported when ManageChallengeButtons has subscribed this arrow, which
        // happens only while HasNextPage holds.
        if(buttonManager.WasClicked(nextButton))
        {
		    NextPage();
        }

        interactable = HasPrevPage && !animating;
        if(interactable)
        {
		    previousScreenButtonCurrentStyle = previousScreenButtonStyle;
        }
        else
        {
		    previousScreenButtonCurrentStyle = previousScreenButtonDisabledStyle;
        }
        GUI.enabled = interactable;
		
		GUI.Button(Master2D.Rectangle(prevButton), string.Empty, previousScreenButtonCurrentStyle.guiStyle);

        if(buttonManager.WasClicked(prevButton))
        {
		    PrevPage();
        }
    }

	/// <summary>
	/// Started by name so that the single Challenge argument passes through StartCoroutine(string,
	/// object).
	/// </summary>
	void RemoveChallenge(Challenge challenge)
	{
		StartCoroutine("DoRemoveChallenge", challenge);
	}
	
    /// <summary>
    /// With 7 challenges on tab 2, removing the only visible one leaves 6, NumTabs drops to 1 while
    /// CurrentTab still reads 2, so the screen steps back to tab 1.
    /// </summary>
    IEnumerator DoRemoveChallenge(Challenge challenge)
    {
		animating = true;
		yield return StartCoroutine("Fade", new Vector3(1, 0, 0.1f));
		
        yield return StartCoroutine("RemoveChallengeCo", challenge);

		// After removal, it steps back only when the page it is on no longer exists.
		if(CurrentTab > NumTabs)
		{
			// no more challenges...
			Debug.Log("No challenges remaining this page!");
			// Yielding on the page change waits for its own fade out and in before this method's
			// final fade.
			yield return PrevPage();
		}
		
		yield return StartCoroutine("Fade", new Vector3(0, 1, 0.1f));
		
		animating = false;
    }
	
	/// <summary>
	/// Both return the started coroutine so that callers such as DoRemoveChallenge can wait for the
	/// page change to finish.
	/// </summary>
	Coroutine NextPage()
	{
		return StartCoroutine(ToNewScreen(1));
	}
	
	Coroutine PrevPage()
	{
		return StartCoroutine(ToNewScreen(-1));
	}
	
    /// <summary>
    /// Releases and then re-subscribes the row buttons for the current offset, so only filled slots
    /// can report clicks; each arrow is subscribed only if its direction has a page. Must run after
    /// CurrentTab and ChallengeOffset change, and needs a non-null list.
    /// </summary>
    void ManageChallengeButtons()
    {
        for(int i = 0; i < challengesPerTab; i++)
        {
            string accept = "challenges-" + i + "-accept";
            string remove = "challenges-" + i + "-remove";
            buttonManager.UnsubscribeButton(accept);
            buttonManager.UnsubscribeButton(remove);
        
            if(ChallengeOffset + i < SessionManager.challenges.Count)
            {
                buttonManager.SubscribeButton(accept, false);
                buttonManager.SubscribeButton(remove, false);
            }
        }
        
        if(HasPrevPage)
        {
            buttonManager.SubscribeButton(prevButton, false);
        }
        else
        {
            buttonManager.UnsubscribeButton(prevButton);
        }

        if(HasNextPage)
        {
            buttonManager.SubscribeButton(nextButton, false);
        }
        else
        {
            buttonManager.UnsubscribeButton(nextButton);
        }
    }
    
    /// <summary>
    /// Wraps SessionManager.RemoveChallenge so that it can be started and awaited by name.
    /// </summary>
    IEnumerator RemoveChallengeCo(Challenge c)
    {
        yield return SessionManager.RemoveChallenge(c);
    }

    void PreviousScreen()
    {
        manager.ActivateScreen(previousScreen);
    }

    void NextScreen()
    {
        manager.ActivateScreen(nextScreen);
    }

    /// <summary>
    /// Marks the challenge accepted in SessionManager before moving on to nextScreen.
    /// </summary>
    void AcceptChallenge(Challenge c)
    {
        SessionManager.AcceptChallenge(c);
        NextScreen();
    }
}
