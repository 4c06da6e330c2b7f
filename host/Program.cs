// The start program: the engine's part. It sets the player up from --name=value settings, registers the
// levels (Scenes*.cs), loads Menu and runs typed commands, one a line, from stdin or a commands file.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Settings: --port=8080 (server port), --url=page address (default http://127.0.0.1:port/index.html?language=en-us),
	/// --editor=false, --data=folder (Application.dataPath, default the current folder), --site=folder (the
	/// server's files, default the data folder), --server=on, --log-requests=false, --page=on, --user=1001 and
	/// --user-name=Player (whom the page's login dialog signs in; empty cancels), --friends=id,id (whom the
	/// friend request dialog picks), --unlocks=id,id (the user's unlocks on the server), --scores=fbId:name:level:ms,...
	/// (games other users played, for the leaderboards), --cancel-dialogs=false, --realtime=false (frames no faster than real time; they always are while a download runs), --commands=file (default stdin).
	/// </summary>
	public static int Main(string[] args)
	{
		Dictionary<string, string> settings = new Dictionary<string, string>();
		foreach (string arg in args)
		{
			int eq = arg.IndexOf('=');
			if (arg.StartsWith("--") && eq > 2) settings[arg.Substring(2, eq - 2)] = arg.Substring(eq + 1);
			else Console.WriteLine("unknown setting: " + arg);
		}

		int port = int.Parse(Get(settings, "port", "8080"));
		Application.isEditor = Get(settings, "editor", "false") == "true";
		Application.dataPath = Path.GetFullPath(Get(settings, "data", Environment.CurrentDirectory));
		Application.absoluteURL = Get(settings, "url", "http://127.0.0.1:" + port + "/index.html?language=en-us");
		string site = Path.GetFullPath(Get(settings, "site", Application.dataPath));
		bool server = Get(settings, "server", "on") == "on";
		bool page = Get(settings, "page", "on") == "on";

		// The game's server and the web page stand-ins.
		Stubs.Server.GameServer.logRequests = Get(settings, "log-requests", "false") == "true";
		if (server) Stubs.Server.GameServer.Start(port, site);
		if (server) Stubs.Server.GameServer.Seed(Get(settings, "user", "1001"), Get(settings, "unlocks", ""), Get(settings, "scores", ""));
		if (page) Stubs.Page.WebPage.Install(Get(settings, "user", "1001"), Get(settings, "user-name", "Player"),
			Get(settings, "friends", "").Split(',', StringSplitOptions.RemoveEmptyEntries), Get(settings, "cancel-dialogs", "false") == "true");

		Scenes.Register();
		EngineLoop.RegisterLevel("GameCity", Scenes.LevelCity);
		EngineLoop.RegisterLevel("GameCanyon", Scenes.LevelCanyon);
		EngineLoop.RegisterLevel("GameSpace", Scenes.LevelSpace);
		EngineLoop.RegisterLevel("Game", Scenes.LevelDebug);
		Application.LoadLevel("Menu");

		TextReader input = settings.ContainsKey("commands") ? new StreamReader(settings["commands"]) : Console.In;
		Commands commands = new Commands(Console.Out, Get(settings, "realtime", "false") == "true");
		string line;
		while ((line = input.ReadLine()) != null && commands.Run(line)) { }

		if (server) Stubs.Server.GameServer.Stop();
		return 0;
	}

	static string Get(Dictionary<string, string> settings, string name, string fallback)
	{
		string value;
		return settings.TryGetValue(name, out value) ? value : fallback;
	}
}

/// <summary>The typed commands: frames, press, hold, release, click, type, page, user, draw, log, screen, audio, display, quit.</summary>
public class Commands
{
	public const float FrameTime = 1f / 60f;

	readonly TextWriter output;
	readonly bool realTime;
	readonly List<KeyCode> pressed = new List<KeyCode>();
	int logPrinted;
	float shownProgress = -1f;
	bool shownReady;
	System.Diagnostics.Stopwatch clock;
	float ahead;

	public Commands(TextWriter output, bool realTime)
	{
		this.output = output;
		this.realTime = realTime;
	}

