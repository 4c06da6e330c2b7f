// The main menu through the real screens of the host's Menu scene (the shipped site read from disk), and
// Aspect's conversion of layout elements to other screen sizes; the full screen toggle (AV button, F key).
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>The level name the main menu drew in the last frame.</summary>
	static string DrawnLevelName()
	{
		GUIDraw label = GUI.drawn.Find(d => d.style == "levelNameLabelStyle");
		return label == null ? null : label.text;
	}

	[Fact]
	public void NextAndPreviousScrollTheCarousel()
	{
		Play.OpenMainMenu();
		Assert.Equal("CITY", DrawnLevelName());

		Play.Click("menu-next-level-button");
		Assert.Equal("CANYON", DrawnLevelName());
		Play.Click("menu-next-level-button");
		Assert.Equal("SPACE", DrawnLevelName());
		Play.Click("menu-previous-level-button");
		Assert.Equal("CANYON", DrawnLevelName());
		Play.Click("menu-previous-level-button");
		Assert.Equal("CITY", DrawnLevelName());
		Play.Click("menu-previous-level-button");
		Assert.Equal("SPACE", DrawnLevelName());
	}

	[Fact]
	public void PlayOnALockedLevelStaysOnTheMenuAndOnAPlayableOneLoads()
	{
		ScreenManager manager = Play.OpenMainMenu();
		MainMenu menu = (MainMenu)manager.currentScreen;

		Play.Click("menu-next-level-button");
		Assert.Equal("CANYON", DrawnLevelName());
		Assert.False(menu.CurrentStage.IsPlayable);
		Play.Click("menu-load-level-button");
		Play.Frames(60);
		Assert.Same(menu, manager.currentScreen);

		Play.Click("menu-previous-level-button");
		Assert.True(menu.CurrentStage.IsPlayable);
		Play.Click("menu-load-level-button");
		Play.RunUntil(() => manager.currentScreen is LoadingScreen);
	}

	[Fact]
	public void TheFullScreenButtonAndTheFKeyToggleFullScreen()
	{
		Play.OpenMainMenu();
		try
		{
			Play.Click("AV_FULLSCREEN");
			Assert.True(Screen.fullScreen);
			Assert.Equal(1920, Screen.width);
			Play.Press(KeyCode.F);
			Assert.False(Screen.fullScreen);
			Assert.Equal(950, Screen.width);
		}
		finally
		{
			Screen.SetResolution(960, 600, false);
		}
	}

	[Theory]
	// Scales with the screen: twice the design screen doubles it.
	[InlineData("intro-big-button-001", 1900, 1000, 710, 640, 480, 120)]
	[InlineData("intro-big-button-001", 1425, 500, 532.5f, 320, 360, 60)]
	// Keeps its pixel size, its top right corner at the same share of the screen.
	[InlineData("AV_FULLSCREEN", 1900, 1000, 1852, 12, 40, 40)]
	public void AspectConvertsAnElementToTheScreenSize(string id, int width, int height, float x, float y, float w, float h)
	{
		Screen.SetResolution(width, height, false);
		try
		{
			Rect r = Master2D.Rectangle(id);
			Assert.Equal(x, r.x, 2);
			Assert.Equal(y, r.y, 2);
			Assert.Equal(w, r.width, 2);
			Assert.Equal(h, r.height, 2);
		}
		finally
		{
			Screen.SetResolution(960, 600, false);
		}
	}
}
