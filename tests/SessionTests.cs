// The session and the leaderboards against the server and page stand-ins (one server, on a free port, for
// the whole run), and Web.ParseRequest on good, failed, tampered and malformed answers,
// and the developer overlays (SessionTester, SocialTest) in editor mode.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Stubs.Page;
using Stubs.Server;
using UnityEngine;
using Xunit;

public class SessionTests
{
	static readonly int port = StartServer();

	static int StartServer()
	{
		int free = Play.FreePort();
		GameServer.Start(free, Path.GetTempPath());
		return free;
	}

	/// <summary>A fresh engine in web-player mode, with the page at the server's address.</summary>
	static void Begin()
	{
		EngineLoop.Reset();
		Application.isEditor = false;
		Application.absoluteURL = "http://127.0.0.1:" + port + "/index.html";
	}

	static WWW Fetch(string url)
	{
		WWW www = new WWW(url);
		while (!www.isDone) Thread.Sleep(1);
		return www;
	}

	/// <summary>An answer as it would come over the wire, read from a file.</summary>
	static WWW Answer(string text)
	{
		string file = Path.GetTempFileName();
		File.WriteAllText(file, text);
		return Fetch(new Uri(file).AbsoluteUri);
	}

	[Fact]
	public void ParseRequestGivesTheSignedDataAndFailsOnErrorsTamperingAndGarbage()
	{
		Begin();
		GameServer.Seed("", "", "4001:Dirk Jansen:3:99000");

		WWW good = Fetch("scores/game/3/");
		System.Collections.ArrayList scores = (System.Collections.ArrayList)Web.ParseRequest(good);
		Assert.Equal("99000", ((System.Collections.Hashtable)scores[0])["time"]);

		WWW failed = Fetch("api/game/nosuchhash/");
		Assert.Equal(Web.RESPONSE_FAIL, Web.ParseRequest(failed));
		Assert.Equal(failed.error, Web.lastParsedText);

		Assert.Equal(Web.RESPONSE_FAIL, Web.ParseRequest(Answer(good.text.Replace("99000", "10000"))));
		Assert.Contains(EngineLoop.log, l => l.Contains("Corrupted server response"));

		Assert.Equal(Web.RESPONSE_FAIL, Web.ParseRequest(Answer("<html>502 Bad Gateway</html>")));
		Assert.Contains(EngineLoop.log, l => l.Contains("Invalid server response"));

		Assert.Equal(Web.RESPONSE_SUCCESS, Web.ParseRequest(Answer("{\"code\":0}")));
	}

	[Fact]
	public void SupportWorksOnAnEngineVersionWithAReleaseSuffix()
	{
		Assert.Equal("?level=3&name=Ada+Lovelace", Support.MakeQuery(new System.Collections.Generic.Dictionary<string, string> { { "level", "3" }, { "name", "Ada Lovelace" } }));
	}

	[Fact]
	public void LoginLoadsTheProfileAndUnlocksFromTheServerAndLogoutClearsThemAndTheChallenge()
	{
		Begin();
		GameServer.Seed("2001", "2,3", "");
		WebPage.Install("2001", "Ada Lovelace", new string[0], false);
		EngineLoop.BuildScene(() => new GameObject("SessionManager").AddComponent<SessionManager>());
		Play.Frames(1);
		Play.LogOutEarlierUser();

		SessionManagerBase.Login();
		Play.RunUntil(() => SessionManager.currentUserData != null);
		Assert.Equal("2001", SessionManagerBase.userId);
		Assert.Equal("Ada Lovelace", SessionManager.currentUserData.name);
		Assert.Equal("Ada", SessionManager.currentUserData.firstName);
		Assert.True(SessionManager.IsItemAvailable(2) && SessionManager.IsItemAvailable(3));
		Assert.False(SessionManager.IsItemAvailable(1));
		SessionManager.AcceptChallenge(Challenge.Create("session-1", "nosuchhash", 1000, 1, null));

		SessionManagerBase.Logout();
		Play.RunUntil(() => !SessionManagerBase.busy);
		Assert.False(SessionManagerBase.loggedIn);
		Assert.Null(SessionManager.currentUserData);
		Assert.False(SessionManager.IsItemAvailable(2));
		Assert.Null(SessionManager.currentChallenge);

		// Logged out, a logout still ends and an unlock is still sent (the server refuses it).
		SessionManagerBase.Logout();
		Play.RunUntil(() => !SessionManagerBase.busy, 2);
		SessionManager.UnlockItems(4);
		Play.RunUntil(() => EngineLoop.log.Any(l => l.Contains("[SESSION] Unlock could not be saved")), 2);
	}

