/*
 * Shows the in-game pause overlay with help for controls and pickups, and freezes and resumes play
 * around it. Activate enables the pause buttons, subscribes both button ids with the shared button
 * manager, then calls Pause, which sets a time modifier of zero for this object, disables the
 * scene's PlayerInput and sets Game.Paused. The continue button, the P or Escape keys and the
 * game-unpaused event all lead to the Unpause coroutine, which undoes those three steps and hands
 * over to nextScreen without a fade. The main-menu button clears the paused flag and loads the
 * Menu scene.
 */
using System.Collections;
using UnityEngine;
using System;

public class PauseScreen : InterfaceScreen
{
	public InterfaceScreen nextScreen;
	public Texture2D backgroundImage;
	public Texture2D backgroundBorderImage;
	public GUIStyleAsset bigButtonStyle;
	public GUIStyleAsset levelCompletedLabel;
	public GUIStyleAsset steelFontStyle;
	public GUIStyleAsset condensedTextStyle;
	public GUIStyleAsset condensedTextStyle2;
	public GUIStyleAsset extraCondensedTextStyle;
	public GUIStyleAsset spacebarStyle;
	public AVButtons avButtons;
	public Texture2D helpMovement;
	public Texture2D helpSpecial;
	public Texture2D helpBoost;
	public Texture2D pickupSelsarex;
	public Texture2D pickupBoost;
	
	/// <summary>
	/// Each id names both a button's layout rectangle and its click subscription; Activate and
	/// Deactivate walk this same list, so every subscription is paired with an unsubscription.
	/// </summary>
	private string[] buttonElements = new string[] { 
			"pause-continue",
			"pause-main-menu",
		};
		
	private void Awake(){
		// Subscribed in Awake rather than in Activate, so it stays registered whether or not this
		// screen is current.
		GameEvents.instance.gameUnpaused.Subscribe(UnpauseScreen);
	}
	
	public override void Activate(){
		avButtons.EnablePause();
		foreach (string buttonId in buttonElements)	{
			buttonManager.SubscribeButton(buttonId);
		}
		Pause();
	}

