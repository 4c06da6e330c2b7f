/*
 * Screen active during play; it draws no GUI of its own. It opens the pause screen on P, Escape or
 * the game's pause event, and switches to the game-over screen when the game ends. It also sends
 * start and finish design events to the GA analytics API.
 */
using UnityEngine;

public class GameScreen : InterfaceScreen
{
	public InterfaceScreen gameOverScreen;
	public InterfaceScreen pauseScreen;
    
    public AVButtons avButtons;
    
	void Awake()
	{
		// Subscribed once in Awake and never removed in this class, so the pause event opens the
		// pause screen even while this screen is inactive.
		GameEvents.instance.gamePaused.Subscribe(PauseScreen);
	}
	
	public override void Activate()
	{
        // gameEnded is hooked only while this screen is active and is released in Deactivate.
        GameEvents.instance.gameEnded.Subscribe(HandleGameEnded);
		avButtons.EnablePause();
        HandleAnalytics();
	}
	
    /// <summary>
    /// Only the three known scenes report a start event; any other scene, or no stage set (a level
    /// scene loaded directly), sends nothing.
    /// </summary>
    void HandleAnalytics()
    {
        string msg = string.Empty;
        if(GameStages.currentStage == null)
            return;
		switch(GameStages.currentStage.SceneName)
		{
			case "GameCity":
                msg = "Level 1 Started";
				break;

			case "GameCanyon":
                msg = "Level 2 Started";
				break;

			case "GameSpace":
                msg = "Level 3 Started";
				break;

			default:
                return;
		}	
		
		GA.API.Design.NewEvent(msg);
	}
	
	public override void Deactivate()
	{
		GameEvents.instance.gameEnded.Unsubscribe(HandleGameEnded);
		avButtons.DisablePause();
	}
	
	public override void Draw()
	{
	}
	
	public override void ScreenUpdate()
	{
		if(Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Escape))
		{	
		    PauseScreen();
        }
    }
    
	void PauseScreen()
	{	
		manager.ActivateScreen(pauseScreen, false);
	}

    void HandleGameEnded()
    {
        manager.ActivateScreen(gameOverScreen);
        // Sent after the switch to the game-over screen has been requested.
        GA.API.Design.NewEvent("Game finished");
    }
}
