// Challenges and the result screen through the host's Menu scene: the award on two race times, the
// challenge list with a bad entry among good ones, the challenge screen's pages and removals, the friend
// request's time, and the ghost's replay between two recorded samples. The session calls go to a small site here that answers, signed as the
// game's server does, the profile and a given challenge list, and serves the shipped site's files.
using System;
using System.Reflection;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Stubs.Page;
using UnityEngine;
using Xunit;

public class ChallengeTests
{
	static readonly int port = Serve();
	/// <summary>The challenge/overview/ answer, as JSON.</summary>
	static string overview = "[]";
	static int run;

	static int Serve()
	{
		int free = Play.FreePort();
		string site = Play.Site();

		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + free + "/");
		listener.Start();
		new Thread(() => {
			while (true)
			{
				HttpListenerContext c = listener.GetContext();
				string path = c.Request.Url.AbsolutePath;
				string file = Path.Combine(site, path.TrimStart('/'));
				byte[] body = null;
				if (path == "/user/profile/") body = Signed("{\"user\":" + Challenger("u1", "Bea Visser") + ",\"unlocks\":[]}");
				else if (path == "/challenge/overview/") body = Signed(overview);
				else if (path == "/challenge/hide/") body = Signed("{}");
				else if (File.Exists(file)) body = File.ReadAllBytes(file);
				else c.Response.StatusCode = 404;
				if (body != null) c.Response.OutputStream.Write(body, 0, body.Length);
				c.Response.Close();
			}
		}) { IsBackground = true }.Start();
		return free;
	}

	static byte[] Signed(string data)
	{
		Hashtable envelope = new Hashtable { { "code", 0 }, { "data", data }, { "signature", Web.CalcSignature(data) } };
		return Encoding.UTF8.GetBytes(JSON.JsonEncode(envelope));
	}

	static string Challenger(string fbId, string name)
	{
		return "{\"id\":\"" + fbId + "\",\"fb_id\":\"" + fbId + "\",\"name\":\"" + name + "\",\"first_name\":\"" + name.Split(' ')[0] + "\",\"picture\":\"\"}";
	}

	static string Entry(string id, string time, string name)
	{
		return "{\"id\":\"" + id + "\",\"hash\":\"h" + id + "\",\"time\":" + time + ",\"level\":1,\"challenger\":" + Challenger("f" + id, name) + "}";
	}

	/// <summary>The host's Menu scene on the site here, up to its first screen; the user logged in when asked.</summary>
	static ScreenManager Menu(bool login)
	{
		WebPage.Install("u1", "Bea Visser", new string[0], false);
		ScreenManager manager = Play.StartMenu("http://127.0.0.1:" + port + "/index.html?language=en-us");
		Play.LogOutEarlierUser();
		if (login)
		{
			SessionManagerBase.Login();
			Play.RunUntil(() => SessionManager.currentUserData != null);
			// The main menu's challengers bar and challenge screen load the list on login: those answers must not land
			// after a test's own, so every request is answered and handled first.
			if (manager.currentScreen is MainMenu) { Play.RunUntil(() => SessionManager.challenges != null && WWW.pending == 0); Play.Frames(2); }
		}
		return manager;
	}

	static void Open(ScreenManager manager, InterfaceScreen screen)
	{
		manager.ActivateScreen(screen);
		Play.RunUntil(() => manager.currentScreen == screen);
		Play.Frames(30);
	}

	/// <summary>Loads the challenge list the site answers with these entries, to the end.</summary>
	static void LoadChallenges(params string[] entries)
	{
		overview = "[" + string.Join(",", entries) + "]";
		bool done = false;
		Coroutines.Run(Loaded(() => done = true));
		Play.RunUntil(() => done);
	}

	static IEnumerator Loaded(Action done)
	{
		yield return SessionManager.LoadChallenges();
		done();
	}

	[Fact]
	public void TheAwardDependsOnTheRaceTime()
	{
		ScreenManager manager = Menu(false);
		ResultScreen result = manager.GetComponentInChildren<ResultScreen>();

		TravelData.LAST_TRAVEL_TIME_IN_MS = 100000;
		Open(manager, result);
		Assert.Contains(GUI.drawn, d => d.text == "01:40:00");
		Assert.Contains(GUI.drawn, d => d.text == "GOLD AWARD");

		TravelData.LAST_TRAVEL_TIME_IN_MS = 160000;
		Play.Frames(1);
		Assert.Contains(GUI.drawn, d => d.text == "02:40:00");
		Assert.Contains(GUI.drawn, d => d.text == "BRONZE AWARD");
	}

	[Fact]
	public void ABadChallengeEntryIsSkippedAndTheGoodOnesKept()
	{
		Menu(true);
		run++;
		LoadChallenges(Entry("bad" + run + "a", "1000", "Ann Bakker"), Entry("bad" + run + "b", "\"soon\"", "Bob Smit"), Entry("bad" + run + "c", "2000", "Cor Jansen"));

		Assert.Equal(new[] { "Ann Bakker", "Cor Jansen" }, SessionManager.challenges.Select(c => c.challenger.name));
		Assert.Equal(new[] { 1000, 2000 }, SessionManager.challenges.Select(c => c.time));
		Assert.Contains(EngineLoop.log, l => l.Contains("Invalid challenge data"));
	}

	/// <summary>The challengers named on the challenge screen's last frame, and whether its next button is live.</summary>
	static string Page(out bool next)
	{
		next = GUI.drawn.Any(d => d.style == "nextScreeenButtonStyle");
		return string.Join(",", GUI.drawn.Where(d => d.style == "challengesTabTextStyle").Select(d => d.text.Split(' ')[0]));
	}

	/// <summary>Walks the pages, then goes back the given number and removes that page's first challenge.</summary>
	[Theory]
	[InlineData(3, new[] { "C1,C2,C3" }, 0, "C2,C3")]
	[InlineData(4, new[] { "C1,C2,C3", "C4" }, 0, "C1,C2,C3")]
	[InlineData(7, new[] { "C1,C2,C3", "C4,C5,C6", "C7" }, 1, "C5,C6,C7")]
	public void TheChallengeScreenShowsThreeAPageAndARemovalStepsBackOnlyFromAGonePage(int count, string[] pages, int back, string afterRemoval)
	{
		ScreenManager manager = Menu(true);
		run++;
		LoadChallenges(Enumerable.Range(1, count).Select(i => Entry("page" + run + "-" + i, "1000", "C" + i + " Visser")).ToArray());
		Open(manager, manager.GetComponentInChildren<ChallengeScreen>());

		bool next;
		for (int p = 0; p < pages.Length; p++)
		{
			Assert.Equal(pages[p], Page(out next));
			Assert.Equal(p < pages.Length - 1, next);
			if (!next) break;
			Play.Click("challenges-next-button");
		}

		for (int b = 0; b < back; b++) Play.Click("challenges-previous-button");
		Play.Click("challenges-0-remove", 1);
		Play.RunUntil(() => SessionManager.challenges.Count == count - 1);
		Play.Frames(60);
		Assert.Equal(afterRemoval, Page(out next));
	}

	[Fact]
	public void TheFriendRequestCarriesTheRaceTime()
	{
		Menu(true);
		WebPage.cancelDialogs = true;
		ArrayList positions = new ArrayList { new PositionData(0, Vector3.zero, Vector3.forward, 0), new PositionData(157.09f, Vector3.forward, Vector3.forward, 1) };
		SessionManager.CreateChallenge(new SessionManager.GameReference("1", "h1"), new GhostData(positions, 5));
		Play.Frames(2);
		Assert.Contains("Log: [PAGE] Friend request: Can you beat my time of 02:37:090?", EngineLoop.log);
	}

	[Fact]
	public void AChallengeLinkStartsOnTheChallengeScreenWhichLoadsTheList()
	{
		// A first run of the page (ScreenManager's firstRun is static, as the page's life is).
		typeof(ScreenManager).GetField("firstRun", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		run++;
		overview = "[" + Entry("link" + run, "1000", "Dan Smit") + "]";
		WebPage.Install("u1", "Bea Visser", new string[0], false);
		EngineLoop.Reset();
		Application.isEditor = false;
		Application.absoluteURL = "http://127.0.0.1:" + port + "/index.html?language=en-us&hash=hlink" + run;
		EngineLoop.BuildScene(Scenes.Menu);
		Play.Frames(1);
		Play.LogOutEarlierUser();
		SessionManagerBase.Login();
		Play.RunUntil(() => SessionManager.currentUserData != null);

		ScreenManager manager = Hierarchy.GetComponentWithTag<ScreenManager>();
		Play.RunUntil(() => manager.currentScreen is ChallengeScreen && SessionManager.challenges != null);
		Play.Frames(2);
		bool next;
		Assert.Equal("Dan", Page(out next));
	}

	[Fact]
	public void TheGhostMovesBetweenTwoSamplesWithTheClock()
	{
		EngineLoop.Reset();
		GameObject player = new GameObject("Player");
		TravelData travel = player.AddComponent<TravelData>();
		travel.target = player;
		GhostTraveller ghost = new GameObject("Ghost").AddComponent<GhostTraveller>();
		ghost.ghost = new GameObject("GhostModel").transform;
		ghost.initialize(new ArrayList {
			new PositionData(1f, new Vector3(0f, 10f, 0f), Vector3.forward, 0f),
			new PositionData(2f, new Vector3(20f, 10f, 100f), Vector3.right, 100f),
		});
		EngineLoop.Frame(0.25f);
		travel.startTravel();
		ghost.StartGhostRider();

		for (int i = 0; i < 6; i++) EngineLoop.Frame(0.25f);	// the clock at 1.5 s: halfway
		Assert.Equal(1.5f, TravelData.TRAVEL_TIME, 3);
		Assert.Equal(50f, ghost.DistanceFlown, 2);
		Assert.Equal(new Vector3(10f, 10f, 50f), ghost.ghost.position);
		Assert.False(ghost.finished);

		for (int i = 0; i < 4; i++) EngineLoop.Frame(0.25f);	// past the last sample it stays there
		Assert.Equal(100f, ghost.DistanceFlown, 2);
		Assert.Equal(new Vector3(20f, 10f, 100f), ghost.ghost.position);
		Assert.True(ghost.finished);
		travel.stopTravel();
	}
}