	public override void Deactivate(){
		avButtons.DisablePause();
		foreach (string buttonId in buttonElements)	{
			buttonManager.UnsubscribeButton(buttonId);
		}
	}
	
public override void Draw(){
	var backRect = Master2D.Rectangle("pause-tab-background");
	// The layout rectangle is widened to the left edge and stretched one pixel past the top and
	// bottom, so no gap shows at any screen size.
	backRect.xMin = -1;
	backRect.yMin = -1;
	backRect.yMax = Screen.height+1;
	GUI.DrawTexture(backRect, backgroundImage, ScaleMode.StretchToFill);
	
	var backBorderRect = new Rect(backRect.xMax, -1, backgroundBorderImage.width, Screen.height+2);	
	// The v range is rect height over texture height, so with a repeating wrap mode the border
	// tiles vertically instead of stretching; e.g. a 768 pixel screen and a 256 pixel texture give
	// 770 / 256, about 3 repeats.
	var backBorderTexCoord = new Rect(0, 0, 1, backBorderRect.height / backgroundBorderImage.height);
	GUI.DrawTextureWithTexCoords(backBorderRect, backgroundBorderImage, backBorderTexCoord);
	
	// Each heading is drawn twice on the same rectangle: a shadow pass, then the text again with
	// the steel style's background texture overlaid.
	TextUtils.LabelWithShadow(Master2D.Rectangle("pause-title"), Localization.Translate("game_paused").ToUpper(), levelCompletedLabel.guiStyle);
	TextUtils.LabelWithOverlay(Master2D.Rectangle("pause-title"), Localization.Translate("game_paused").ToUpper(), levelCompletedLabel.guiStyle, steelFontStyle.guiStyle.normal.background);
	
	GUI.DrawTexture(Master2D.Rectangle("help-2"), helpBoost);
	GUI.Label(Master2D.Rectangle("help-2-space"), Localization.Translate("space").ToUpper(), spacebarStyle.guiStyle);
	TextUtils.LabelWithShadow(Master2D.Rectangle("help-2-text"), Localization.Translate("help_boost").ToUpper(), condensedTextStyle.guiStyle);
	TextUtils.LabelWithOverlay(Master2D.Rectangle("help-2-text"), Localization.Translate("help_boost").ToUpper(), condensedTextStyle.guiStyle, steelFontStyle.guiStyle.normal.background);
	
	GUI.DrawTexture(Master2D.Rectangle("help-1"), helpMovement);
	TextUtils.LabelWithShadow(Master2D.Rectangle("help-1-text"), Localization.Translate("help_movement").ToUpper(), condensedTextStyle.guiStyle);
	TextUtils.LabelWithOverlay(Master2D.Rectangle("help-1-text"), Localization.Translate("help_movement").ToUpper(), condensedTextStyle.guiStyle, steelFontStyle.guiStyle.normal.background);

	GUI.DrawTexture(Master2D.Rectangle("help-3"), helpSpecial);
	TextUtils.LabelWithShadow(Master2D.Rectangle("help-3-text"), Localization.Translate("help_super").ToUpper(), condensedTextStyle.guiStyle);
	TextUtils.LabelWithOverlay(Master2D.Rectangle("help-3-text"), Localization.Translate("help_super").ToUpper(), condensedTextStyle.guiStyle, steelFontStyle.guiStyle.normal.background);

	GUI.DrawTexture(Master2D.Rectangle("help-4"), pickupSelsarex);
	TextUtils.LabelWithShadow(Master2D.Rectangle("help-4-title-text"), Localization.Translate("help_selsarex_powerup").ToUpper(), condensedTextStyle2.guiStyle);
	TextUtils.LabelWithOverlay(Master2D.Rectangle("help-4-title-text"), Localization.Translate("help_selsarex_powerup").ToUpper(), condensedTextStyle2.guiStyle, steelFontStyle.guiStyle.normal.background);
	// Descriptions keep their translated case and get a plain label over the shadow instead of the
	// textured overlay.
	TextUtils.LabelWithShadow(Master2D.Rectangle("help-4-text"), Localization.Translate("help_selsarex_powerup_desc"), extraCondensedTextStyle.guiStyle);
	GUI.Label(Master2D.Rectangle("help-4-text"), Localization.Translate("help_selsarex_powerup_desc"), extraCondensedTextStyle.guiStyle);
	
	GUI.DrawTexture(Master2D.Rectangle("help-5"), pickupBoost);
	TextUtils.LabelWithShadow(Master2D.Rectangle("help-5-title-text"), Localization.Translate("help_boost_pickup").ToUpper(), condensedTextStyle2.guiStyle);
	TextUtils.LabelWithOverlay(Master2D.Rectangle("help-5-title-text"), Localization.Translate("help_boost_pickup").ToUpper(), condensedTextStyle2.guiStyle, steelFontStyle.guiStyle.normal.background);
	TextUtils.LabelWithShadow(Master2D.Rectangle("help-5-text"), Localization.Translate("help_boost_pickup_desc"), extraCondensedTextStyle.guiStyle);
	GUI.Label(Master2D.Rectangle("help-5-text"), Localization.Translate("help_boost_pickup_desc"), extraCondensedTextStyle.guiStyle);
	
	// The GUI.Button result is ignored; clicks are read from the button manager under the same id.
	GUI.Button(Master2D.Rectangle("pause-continue"), Localization.Translate("continue_playing").ToUpper(), bigButtonStyle.guiStyle);
	if (buttonManager.WasClicked("pause-continue"))	{
		StartCoroutine(Unpause());
	}

	GUI.Button(Master2D.Rectangle("pause-main-menu"), Localization.Translate("back_to_menu").ToUpper(), bigButtonStyle.guiStyle);
	if (buttonManager.WasClicked("pause-main-menu"))	{
	    // Only the paused flag is cleared before the scene load; the time modifier and PlayerInput
	    // are not restored here.
	    Game.Paused = false;
		Application.LoadLevel("Menu");
	}	
}

	public override void ScreenUpdate(){
		if (Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Escape)) {
            UnpauseScreen();
        }
	}

	private void UnpauseScreen()
    {
        StartCoroutine(Unpause());
    }

	private void NextScreen(){
		// Passing false skips the fade to black, so play resumes with the next screen at once.
		manager.ActivateScreen(nextScreen, false);
	}
	
	private void BackScreen(){
		Application.LoadLevel("Menu");
	}

	private void Pause()
    {
		// The modifier is registered under this object and removed under the same key in Unpause.
		TimeManager.AddTimeModifier(this, 0);
        var playerInput = FindObjectOfType(typeof(PlayerInput)) as PlayerInput;
        if (playerInput != null) playerInput.enabled = false;

        Game.Paused = true;
    }

	private IEnumerator Unpause()
    {
        // Waiting to the end of the frame keeps PlayerInput disabled for the rest of the frame in
        // which the resume key or click was handled.
        yield return new WaitForEndOfFrame();
        var playerInput = FindObjectOfType(typeof(PlayerInput)) as PlayerInput;
        if (playerInput != null) playerInput.enabled = true;

        Game.Paused = false;
        TimeManager.RemoveTimeModifier(this);
        NextScreen();

    }
}
