/*
 * Base screen that downloads, holds and draws a short score list. Download runs the subclass's
 * DownloadScores coroutine with the downloading flag set, then raises onScoresDownloaded. The
 * subclass writes the parsed list, or null on failure, into scores. Draw picks one of three states
 * from those fields: loading while downloading, the rows when scores is non-null, and otherwise an
 * error message. InsertScore lets a caller merge a local result into the list and learn its rank.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class LeaderboardScreen : InterfaceScreen
{
	public Texture2D titleIcon;
	public Texture2D steelFont;
	public Texture2D sidePhotoFrame;

	public GUIStyleAsset challengesLabelStyle;
	public GUIStyleAsset challengerRankingTextStyle;
	public GUIStyleAsset challengerNameTextStyle;
	public GUIStyleAsset loadingTextStyle;

	/// <summary>
	/// Caps the rows drawn; each row's layout elements are looked up by index, so the layout needs
	/// ranking-bar elements for indexes 0 to maxLength - 1.
	/// </summary>
	public int maxLength = 3;

	/// <summary>
	/// Starts with an empty handler so it can be invoked without a null check.
	/// </summary>
	public event System.Action onScoresDownloaded = delegate {};

	/// <summary>
	/// Starts empty, so no rows are drawn before a download; subclasses set it to null when parsing
	/// fails.
	/// </summary>
	protected List<ScoreEntry> scores = new List<ScoreEntry>();

	public abstract string title { get; }
	private bool downloading = false;

	private Color outlineCol = new Color(0, 0, 0, 0.15f);
	private Vector2[] shadowOffsets = new Vector2[]
	{
		new Vector2(0, 0.2f),
		new Vector2(0, 0.19f),
		new Vector2(0, 0.18f),
		new Vector2(0, 0.17f),
		new Vector2(-0.05f, 0.2f),
		new Vector2(-0.05f, 0.19f),
		new Vector2(-0.05f, 0.18f),
		new Vector2(-0.05f, 0.17f),
		new Vector2(0.05f, 0.2f),
		new Vector2(0.05f, 0.19f),
		new Vector2(0.05f, 0.18f),
		new Vector2(0.05f, 0.17f),
	};

	public Coroutine Download()
	{
		return StartCoroutine(_Download());
	}

	/// <summary>
	/// The event fires after the subclass coroutine ends, whether or not parsing succeeded.
	/// </summary>
	private IEnumerator _Download()
	{
		downloading = true;
		yield return StartCoroutine(DownloadScores());
		downloading = false;

		onScoresDownloaded();
	}

	protected abstract IEnumerator DownloadScores();

	/// <summary>
	/// Drops any entry with the same player id, adds the new one with rank 0, sorts by ascending
	/// time so the smallest time ranks first, and renumbers every entry from 1. Example: times 100
	/// and 200 plus a new 150 give ranks 1, 2 and 3, and the method returns 2.
	/// </summary>
	public int InsertScore(Person user, int time)
	{
		scores.RemoveAll((se) => se.player.id == user.id);

		ScoreEntry entry = new ScoreEntry(user, 0, time);
		scores.Add(entry);

		scores.Sort((a, b) => a.time.CompareTo(b.time));

		int rank = 1;
		foreach (ScoreEntry e in scores)
		{
			e.rank = rank++;
		}

		return entry.rank;
    }

	/// <summary>
	/// Expects an ArrayList of Hashtables as the JSON decoder produces them; a null or differently
	/// shaped value throws, and the subclasses catch that.
	/// </summary>
	protected static List<ScoreEntry> ParseScores(object data)
	{
		List<ScoreEntry> scores = new List<ScoreEntry>();
		ArrayList entries = (ArrayList) data;

		foreach (object o in entries)
		{
			ScoreEntry entry = ParseScoreEntry(o);
			scores.Add(entry);
		}

		return scores;
	}
	private static ScoreEntry ParseScoreEntry(object data)
	{
		Hashtable table = (Hashtable) data;

		// rank and time arrive as JSON strings, so they go through ToString and int.Parse; a
		// missing key or non-numeric text throws.
		int rank = int.Parse(table["rank"].ToString());
		int time = int.Parse(table["time"].ToString());
		Person player = Person.Parse(table["player"]);

		return new ScoreEntry(player, rank, time);
	}

	public override void Draw()
	{
		DrawHeader(titleIcon, title);

		if (downloading)
		{
			DrawLoading();
		}
		else if (scores != null)
		{
			DrawScores(scores);
		}
		else
		{
			DrawError();
		}
	}

	protected void DrawHeader(Texture2D icon, string title)
	{
		GUI.DrawTexture(Master2D.Rectangle("leaderboard-globe"), icon, ScaleMode.ScaleToFit);
		// The same upper-cased title is drawn three times in one rectangle: first the outline,
		// then the shadow, then the steel-textured overlay, and each later pass paints over the
		// earlier ones.
		TextUtils.LabelWithOutline(Master2D.Rectangle("leaderboard-label"), title.ToUpper(), challengesLabelStyle.guiStyle, outlineCol);
		TextUtils.LabelWithShadow(Master2D.Rectangle("leaderboard-label"), title.ToUpper(), challengesLabelStyle.guiStyle, 1.5f);
		TextUtils.LabelWithOverlay(Master2D.Rectangle("leaderboard-label"), title.ToUpper(), challengesLabelStyle.guiStyle, steelFont);
	}

	protected void DrawScores(IEnumerable<ScoreEntry> scores)
	{
		int c = 0;
		foreach(ScoreEntry entry in scores)
		{
			DrawScoreEntry(c++, entry);
			if (c >= maxLength)
				break;
		}
	}

	/// <summary>
	/// index picks the ranking-bar-{index}-... layout elements, so row 0 uses
	/// ranking-bar-0-photo-frame and so on. Times are formatted by ResultScreen.FormatedGameTime.
	/// </summary>
	void DrawScoreEntry(int index, ScoreEntry entry)
	{
		string photoFrame = string.Format("ranking-bar-{0}-photo-frame", index);
		GUI.DrawTexture(Master2D.Rectangle(photoFrame), sidePhotoFrame);

		string photo = string.Format("ranking-bar-{0}-photo", index);
		GUI.DrawTexture(Master2D.Rectangle(photo), entry.player.picture);

		string rank = string.Format("ranking-bar-{0}-rank", index);
		TextUtils.LabelWithOutline(Master2D.Rectangle(rank), entry.rank.ToString(), challengerRankingTextStyle.guiStyle, outlineCol);
		TextUtils.LabelWithShadow(Master2D.Rectangle(rank), entry.rank.ToString(), challengerRankingTextStyle.guiStyle, 1.5f);
		TextUtils.LabelWithOverlay(Master2D.Rectangle(rank), entry.rank.ToString(), challengerRankingTextStyle.guiStyle, steelFont);

		string name = string.Format("ranking-bar-{0}-name", index);
		TextUtils.LabelWithOutline(Master2D.Rectangle(name), entry.player.name.ToUpper(), challengerNameTextStyle.guiStyle, outlineCol);
		TextUtils.LabelWithShadow(Master2D.Rectangle(name), entry.player.name.ToUpper(), challengerNameTextStyle.guiStyle, 1.5f);
		TextUtils.LabelWithOverlay(Master2D.Rectangle(name), entry.player.name.ToUpper(), challengerNameTextStyle.guiStyle, steelFont);

		string time = string.Format("ranking-bar-{0}-time", index);
		TextUtils.LabelWithOutline(Master2D.Rectangle(time), ResultScreen.FormatedGameTime(entry.time), challengerRankingTextStyle.guiStyle, outlineCol);
		TextUtils.LabelWithShadow(Master2D.Rectangle(time), ResultScreen.FormatedGameTime(entry.time), challengerRankingTextStyle.guiStyle, 1.5f);
		TextUtils.LabelWithOverlay(Master2D.Rectangle(time), ResultScreen.FormatedGameTime(entry.time), challengerRankingTextStyle.guiStyle, steelFont);
	}

	void DrawError()
	{
		TextUtils.LabelWithOverlay(Master2D.Rectangle("leaderboard-loading"), Localization.Translate("error_loading_scores"), loadingTextStyle.guiStyle, steelFont);
	}

	void DrawLoading()
	{
		TextUtils.LabelWithOverlay(Master2D.Rectangle("leaderboard-loading"), Localization.Translate("loading_scores"), loadingTextStyle.guiStyle, steelFont);
	}


	protected class ScoreEntry
	{
		public Person player;
		public int rank;
		public int time;

		public ScoreEntry(Person player, int rank, int time)
		{
			this.player = player;
			this.rank = rank;
			this.time = time;
		}
	}
}
