// What the tests share: frames on the engine stand-in's loop, clicks and key presses, the shipped site, a
// free loopback port, the host's Menu scene, and a session without an earlier test's user.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public static class Play
{
	const float Dt = 1f / 60f;

	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++) EngineLoop.Frame(Dt);
	}

	/// <summary>Runs frames until done, with real time for the downloads (at most the given seconds).</summary>
	public static void RunUntil(Func<bool> done, int seconds = 10)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (!done() && DateTime.Now < end)
		{
			EngineLoop.Frame(Dt);
			Thread.Sleep(1);
		}
		Assert.True(done());
	}

	/// <summary>Clicks the centre of a layout element, as the host's click command does, and lets the screen answer.</summary>
	public static void Click(string id, int frames = 30)
	{
		Input.SimulateClick(Master2D.Rectangle(id).center);
		Frames(frames);
	}

	/// <summary>One frame with the key down, one with it up.</summary>
	public static void Press(KeyCode key)
	{
		Input.SimulateKeyDown(key);
		Frames(1);
		Input.SimulateKeyUp(key);
		Frames(1);
	}

	/// <summary>The shipped site folder (src/site), found above the test's output folder.</summary>
	public static string Site()
	{
		DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!Directory.Exists(Path.Combine(dir.FullName, "src", "site"))) dir = dir.Parent;
		return Path.Combine(dir.FullName, "src", "site");
	}

	public static int FreePort()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int free = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return free;
	}

	/// <summary>A fresh engine in web-player mode running the host's Menu scene on the page at url, up to its first screen.</summary>
	public static ScreenManager StartMenu(string url)
	{
		EngineLoop.Reset();
		Application.isEditor = false;
		Application.absoluteURL = url;
		EngineLoop.BuildScene(Scenes.Menu);
		ScreenManager manager = Hierarchy.GetComponentWithTag<ScreenManager>();
		RunUntil(() => manager.currentScreen != null);
		return manager;
	}

	/// <summary>The host's Menu scene on the shipped site, opened to the main menu (past the intro on a first run).</summary>
	public static ScreenManager OpenMainMenu()
	{
		ScreenManager manager = StartMenu(new Uri(Path.Combine(Site(), "index.html")).AbsoluteUri + "?language=en-us");
		if (manager.currentScreen is Intro)
		{
			Frames(80);
			Click("intro-big-button-001");
		}
		RunUntil(() => manager.currentScreen is MainMenu);
		Frames(30);
		return manager;
	}

	/// <summary>
	/// The session's statics (userId, SessionManager.currentUserData, the unlocks) outlive EngineLoop.Reset, as
	/// a new page would not: an earlier test's user is logged out through the page, with a SessionManager awake.
	/// </summary>
	public static void LogOutEarlierUser()
	{
		if (SessionManagerBase.userId != null) Application.ExternalEval("logout()");
		Assert.Null(SessionManager.currentUserData);
	}
}