	/// <summary>Runs one command line (echoed); false after quit.</summary>
	public bool Run(string line)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return true;
		output.WriteLine("> " + line);
		int space = line.IndexOf(' ');
		string name = space < 0 ? line : line.Substring(0, space);
		string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
		KeyCode key;
		switch (name)
		{
			case "frames": Frames(int.Parse(arg)); break;
			case "press":
			case "hold":
			case "release":
				if (!Enum.TryParse(arg, true, out key)) { output.WriteLine("unknown key: " + arg); break; }
				if (name == "release") Input.SimulateKeyUp(key);
				else Input.SimulateKeyDown(key);
				if (name == "press") pressed.Add(key);
				break;
			case "click": Click(arg); break;
			case "type": Input.SimulateText(arg); break;
			case "page": Application.ExternalEval(arg); break;	// the page's own controls, e.g. its login button: login(true)
			case "user":	// whom the page's login dialog signs in from now on: user ID NAME
				Stubs.Page.WebPage.loginUserId = arg.Split(' ')[0];
				Stubs.Page.WebPage.loginUserName = arg.Substring(Stubs.Page.WebPage.loginUserId.Length).Trim();
				break;
			case "draw": foreach (GUIDraw d in GUI.drawn) output.WriteLine(d); break;
			case "log":
				lock (EngineLoop.log)
				{
					if (logPrinted > EngineLoop.log.Count) logPrinted = 0;
					for (; logPrinted < EngineLoop.log.Count; logPrinted++) output.WriteLine(EngineLoop.log[logPrinted]);
				}
				break;
			case "screen":
				ScreenManager manager = Hierarchy.GetComponentWithTag<ScreenManager>();
				output.WriteLine(manager != null && manager.currentScreen != null ? manager.currentScreen.GetType().Name : "none");
				break;
			case "audio":	// the listener's volume and each channel's
				output.Write("listener " + AudioListener.volume);
				foreach (Channel.Identifier c in Enum.GetValues(typeof(Channel.Identifier))) output.Write(", " + c + " " + Channel.GetChannel(c).GetVolume());
				output.WriteLine();
				break;
			case "display": output.WriteLine(Screen.width + "x" + Screen.height + (Screen.fullScreen ? " full screen" : " windowed")); break;
			case "state": Scenes.RaceState(output); break;	// the race: player distance, speed, energy, shield, clock, road
			case "road": Scenes.RoadForSeed(output, int.Parse(arg), 12); break;	// the road a seed builds
			case "quit": return false;
			default: output.WriteLine("unknown command: " + line); break;
		}
		return true;
	}

	/// <summary>
	/// Runs n frames, no faster than real time when realTime is set or a download runs (downloads take real time); a pressed key
	/// goes up the frame after it went down. Prints each change of the scene's LevelInitialization progress.
	/// </summary>
	public void Frames(int n)
	{
		for (int i = 0; i < n; i++)
		{
			EngineLoop.Frame(FrameTime);
			foreach (KeyCode k in pressed) Input.SimulateKeyUp(k);
			pressed.Clear();

			LevelInitialization init = Hierarchy.GetComponentWithTag<LevelInitialization>();
			if (init != null && (init.progress != shownProgress || init.ready != shownReady))
			{
				shownProgress = init.progress;
				shownReady = init.ready;
				output.WriteLine(string.Format("[frame {0}] LevelInitialization progress {1:0.###}{2}", Time.frameCount, shownProgress, shownReady ? ", ready" : ""));
			}

			if (!realTime && WWW.pending == 0) { clock = null; ahead = 0f; continue; }
			if (clock == null) clock = System.Diagnostics.Stopwatch.StartNew();
			ahead += FrameTime - (float)clock.Elapsed.TotalSeconds;
			clock.Restart();
			if (ahead > 0f) System.Threading.Thread.Sleep((int)(ahead * 1000f));
		}
	}

	/// <summary>Clicks the centre of a Master2D element, else the point "x,y" (GUI coordinates), else the centre of the last frame's drawn control with that text.</summary>
	public void Click(string name)
	{
		Rect? rect = null;
		try { rect = Master2D.Rectangle(name); }
		catch (KeyNotFoundException) { }
		string[] xy = name.Split(',');
		float x, y;
		if (rect == null && xy.Length == 2 && float.TryParse(xy[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x)
			&& float.TryParse(xy[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y)) rect = new Rect(x, y, 0f, 0f);
		if (rect == null)
		{
			for (int i = GUI.drawn.Count - 1; i >= 0 && rect == null; i--)
				if (string.Equals(GUI.drawn[i].text, name, StringComparison.OrdinalIgnoreCase)) rect = GUI.drawn[i].rect;
		}
		if (rect == null) output.WriteLine("nothing to click: " + name);
		else Input.SimulateClick(rect.Value.center);
	}
}
