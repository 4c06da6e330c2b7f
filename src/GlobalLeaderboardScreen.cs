/*
 * Supplies the per-stage leaderboard for the stage selected in the main menu, with the same
 * download, parse and store steps as the challenge leaderboard. Outside the editor the request key
 * is the numeric stage id of mainMenu.CurrentStage. In the editor an inline JSON array is decoded
 * after a one-second wait, and a decoding failure is logged with the parser's error snippet.
 */
using UnityEngine;
using System.Collections;

public class GlobalLeaderboardScreen : LeaderboardScreen
{
	/// <summary>
	/// Must be assigned, since its CurrentStage chooses which stage's scores are requested.
	/// </summary>
	public MainMenu mainMenu;

	public override string title
	{
		get
		{
			return Localization.Translate("global_ranking");
		}
	}

	protected override IEnumerator DownloadScores()
	{
		object response;

		if (Application.isEditor)
		{

			yield return new WaitForSeconds(1.0f);
			response = JSON.JsonDecode(@"[
				{
					""time"":""132826"",
					""rank"":""1"",
					""player"":{
						""id"":""19"",
						""fb_id"":""1000000001"",
						""name"":""Anna Visser"",
						""first_name"":""Anna"",
						""picture"":""http://photos.example/player1.jpg""
					}
				},
				{
					""time"":""132851"",
					""rank"":""2"",
					""player"":{
						""id"":""20"",
						""fb_id"":""1000000002"",
						""name"":""Bram Smit"",
						""first_name"":""Bram"",
						""picture"":""http://photos.example/player2.gif""
					}
				},
				{
					""time"":""131669"",
					""rank"":""3"",
					""player"":{
						""id"":""14"",
						""fb_id"":""1000000003"",
						""name"":""Carla Bakker"",
						""first_name"":""Carla"",
						""picture"":""http://photos.example/player3.jpg""
					}
				}]");

			if (response == null)
			{
				Debug.LogError("Invalid JSON: " + JSON.GetLastErrorSnippet());
			}
		}
		else
		{
			// stageId is cast to int so the key is its numeric value in either URL form.
			string url = UrlRewriter.USE_CLEAN_URLS ? string.Format("scores/game/{0}/", (int) mainMenu.CurrentStage.stageId) : string.Format("index.php?module=game_data&action=score&context=game&key={0}", (int) mainMenu.CurrentStage.stageId);

			WWW www = Web.Call(url);
			yield return www;
			response = Web.ParseRequest(www);
		}

		try
		{
			scores = ParseScores(response);
		}
		catch (System.Exception e)
		{
			Debug.LogError(string.Format("[LEADERBOARD] Error parsing global scores.\n{0}\n{1}", e, Web.lastParsedText));
			scores = null;
		}
	}
}
