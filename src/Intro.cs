/*
 * Title screen: draws the background, the localized logo and subtitle, and a single start button
 * whose click, read through buttonManager, moves to nextScreen.
 */
using UnityEngine;

public class Intro : InterfaceScreen
{
    public InterfaceScreen nextScreen;
    
    public Texture2D backgroundImage;
    public GUIStyleAsset startButtonStyle;
    public Texture2D steelFont;
    public GUIStyleAsset gameSubtitleTextStyle;

    public override void Activate()
    {
        base.Activate();
        // The same name serves for registration here, for the rectangle in Draw and for
        // WasClicked, so all of them must match.
        buttonManager.SubscribeButton("intro-big-button-001", false);
    }
    
    public override void Deactivate()
    {
        base.Deactivate();
        buttonManager.UnsubscribeButton("intro-big-button-001");
    }

    public override void Draw()
    {
        GUI.DrawTexture(Master2D.screenRect, backgroundImage, ScaleMode.ScaleAndCrop);
        
        GUI.DrawTexture(Master2D.Rectangle("intro-logo"), Localization.GetImage("Game", "game_logo"));

		string subtitle = Localization.Translate("game_subtitle").ToUpper();
		TextUtils.LabelWithShadow(Master2D.Rectangle("intro-game-subtitle"), subtitle, gameSubtitleTextStyle.guiStyle);
		// Drawn twice at the same spot: a shadow pass, then the text with the steel font texture
		// overlaid.
		TextUtils.LabelWithOverlay(Master2D.Rectangle("intro-game-subtitle"), subtitle, gameSubtitleTextStyle.guiStyle, steelFont);

        GUI.Button(Master2D.Rectangle("intro-big-button-001"), Localization.Translate("intro_play_game").ToUpper(), startButtonStyle.guiStyle);

        if(buttonManager.WasClicked("intro-big-button-001"))
        {
            manager.ActivateScreen(nextScreen);
        }
    }
}
