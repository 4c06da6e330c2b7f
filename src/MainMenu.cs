/*
 * Level selection runs on a circular buffer of stages. The buffer's element at index 1 is the
 * current stage, and a presentation list, the buffer with its first element repeated at the end,
 * is drawn as a row of thumbnails. The arrow buttons start a short animation that shifts the
 * layout's column widths, restores them and then rotates the buffer, with isScrolling blocking
 * overlapping scrolls. Activating the screen clears the finished challenge's data; choosing a
 * playable stage opens nextScreen and sends an analytics event for known scenes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Main menu for the games. Is the first thing you'll see when you start playing and handles your selection for a level.
/// </summary>
public class MainMenu : InterfaceScreen
{
	public GUIStyleAsset levelSelectLabelStyle;
	public GUIStyleAsset backgroundStyle;
	public GUIStyleAsset selectionFrameStyle;
	public GUIStyleAsset nextLevelButtonStyle;
	public GUIStyleAsset previousLevelButtonStyle;
	public GUIStyleAsset lockedLevelStyle;
	public GUIStyleAsset unlockedLevelStyle;
	public GUIStyleAsset levelNameLabelStyle;
	public GUIStyleAsset steelFontStyle;
	public GUIStyleAsset playButtonStyle;

	public InterfaceScreen nextScreen;

	public ChallengersBar challengersBar;

	public List<Stage> stages;
	/// <summary>
	/// Rotated on each scroll; its order decides both CurrentStage and the thumbnail row.
	/// </summary>
	private CircularBuffer<Stage> stagesBuffer;
	/// <summary>
	/// Rebuilt after every rotation: if the buffer enumerates A, B, C, this list is A, B, C, A, so
	/// the row wraps and B, at index 1, is CurrentStage.
	/// </summary>
	private List<Stage> presStages;

	private bool isScrolling = false;
	private string[] buttonElements = new string[]
	{
		"menu-next-level-button", 
		"menu-previous-level-button",
		"menu-load-level-button", 
	};

	public Stage CurrentStage
	{
		get
		{
			// Index 1 rather than 0 gives the current stage a drawn thumbnail on each side in the
			// wrapped row.
			return stagesBuffer.ElementAt(1);
		}
	}

	private void RebuildPresentation()
	{
		presStages = stagesBuffer.ToList();
		presStages.Add(stagesBuffer.ElementAt(0));
	}
	
	/// <summary>
	/// Builds the buffer from the inspector list as soon as the component loads.
	/// </summary>
	protected void Awake()
	{
		stagesBuffer = new CircularBuffer<Stage>(stages.ToArray());
		RebuildPresentation();
	}
	
	public override void Activate()
	{
		base.Activate();
		challengersBar.Activate();

		// Clear the data for the current challenge. If we're here, the challenge has finished.
		SessionManager.ClearCurrentChallengeData();

		foreach(string element in buttonElements)
		{
			buttonManager.SubscribeButton(element);
		}
	}

	public override void Deactivate()
	{
		base.Deactivate();
		challengersBar.Deactivate();

		foreach(string element in buttonElements)
		{
			buttonManager.UnsubscribeButton(element);
		}
	}

	public void ScrollForward()
	{
		StartCoroutine(Scroll());
	}

	public void ScrollBackward()
	{
		StartCoroutine(Scroll(true));
	}

	private IEnumerator Scroll(bool inverse = false)
	{
		isScrolling = true;

		List<float> originalColumnWidth = new List<float>();
		// The original widths are copied first so they can be restored exactly after the
		// animation; the loop covers GetColumnCount + 1 widths.
		for(int i = 0; i < Master2D.GetColumnCount("menu-select-level") + 1; ++i)
		{
			originalColumnWidth.Add(Master2D.GetElement2D("menu-select-level").tableSettings.columnWidths[i]);
		}

		// Forward scrolling lerps each width from w to w - 1 and backward from w to w + 1 by
		// scrollTimer.progress over 0.2 seconds; a forward width of 2 therefore ends near 1.
		int offset = inverse ? 1 : -1;
		Timer scrollTimer = new Timer(0.2f);
		while(scrollTimer)
		{
			for(int i = 0; i < Master2D.GetColumnCount("menu-select-level") + 1; ++i)
			{
				float lerp = Mathf.Lerp(originalColumnWidth[i], originalColumnWidth[i] + offset, scrollTimer.progress);
				Master2D.GetElement2D("menu-select-level").tableSettings.columnWidths[i] = lerp;
			}
			yield return null;
		}

		// Putting the saved list back undoes the animation, and the buffer rotation below then
		// shows the new order at normal widths.
		Master2D.GetElement2D("menu-select-level").tableSettings.columnWidths = originalColumnWidth;

		// Backward re-inserts the last element and forward the first, through the buffer's Insert
		// and InsertBackwards. presStages must then be rebuilt, or the row would keep the old
		// order.
		if (inverse)
			stagesBuffer.Insert(stagesBuffer.ElementAt(stagesBuffer.Capacity - 1));
		else
			stagesBuffer.InsertBackwards(stagesBuffer.ElementAt(0));

		RebuildPresentation();
		isScrolling = false;
	}

	private void NextScreen()
	{
		manager.ActivateScreen(nextScreen);
		SendAnalytics();
	}

	/// <summary>
	/// Only the three listed scene names send an event; any other scene returns without one.
	/// </summary>
	private void SendAnalytics()
	{
		string designEvent = string.Empty;

		switch (CurrentStage.SceneName)
		{
			case "GameCity":
				designEvent = "Level 1 Selected";
				break;
			case "GameCanyon":
				designEvent = "Level 2 Selected";
				break;
			case "GameSpace":
				designEvent = "Level 3 Selected";
				break;
			default:
				return;
		}

		GA.API.Design.NewEvent(designEvent);
    }

	public override void Draw()
	{
		// Background.
		GUI.DrawTexture(Master2D.screenRect, backgroundStyle.guiStyle.normal.background, ScaleMode.ScaleAndCrop);

		// "Select level"-label.
		TextUtils.LabelWithShadow(Master2D.Rectangle("menu-select-level-label"), Localization.Translate("select_level_label").ToUpper(), levelSelectLabelStyle.guiStyle);
		TextUtils.LabelWithOverlay(Master2D.Rectangle("menu-select-level-label"), Localization.Translate("select_level_label").ToUpper(), levelSelectLabelStyle.guiStyle, steelFontStyle.guiStyle.normal.background);
		
		// Level snapshots.
		for(int i = 0; i < presStages.Count; ++i)
		{
			GUI.DrawTexture(Master2D.RectangleColumn("menu-select-level", i), presStages[i].levelThumb, ScaleMode.ScaleAndCrop);
			GUI.Box(Master2D.RectangleColumn("menu-select-level", i), string.Empty, presStages[i].IsPlayable ? unlockedLevelStyle.guiStyle : lockedLevelStyle.guiStyle);
		}

		// Selection frame.
		GUI.Box(Master2D.Rectangle("menu-selection-frame"), string.Empty, selectionFrameStyle.guiStyle);

		// Right arrow.
		GUI.Button(Master2D.Rectangle("menu-next-level-button"), string.Empty, nextLevelButtonStyle.guiStyle);

		// Scroll clicks are ignored while a scroll runs, so two animations never edit the column
		// widths at once.
		if (buttonManager.WasClicked("menu-next-level-button") && !isScrolling)
		{
			ScrollForward();
		}

		// Left arrow.
		GUI.Button(Master2D.Rectangle("menu-previous-level-button"), string.Empty, previousLevelButtonStyle.guiStyle);

		if (buttonManager.WasClicked("menu-previous-level-button") && !isScrolling)
		{
			ScrollBackward();
		}

		// Level name.
		TextUtils.LabelWithOverlay(Master2D.Rectangle("menu-level-name"), CurrentStage.Name, levelNameLabelStyle.guiStyle, steelFontStyle.guiStyle.normal.background);

		// Play button.
		GUI.Button(Master2D.Rectangle("menu-load-level-button"), string.Empty, GUIStyle.none);

		// The button is drawn with GUIStyle.none, so the play label appears only on hover.
		// Input.mousePosition counts y from the bottom and GUI rectangles count from the top, so y
		// is flipped: at a screen height of 600, a mouse y of 100 becomes 500.
		Rect playButtonRect = Master2D.Rectangle("menu-load-level-button");
		if (playButtonRect.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)))
		{
			TextUtils.LabelWithShadow(Master2D.Rectangle("menu-load-level-button"), CurrentStage.IsPlayable ? Localization.Translate("play_level_label").ToUpper() : string.Empty, playButtonStyle.guiStyle);
			TextUtils.LabelWithOverlay(Master2D.Rectangle("menu-load-level-button"), CurrentStage.IsPlayable ? Localization.Translate("play_level_label").ToUpper() : string.Empty, playButtonStyle.guiStyle, steelFontStyle.guiStyle.normal.background);
		}

		// Clicks on a locked stage are ignored, which matches the empty label shown for it.
		if (buttonManager.WasClicked("menu-load-level-button") && CurrentStage.IsPlayable)
		{
			NextScreen();
		}

		// Challengers Bar
		challengersBar.Draw();
	}
}
