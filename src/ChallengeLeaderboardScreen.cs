/*
 * Supplies the leaderboard for the active challenge: its download coroutine fetches scores keyed
 * by the current challenge's hash, parses them with the base-class parser and stores the result in
 * scores for the base screen to draw. In the editor the response comes from an inline JSON array
 * after a one-second wait, with no web request.
 */
using UnityEngine;
using System.Collections;

public class ChallengeLeaderboardScreen : LeaderboardScreen
{
	public override string title
	{
		get
		{
			return Localization.Translate("challenge_ranking");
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
		}
		else
		{
			// USE_CLEAN_URLS picks between the path form and the query-string form of the same
			// score request; both embed SessionManager.currentChallenge.hash, so a current
			// challenge must be set before this runs.
			string url = UrlRewriter.USE_CLEAN_URLS ? string.Format("scores/challenge/{0}/", SessionManager.currentChallenge.hash) : string.Format("index.php?module=game_data&action=score&context=challenge&key={0}", SessionManager.currentChallenge.hash);

			WWW www = Web.Call(url);
			yield return www;
			response = Web.ParseRequest(www);
		}

		// A null or badly shaped response makes ParseScores throw, and scores becomes null so that
		// Draw shows the error text.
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
