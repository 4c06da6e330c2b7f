// The main menu through the real screens of the host's Menu scene (the shipped site read from disk), and
// Aspect's conversion of layout elements to other screen sizes.
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class MenuTests
{
	const float Dt = 1f / 60f;

	static string Site()
	{
		DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!Directory.Exists(Path.Combine(dir.FullName, "src", "site"))) dir = dir.Parent;
		return Path.Combine(dir.FullName, "src", "site");
	}

	/// <summary>Runs frames until done, with real time for the downloads (at most 10 s).</summary>
	static void RunUntil(Func<bool> done)
	{
		DateTime end = DateTime.Now.AddSeconds(10);
		while (!done() && DateTime.Now < end)
		{
			EngineLoop.Frame(Dt);
			Thread.Sleep(1);
		}
		Assert.True(done());
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++) EngineLoop.Frame(Dt);
	}

	/// <summary>Clicks the centre of a layout element, as the host's click command does, and lets the screen answer.</summary>
	static void Click(string id)
	{
		Input.SimulateClick(Master2D.Rectangle(id).center);
		Frames(30);
	}

	/// <summary>The level name the main menu drew in the last frame.</summary>
	static string DrawnLevelName()
	{
		GUIDraw label = GUI.drawn.Find(d => d.style == "levelNameLabelStyle");
		return label == null ? null : label.text;
	}

	/// <summary>Builds the host's Menu scene on the shipped site and opens the main menu (past the intro on a first run).</summary>
	static ScreenManager OpenMainMenu()
	{
		EngineLoop.Reset();
		Application.isEditor = false;
		Application.absoluteURL = new Uri(Path.Combine(Site(), "index.html")).AbsoluteUri + "?language=en-us";
		EngineLoop.BuildScene(Scenes.Menu);
		ScreenManager manager = Hierarchy.GetComponentWithTag<ScreenManager>();
		RunUntil(() => manager.currentScreen != null);
		if (manager.currentScreen is Intro)
		{
			Frames(80);
			Click("intro-big-button-001");
		}
		RunUntil(() => manager.currentScreen is MainMenu);
		Frames(30);
		return manager;
	}

	[Fact]
	public void NextAndPreviousScrollTheCarousel()
	{
		OpenMainMenu();
		Assert.Equal("CITY", DrawnLevelName());

		Click("menu-next-level-button");
		Assert.Equal("CANYON", DrawnLevelName());
		Click("menu-next-level-button");
		Assert.Equal("SPACE", DrawnLevelName());
		Click("menu-previous-level-button");
		Assert.Equal("CANYON", DrawnLevelName());
		Click("menu-previous-level-button");
		Assert.Equal("CITY", DrawnLevelName());
		Click("menu-previous-level-button");
		Assert.Equal("SPACE", DrawnLevelName());
	}

	[Fact]
	public void PlayOnALockedLevelStaysOnTheMenuAndOnAPlayableOneLoads()
	{
		ScreenManager manager = OpenMainMenu();
		MainMenu menu = (MainMenu)manager.currentScreen;

		Click("menu-next-level-button");
		Assert.Equal("CANYON", DrawnLevelName());
		Assert.False(menu.CurrentStage.IsPlayable);
		Click("menu-load-level-button");
		Frames(60);
		Assert.Same(menu, manager.currentScreen);

		Click("menu-previous-level-button");
		Assert.True(menu.CurrentStage.IsPlayable);
		Click("menu-load-level-button");
		RunUntil(() => manager.currentScreen is LoadingScreen);
	}

	[Theory]
	// Scales with the screen: twice the design screen doubles it; a wider screen widens it about its centre.
	[InlineData("intro-big-button-001", 1900, 1000, 710, 640, 480, 120)]
	[InlineData("intro-big-button-001", 1425, 500, 532.5f, 320, 360, 60)]
	// Keeps its pixel size, its top right corner at the same share of the screen.
	[InlineData("AV_FULLSCREEN", 1900, 1000, 1852, 12, 40, 40)]
	[InlineData("AV_FULLSCREEN", 1425, 500, 1379, 6, 40, 40)]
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
