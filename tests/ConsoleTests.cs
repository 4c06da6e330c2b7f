// The JS console: JSRequest's generated script answered through the page stand-in, and JSConsole's
// allow_console gate (config.json.txt read beside a page in a temporary folder).
using System;
using System.IO;
using Stubs.Page;
using UnityEngine;
using Xunit;

public class ConsoleTests
{
	[Fact]
	public void TheScriptsCbAnswerIsTheResult()
	{
		EngineLoop.Reset();
		Application.isEditor = false;
		WebPage.Install("1001", "Player", new string[0], false);

		RawJSRequest req = new RawJSRequest("cb(6*7);");
		string answer = null;
		req.onComplete += (rq) => answer = rq.result;
		req.Start();
		Play.RunUntil(() => answer != null);

		Assert.Equal("42", answer);
	}

	/// <summary>A JSConsole on a page whose folder holds config (or no config.json.txt when null).</summary>
	static JSConsole StartConsole(string config)
	{
		string site = Path.Combine(Path.GetTempPath(), "console-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(site);
		if (config != null) File.WriteAllText(Path.Combine(site, "config.json.txt"), config);

		EngineLoop.Reset();
		Application.absoluteURL = new Uri(Path.Combine(site, "index.html")).AbsoluteUri;
		JSConsole console = null;
		EngineLoop.BuildScene(() => console = new GameObject("JSConsole").AddComponent<JSConsole>());
		return console;
	}

	[Fact]
	public void BackquoteTogglesTheConsoleWhenTheConfigAllowsIt()
	{
		JSConsole console = StartConsole("{ \"allow_console\": true }");
		Assert.False(console.enabled);

		// Until the config has arrived the key does nothing.
		Play.RunUntil(() => { if (!console.enabled) Play.Press(KeyCode.BackQuote); return console.enabled; });
		Play.Press(KeyCode.BackQuote);
		Assert.False(console.enabled);
	}

	[Theory]
	[InlineData("{ \"allow_console\": false }")]
	[InlineData(null)]
	public void WithoutAllowConsoleBackquoteDoesNothing(string config)
	{
		JSConsole console = StartConsole(config);
		Play.RunUntil(() => { lock (EngineLoop.log) return EngineLoop.log.Exists(line => line.Contains("Console disabled.")); });

		Play.Press(KeyCode.BackQuote);
		Assert.False(console.enabled);
	}
}
