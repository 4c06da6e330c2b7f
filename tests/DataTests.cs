// The data the game loads: Translator's sheet rules, Localization's fallbacks (run on the engine
// stand-in's frame loop against the shipped site in src/site), GhostData's JSON round trip,
// BundleLibrary's loading of a bundle's asset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataTests
{
	/// <summary>A copy of the shipped site in a temporary folder, changed by edit.</summary>
	static string SiteCopy(Action<string> edit)
	{
		// A new GUID in the folder name keeps copies made by different tests apart.
		string copy = Path.Combine(Path.GetTempPath(), "site-" + Guid.NewGuid().ToString("N"));
		foreach (string file in Directory.GetFiles(Play.Site(), "*", SearchOption.AllDirectories))
		{
			// Each file keeps its path relative to the site root, so the copy mirrors the shipped
			// tree.
			string to = Path.Combine(copy, Path.GetRelativePath(Play.Site(), file));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(file, to);
		}
		// The edit runs on external/localization inside the copy, so the shipped site is never
		// changed.
		edit(Path.Combine(copy, "external", "localization"));
		return copy;
	}

	/// <summary>Starts the page at site with the given query and runs Localization through LevelInitialization.</summary>
	static void LoadLocalization(string site, string query)
	{
		EngineLoop.Reset();
		// The page address is a file URI of the site's index.html with the query appended; the
		// language tests show the language parameter is taken from it.
		Application.absoluteURL = new Uri(Path.Combine(site, "index.html")).AbsoluteUri + query;
		LevelInitialization init = null;
		EngineLoop.BuildScene(() => {
			init = new GameObject("LevelInitialization").AddComponent<LevelInitialization>();
			// Localization is the only initializer, so ready waits on its loading alone.
			init.initializers = new List<Initializer> { init.gameObject.AddComponent<Localization>() };
		});
		Play.RunUntil(() => init.ready);
	}

	// ---- Translator

	[Fact]
	public void SheetKeysAreFoundWhateverTheirCase()
	{
		Translator t = new Translator("{\"sheet\":{\"Play_Game\":\"Play\"}}", "test");
		// The sheet key Play_Game is found when asked for as PLAY_game.
		Assert.Equal("Play", t.Translate("PLAY_game"));
	}

	[Fact]
	public void AMissingKeyGivesTheKeyItself()
	{
		Translator t = new Translator("{\"sheet\":{\"play\":\"Play\"}}", "test");
		Assert.Equal("Quit_Game", t.Translate("Quit_Game"));
	}

	[Fact]
	public void OnlyADocumentWithASheetObjectIsAccepted()
	{
		// A document with no sheet object and a truncated document both throw.
		Assert.Throws<Exception>(() => new Translator("{\"texts\":{\"play\":\"Play\"}}", "test"));
		Assert.Throws<Exception>(() => new Translator("{\"sheet\":", "test"));
	}

	[Fact]
	public void KeysDifferingOnlyInCaseAreRejected()
	{
		// Two keys equal but for case make the constructor throw ArgumentException.
		Assert.Throws<ArgumentException>(() => new Translator("{\"sheet\":{\"play\":\"a\",\"PLAY\":\"b\"}}", "test"));
	}

	[Fact]
	public void AnImageValueIsDownloadedByItsFileName()
	{
		EngineLoop.Reset();
		Translator t = new Translator("{\"sheet\":{\"game_logo\":\"any/folder/en-us.game_logo.png\"}}", "test");
		// Only the value's file name, en-us.game_logo.png, is fetched, from the site's
		// localization folder; the wait ends when the texture is 4 pixels wide.
		t.DownloadImages(new Uri(Path.Combine(Play.Site(), "external", "localization")).AbsoluteUri + "/");
		Play.RunUntil(() => t.GetTexture("game_logo").width == 4);
	}

	// ---- Localization

	[Fact]
	public void PlaceholdersAreReplacedByTheirValues()
	{
		LoadLocalization(Play.Site(), "?language=en-us");
		// The level-name placeholder in the level_finished text is replaced by City.
		Assert.Equal("City finished", Localization.Translate("level_finished", new Localization.Replacement("level-name", "City")));
	}

	[Fact]
	public void TheLanguageParameterPicksItsSheet()
	{
		LoadLocalization(Play.Site(), "?language=nl-nl");
		Assert.Equal("Start spel", Localization.Translate("intro_play_game"));
		// nl-nl selects both that sheet's text and its images, with game_logo 4 pixels wide.
		Assert.Equal(4, Localization.GetImage("Images", "game_logo").width);
	}

	[Fact]
	public void ALanguageWithoutASheetUsesTheDefaultLanguage()
	{
		LoadLocalization(Play.Site(), "?language=fr-fr");
		// fr-fr has no sheet, so the default language's text is given.
		Assert.Equal("Play game", Localization.Translate("intro_play_game"));
	}

	[Fact]
	public void ABrokenIndexLeavesTheKeysAndIsLogged()
	{
		// index.json is cut off mid-object; the keys must then come back untranslated and the
		// parse error be logged.
		string site = SiteCopy(dir => File.WriteAllText(Path.Combine(dir, "index.json"), "{\"sheets\":"));
		LoadLocalization(site, "?language=en-us");
		// The copy is deleted once loading is done, before the assertions run.
		Directory.Delete(site, true);
		Assert.Equal("intro_play_game", Localization.Translate("intro_play_game"));
		Assert.Contains(EngineLoop.log, line => line.Contains("Error in parsing index file"));
	}

	[Fact]
	public void AMissingSheetLeavesTheKeysAndIsLogged()
	{
		// Without game.en-us.json the en-us sheet cannot be fetched, and the logged line must name
		// that file.
		string site = SiteCopy(dir => File.Delete(Path.Combine(dir, "game.en-us.json")));
		LoadLocalization(site, "?language=en-us");
		Directory.Delete(site, true);
		Assert.Equal("intro_play_game", Localization.Translate("intro_play_game"));
		Assert.Contains(EngineLoop.log, line => line.Contains("Unable to retreive translation file") && line.Contains("game.en-us.json"));
	}

	// ---- BundleLibrary

	[Fact]
	public void ABundleLoadsTheAssetNamedLikeItAndTwoRequestsGetTheSameAssetAndAMissingOneEnds()
	{
		EngineLoop.Reset();
		string dataPath = Application.dataPath;
		// dataPath determines the file URL the library loads bundles from; the finally block puts
		// it back for other tests.
		Application.dataPath = "/games/hero";
		try
		{
			Texture2D rock = new Texture2D(8, 8) { name = "Rock" };
			// The bundle at that URL holds Moss and Rock; the library must hand back Rock, named
			// like the bundle, over Moss.
			AssetBundle.Register("file:///games/hero/bundles/Rock.unity3d", new Texture2D(8, 8) { name = "Moss" }, rock);
			BundleLibrary library = null;
			EngineLoop.BuildScene(() => library = new GameObject("BundleLibrary").AddComponent<BundleLibrary>());

			BundleHandle first, second;
			library.LoadAsset("Rock", out first);
			library.LoadAsset("Rock", out second);
			// Two requests for one bundle must both finish and return the very same Rock instance.
			Play.RunUntil(() => first.isDone && second.isDone);
			Assert.Same(rock, first.content);
			Assert.Same(rock, second.content);

			// A missing bundle ends its handle too, with no content.
			BundleHandle missing;
			library.LoadAsset("Gone", out missing);
			Play.RunUntil(() => missing.isDone);
			Assert.Null(missing.content);
		}
		finally
		{
			Application.dataPath = dataPath;
		}
	}

	// ---- GhostData

	static GhostData Recorded()
	{
		ArrayList positions = new ArrayList {
			new PositionData(0.5f, new Vector3(1f, 59.25f, -385.5f), new Vector3(0f, -0.003f, 0.99f), 0.17f),
			new PositionData(1.25f, new Vector3(2f, 60f, -380.75f), Vector3.forward, 5.5f, "boost"),
		};
		// The round trips expect the ghost's time back as 1.25, the last position's time, and the
		// seed as 5749.
		return new GhostData(positions, 5749);
	}

	static void AssertSamePositions(ArrayList expected, ArrayList actual)
	{
		Assert.Equal(expected.Count, actual.Count);
		for (int i = 0; i < expected.Count; i++)
		{
			PositionData e = (PositionData)expected[i], a = (PositionData)actual[i];
			// Floats are compared exactly, so values such as 59.25 and -0.003 must survive the
			// JSON unchanged.
			Assert.Equal(new[] { e.time, e.pos.x, e.pos.y, e.pos.z, e.fwd.x, e.fwd.y, e.fwd.z, e.dist }, new[] { a.time, a.pos.x, a.pos.y, a.pos.z, a.fwd.x, a.fwd.y, a.fwd.z, a.dist });
			Assert.Equal(e.action, a.action);
		}
	}

	[Fact]
	public void GhostDataSurvivesAJsonRoundTrip()
	{
		GhostData ghost = Recorded();
		// Two round trips, string to GhostData and back twice, so the form it writes must also
		// read back.
		GhostData back = new GhostData(new GhostData(ghost.toJSON()).toJSON());
		Assert.Equal(1.25f, back.time);
		Assert.Equal(5749, back.seed);
		AssertSamePositions(ghost.positions, back.positions);
	}

	[Fact]
	public void GhostDataReadsTheDecodedTableTheServerSends()
	{
		GhostData ghost = Recorded();
		// Here the ghost is built from the Hashtable that JSON.JsonDecode returns, rather than
		// from the string.
		GhostData back = new GhostData(new GhostData((Hashtable)JSON.JsonDecode(ghost.toJSON())).toJSON());
		Assert.Equal(5749, back.seed);
		AssertSamePositions(ghost.positions, back.positions);
	}
}