	/// <summary>Clicks the first control the last frame drew with that text, and lets it answer.</summary>
	static void ClickDrawn(string text)
	{
		Input.SimulateClick(GUI.drawn.First(d => d.text == text).rect.center);
		Play.Frames(2);
	}

	[Fact]
	public void InEditorModeTheSessionTesterLogsInAndOutAndSocialTestSavesAndLoadsTheSavedGame()
	{
		Begin();
		Application.isEditor = true;
		try
		{
			GameServer.Seed("2002", "", "");
			WebPage.Install("2002", "Grace Hopper", new string[0], false);
			EngineLoop.BuildScene(Scenes.Menu);
			Play.Frames(1);
			Play.LogOutEarlierUser();

			// The tester draws first, so its Login and Logout take the clicks; only it draws the profile's name.
			ClickDrawn("Login");
			Play.RunUntil(() => SessionManager.currentUserData != null);
			Play.Frames(1);
			Assert.Equal("2002", SessionManagerBase.userId);
			Person me = SessionManager.currentUserData;
			Assert.Contains(GUI.drawn, d => d.text == me.name + " (" + me.facebookId + ")");

			ClickDrawn("Load");
			Play.RunUntil(() => GUI.drawn.Any(d => d.text == "Loading failed"));
			ClickDrawn("Save");
			Play.RunUntil(() => GUI.drawn.Any(d => d.text == "Save successfull"));
			ClickDrawn("Load");
			Play.RunUntil(() => GUI.drawn.Any(d => d.text != null && d.text.StartsWith("Loaded:") && d.text.Contains("\"seed\"")));

			ClickDrawn("Logout");
			Play.RunUntil(() => !SessionManagerBase.loggedIn && !SessionManagerBase.busy);
			Assert.Null(SessionManager.currentUserData);
		}
		finally
		{
			Application.isEditor = false;
		}
	}

	/// <summary>The real global board, its rows read as "rank name time".</summary>
	class Board : GlobalLeaderboardScreen
	{
		public string[] Rows() { return scores == null ? null : scores.Select(s => s.rank + " " + s.player.name + " " + s.time).ToArray(); }
	}

	static Board StartBoard()
	{
		Board board = null;
		EngineLoop.BuildScene(() => {
			board = new GameObject("Board").AddComponent<Board>();
			board.mainMenu = board.gameObject.AddComponent<MainMenu>();
			board.mainMenu.stages = new System.Collections.Generic.List<Stage> {
				new Stage { stageId = GameStagesEnum.STAGE_SPACE },
				new Stage { stageId = GameStagesEnum.STAGE_CITY },
			};
		});
		Play.Frames(1);
		bool done = false;
		board.onScoresDownloaded += () => done = true;
		board.Download();
		Play.RunUntil(() => done);
		return board;
	}

	[Fact]
	public void TheGlobalBoardRanksTheServersBestTimesAndInsertScorePlacesTheUser()
	{
		Begin();
		GameServer.Seed("", "", "3001:Anna Visser:1:132826,3002:Bram Smit:1:131669,3003:Carla Bakker:2:120000,3001:Anna Visser:1:140000");

		Board board = StartBoard();
		Assert.Equal(new[] { "1 Bram Smit 131669", "2 Anna Visser 132826" }, board.Rows());

		Person me = Person.Create("me-1", "5001", "Eve Test", "Eve", "");
		Assert.Equal(2, board.InsertScore(me, 132000));
		Assert.Equal(1, board.InsertScore(me, 130000));
		Assert.Equal(new[] { "1 Eve Test 130000", "2 Bram Smit 131669", "3 Anna Visser 132826" }, board.Rows());

		// Server down: no scores, so the board draws its error line.
		Application.absoluteURL = "http://127.0.0.1:" + Play.FreePort() + "/index.html";
		Assert.Null(StartBoard().Rows());
	}
}
