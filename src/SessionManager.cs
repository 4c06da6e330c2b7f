/*
 * Keeps the signed-in player's session state in static properties and fills it through coroutines
 * that talk to the game's web backend. That state covers the profile and unlocked item ids, saved
 * game references, downloaded ghost data, and the challenge list, current challenge and
 * challenge-creation result. Each public static entry point starts a private iterator on the
 * shared instance and returns the Coroutine, so a caller can yield on it and then read the static
 * property it fills. In the editor, every request is either answered from literal JSON or skipped.
 * A logout event clears the state, and creating a challenge waits for the hosting page to answer
 * through OnChallengeRequestSent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// All session data is static; the inherited instance runs the coroutines and receives the page
/// callback.
/// </summary>
public class SessionManager : SessionManagerBase
{
	#region UserData

	/// <summary>
	/// Null until a profile load succeeds, and null again after a logout.
	/// </summary>
	public static Person currentUserData { get; private set; }
	/// <summary>
	/// Unlocked item ids; null after a logout until the next successful profile load.
	/// </summary>
	private static List<int> unlocks = new List<int>();

	/// <summary>
	/// Filled by OnChallengeRequestSent and polled by _CreateChallenge; null means no answer has
	/// arrived yet.
	/// </summary>
	private static ChallengeRequest challengeRequest = null;

	
	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable ties the static logout reset to this
	/// component being enabled; while it is disabled, a logout leaves the old session data in
	/// place.
	/// </summary>
	protected void OnEnable()
	{
		SessionManagerBase.onLogout += ResetOnLogout;
	}

	protected void OnDisable()
	{
		SessionManagerBase.onLogout -= ResetOnLogout;
	}

	/// <summary>
	/// Nulls the collections rather than emptying them, so IsItemAvailable returns false and the
	/// challenge list reads as not loaded until the next successful load; lastChallengeSuccessful
	/// is left unchanged.
	/// </summary>
	private static void ResetOnLogout()
	{
		currentUserData = null;
		unlocks = null;
		challenges = null;
		lastSavedGame = null;
		currentGhostData = null;
		currentChallenge = null;
		challengeRequest = null;
	}

	/// <summary>
	/// Looks the id up in the list filled by LoadPlayerData and grown by UnlockItems; with no list,
	/// as after a logout, every id reports unavailable.
	/// </summary>
	public static bool IsItemAvailable(int id)
	{
		return unlocks != null && unlocks.Contains(id);
	}

	/// <summary>
	/// Fetches the profile, then reads "user" into currentUserData and "unlocks" into the id list;
	/// any cast or parse failure, including a failure string instead of an object, lands in the
	/// catch.
	/// </summary>
	protected override IEnumerator LoadPlayerData()
	{
		object responseData;

		// In the editor no request is made; the profile is decoded from the literal below, which
		// unlocks ids 0 to 5.
		if(Application.isEditor)
		{
			responseData = (Hashtable)JSON.JsonDecode(
			@"
				{
					""unlocks"":[0,1,2,3,4,5],
					""user"": {
						""id"":""1"",
						""fb_id"":""100000000000001"",
						""name"":""Editor User"",
						""first_name"":""Editor"",
						""picture"":""https://graph.facebook.com/100000000000001/picture""
					}
				}");
		}
		else
		{
			// UrlRewriter.USE_CLEAN_URLS picks between a path-style route and the matching
			// index.php query route; every request below makes the same choice.
			string url = UrlRewriter.USE_CLEAN_URLS ? "user/profile/" : "index.php?module=user_data";

			WWW www = Web.Call(url);
			yield return www;


			responseData = Web.ParseRequest(www);
		}

		try
		{
			Hashtable data = (Hashtable)responseData;

			// currentUserData is assigned before the unlocks are parsed, so if only the unlock
			// list is malformed the user stays set while the catch empties the list.
			SessionManager.currentUserData = Person.Parse(data["user"]);
			unlocks = ParseUnlocks(data["unlocks"]);

			Debug.Log(string.Format("[SESSION] User: {0} ({1})\nUnlocks: {2}", SessionManager.currentUserData.name, SessionManager.currentUserData.facebookId, string.Join(",", unlocks.Select(u => u.ToString()).ToArray())));
		}
		catch (Exception e)
		{
			Debug.LogError(string.Format("[SESSION] Invalid profile format.\n{0}\n{1}", e, Web.lastParsedText));
			// After a logout the list is null and stays null here, so IsItemAvailable keeps
			// returning false; otherwise the list is emptied rather than left with the ids it held
			// before.
			if(unlocks != null)
				unlocks.Clear();
		}
	}

	/// <summary>
	/// Returns the started Coroutine so a caller can yield until the server call ends.
	/// </summary>
	public static Coroutine UnlockItems(params int[] ids) { return instance.StartCoroutine(_UnlockItems(ids)); }
	private static IEnumerator _UnlockItems(int[] ids)
	{
		int numIds = ids.Length;

		// A call with no ids sends nothing.
		if(numIds <= 0)
			yield break;

		// Every id given goes into the request, duplicates included, even though the local list
		// gets each id only once.
		ArrayList unlockIds = new ArrayList(numIds);

		for(int i = 0; i < numIds; i++)
		{
			int id = ids[i];
			unlockIds.Add(id);

			// The local unlock list changes before the request is sent, so IsItemAvailable reports
			// the new items right away, whether or not the save succeeds; with no list (logged out,
			// or a failed profile load after a logout) only the request is sent.
			if(unlocks != null && !unlocks.Contains(id))	
				unlocks.Add(id);
		}

		object responseData = null;

		if(!Application.isEditor)	// In the editor, we just leave out any response data
		{
			string url = UrlRewriter.USE_CLEAN_URLS ? "user/unlock/" : "index.php?module=user_data";

			WWW www = Web.Call(url, unlockIds);
			yield return www;

			responseData = Web.ParseRequest(www);
		}

		// Only the exact string "RESPONSE_FAIL" counts as failure; any other result, including the
		// null left in the editor, is logged as saved.
		if(responseData as string == "RESPONSE_FAIL")
		{
			Debug.LogError(string.Format("[SESSION] Unlock could not be saved.\n{0}", Web.lastParsedText));
		}
		else
		{
			Debug.Log("[SESSION] Unlocks saved.");
		}
	}

	/// <summary>
	/// Converts each entry through its text form, so both 3 and "3" become 3, while an entry like
	/// "x" or 2.5 is logged and skipped. A missing or non-array value throws, and LoadPlayerData
	/// catches it.
	/// </summary>
	private static List<int> ParseUnlocks(object obj)
	{
		List<int> unlocks = new List<int>();
		ArrayList unlocksData = (ArrayList)obj;

		foreach(var unlockData in unlocksData)
		{
			int id;
			if(int.TryParse (unlockData.ToString(), out id))
			{
				unlocks.Add(id);
			}
			else
			{
				Debug.LogError(string.Format("[SESSION] Invalid unlockable format.\n{0}", unlockData.ToString()));
			}
		}

		return unlocks;
	}

	#endregion

	#region GameData
	/// <summary>
	/// Reference to the most recent game saved or challenge completed; both calls clear it at the
	/// start and leave it null on failure.
	/// </summary>
	public static GameReference lastSavedGame { get; private set; }
	/// <summary>
	/// Ghost run for currentChallenge; null while loading, after a failed load, or once cleared.
	/// </summary>
	public static GhostData currentGhostData { get; private set; }

	public class GameReference
	{
		/// <summary>
		/// Both values come from ToString on the server fields, so a numeric id 1 becomes "1".
		/// </summary>
		public string id, hash;

		public GameReference(string id, string hash)
		{
			this.id = id;
			this.hash = hash;
		}
	}

	public static Coroutine SaveGame(int time, int level) { return instance.StartCoroutine(_SaveGame(time, level)); }
	/// <summary>
	/// Clearing lastSavedGame first means a caller that reads it after yielding sees null on
	/// failure instead of an older game.
	/// </summary>
	private static IEnumerator _SaveGame(int time, int level)
	{
		lastSavedGame = null;

		Hashtable gameData = new Hashtable();
		gameData["time"] = time;
		gameData["level"] = level;

		object responseData;

		if(Application.isEditor)
		{
			// The editor save decodes a fixed id and hash instead of calling the server.
			responseData = (Hashtable)JSON.JsonDecode("{\"id\":1,\"hash\":\"hash1\"}");
		}
		else
		{
			string url = UrlRewriter.USE_CLEAN_URLS ? "game/save/" : "index.php?module=game_data&action=game_save";

			WWW www = Web.Call(url, gameData);
			yield return www;
			
			responseData = Web.ParseRequest(www);
		}

		try
		{
			// ParseGameReference throws on a non-object response or a missing id or hash, which
			// sends control to the catch.
			lastSavedGame = ParseGameReference(responseData);
			Debug.Log(string.Format("[SESSION] Game saved.\nid: {0}\nhash: {1}", lastSavedGame.id, lastSavedGame.hash));
		}
		catch(Exception)
		{
			Debug.LogError(string.Format("[SESSION] Game could not be saved.\n{0}", Web.lastParsedText));
			lastSavedGame = null;
		}
	}

	/// <summary>
	/// Within this class only AcceptChallenge starts this, after setting currentChallenge.
	/// </summary>
	private static Coroutine LoadGhostData(Challenge challenge) { return instance.StartCoroutine(_LoadGhostData(challenge)); }
	private static IEnumerator _LoadGhostData(Challenge challenge)
	{
		// Clears any previous ghost, so data for an earlier challenge is never paired with the new
		// one.
		currentGhostData = null;

		object responseData;

		if(Application.isEditor)
		{
			responseData = (Hashtable)JSON.JsonDecode (
@"{""fbid"":""1"",""level"":""2"",""time"":""543"",""hash"":""asdga"",""game_data"":{""seed"":5749,""positions"":[{""t"":0.1105232,""x"":0,""y"":59.26896,""z"":-385.9218,""a"":"""",	""fx"":0,""fy"":-0.00307465,""fz"":0.9999953,""d"":0.1691206},
{""t"":0.2284737,""x"":0,""y"":62.21635,""z"":-385.4756,""a"":"""",	""fx"":0,""fy"":-0.00307465,""fz"":0.9999953,""d"":0.6153507},
{""t"":0.3447075,""x"":0,""y"":65.11994,""z"":-384.7643,""a"":"""",	""fx"":0,""fy"":-0.00307465,""fz"":0.9999953,""d"":1.326599},
{""t"":0.4616928,""x"":0,""y"":68.04158,""z"":-383.7754,""a"":"""",	""fx"":0,""fy"":-0.003074631,""fz"":0.9999953,""d"":2.315606},
{""t"":0.5786667,""x"":0,""y"":70.96202,""z"":-382.5128,""a"":"""",	""fx"":0,""fy"":-0.00307465,""fz"":0.9999953,""d"":3.578161},
{""t"":0.6974525,""x"":0,""y"":73.49054,""z"":-380.9499,""a"":"""",	""fx"":0,""fy"":-0.00307465,""fz"":0.9999953,""d"":5.141049},
{""t"":0.813343,""x"":0,""y"":73.48502,""z"":-379.1543,""a"":"""",	""fx"":0,""fy"":-0.003073124,""fz"":0.9999953,""d"":6.936713},
{""t"":0.9324036,""x"":0,""y"":73.47849,""z"":-377.0285,""a"":"""",	""fx"":0,""fy"":-0.003074631,""fz"":0.9999953,""d"":9.062525},
{""t"":1.04837,""x"":0,""y"":73.47128,""z"":-374.6866,""a"":"""",	""fx"":0,""fy"":-0.00307465,""fz"":0.9999953,""d"":11.40445},
{""t"":1.162922,""x"":0,""y"":73.46336,""z"":-372.1098,""a"":"""",	""fx"":0,""fy"":-0.003076176,""fz"":0.9999953,""d"":13.98118},
{""t"":1.278999,""x"":0,""y"":73.45451,""z"":-369.2303,""a"":"""",	""fx"":0,""fy"":-0.003074631,""fz"":0.9999953,""d"":16.86069},
{""t"":1.394844,""x"":0,""y"":73.44485,""z"":-366.0881,""a"":"""",	""fx"":0,""fy"":-0.003074631,""fz"":0.9999953,""d"":20.00291},
{""t"":1.512161,""x"":0,""y"":73.43422,""z"":-362.6319,""a"":"""",	""fx"":0,""fy"":-0.003074631,""fz"":0.9999953,""d"":23.4592},
{""t"":1.629894,""x"":0,""y"":73.33157,""z"":-358.8865,""a"":"""",	""fx"":0,""fy"":-0.003073105,""fz"":0.9999953,""d"":27.20485},
{""t"":1.746098,""x"":0,""y"":72.7754,""z"":-354.9202,""a"":"""",	""fx"":0,""fy"":-0.003076176,""fz"":0.9999953,""d"":31.17285},
{""t"":1.860313,""x"":0,""y"":71.66789,""z"":-350.761,""a"":"""",	""fx"":0,""fy"":-0.003076176,""fz"":0.9999953,""d"":35.3354},
{""t"":1.97694,""x"":0,""y"":70.04456,""z"":-346.2453,""a"":"""",	""fx"":0,""fy"":-0.00307465,""fz"":0.9999953,""d"":39.85608},
{""t"":2.100288,""x"":0,""y"":67.97069,""z"":-341.1718,""a"":"""",	""fx"":0,""fy"":-0.003073124,""fz"":0.9999953,""d"":44.936},
{""t"":2.219425,""x"":0,""y"":65.83134,""z"":-335.9846,""a"":"""",	""fx"":0,""fy"":-0.003076157,""fz"":0.9999953,""d"":50.12973},
{""t"":2.337307,""x"":0,""y"":63.98743,""z"":-330.5723,""a"":"""",	""fx"":0,""fy"":-0.00307465,""fz"":0.9999953,""d"":55.54762},
{""t"":2.453671,""x"":0,""y"":62.514,""z"":-324.9568,""a"":"""",	""fx"":0,""fy"":-0.003076176,""fz"":0.9999953,""d"":61.1677},
{""t"":2.569603,""x"":0,""y"":61.3921,""z"":-319.0916,""a"":"""",	""fx"":0,""fy"":-0.00307465,""fz"":0.9999953,""d"":67.03619},
{""t"":2.685509,""x"":0,""y"":60.51888,""z"":-312.9586,""a"":"""",	""fx"":0,""fy"":-0.003076176,""fz"":0.9999953,""d"":73.17191},
{""t"":2.801411,""x"":0,""y"":59.86741,""z"":-306.5563,""a"":"""",	""fx"":0,""fy"":-0.003073105,""fz"":0.9999953,""d"":79.5762},
{""t"":2.917622,""x"":0,""y"":59.39958,""z"":-299.8665,""a"":"""",	""fx"":0,""fy"":-0.00307465,""fz"":0.9999953,""d"":86.26737},
{""t"":3.033848,""x"":0,""y"":59.06587,""z"":-292.9053,""a"":"""",	""fx"":0,""fy"":-0.00307465,""fz"":0.9999953,""d"":93.22957},
{""t"":3.150276,""x"":0,""y"":58.82773,""z"":-285.6609,""a"":"""",	""fx"":0,""fy"":-0.003073105,""fz"":0.9999953,""d"":100.4748},
{""t"":3.268021,""x"":0.0899706,""y"":58.65295,""z"":-278.0579,""a"":"""",	""fx"":0,""fy"":-0.00307465,""fz"":0.9999953,""d"":108.0783},
{""t"":3.401455,""x"":0.678842,""y"":58.48001,""z"":-269.1107,""a"":"""",	""fx"":0,""fy"":-0.003073105,""fz"":0.9999953,""d"":117.0259},
{""t"":3.518108,""x"":1.314225,""y"":58.19339,""z"":-260.9942,""a"":"""",	""fx"":0,""fy"":-0.003074641,""fz"":0.9999953,""d"":125.1432},
{""t"":3.635487,""x"":1.715259,""y"":57.42351,""z"":-252.5539,""a"":"""",	""fx"":0,""fy"":-0.003073115,""fz"":0.9999953,""d"":133.5859},
{""t"":3.751938,""x"":1.526189,""y"":56.20379,""z"":-243.9097,""a"":"""",	""fx"":0,""fy"":-0.003076167,""fz"":0.9999953,""d"":142.2338},
{""t"":3.868332,""x"":0.6503863,""y"":54.88691,""z"":-234.9991,""a"":"""",	""fx"":0,""fy"":-0.003074631,""fz"":0.9999953,""d"":151.1485},
{""t"":3.984596,""x"":-0.8800008,""y"":53.66397,""z"":-225.8275,""a"":"""",	""fx"":0,""fy"":-0.00280915,""fz"":0.9999961,""d"":160.3237},
{""t"":4.101147,""x"":-2.894037,""y"":52.9627,""z"":-216.5596,""a"":"""",	""fx"":0,""fy"":-0.02158075,""fz"":0.9997671,""d"":169.793},
{""t"":4.219204,""x"":-5.281987,""y"":52.70282,""z"":-207.1818,""a"":"""",	""fx"":0,""fy"":-0.04466289,""fz"":0.9990021,""d"":179.6622},
{""t"":4.334919,""x"":-7.934261,""y"":52.22884,""z"":-197.6566,""a"":"""",	""fx"":0,""fy"":-0.06365366,""fz"":0.9979721,""d"":189.6053},
{""t"":4.460888,""x"":-10.86011,""y"":51.48861,""z"":-186.9176,""a"":"""",	""fx"":0,""fy"":-0.08115568,""fz"":0.9967014,""d"":200.7385},
{""t"":4.577213,""x"":-13.93897,""y"":50.61596,""z"":-176.6871,""a"":"""",	""fx"":0,""fy"":-0.09496435,""fz"":0.9954807,""d"":211.2973},
{""t"":4.693523,""x"":-16.86674,""y"":49.57579,""z"":-166.1621,""a"":"""",	""fx"":0,""fy"":-0.106936,""fz"":0.9942659,""d"":222.1254},
{""t"":4.808567,""x"":-19.08109,""y"":48.39384,""z"":-155.4708,""a"":"""",	""fx"":0,""fy"":-0.1172714,""fz"":0.9930999,""d"":233.101},
{""t"":4.925114,""x"":-20.30793,""y"":47.05064,""z"":-144.3548,""a"":"""",	""fx"":0,""fy"":-0.1264457,""fz"":0.9919735,""d"":244.4903},
{""t"":5.043934,""x"":-20.45476,""y"":45.53962,""z"":-132.7328,""a"":"""",	""fx"":0,""fy"":-0.1346539,""fz"":0.9908927,""d"":256.3827},
{""t"":5.162525,""x"":-19.69806,""y"":43.89711,""z"":-120.8438,""a"":"""",	""fx"":0,""fy"":-0.1418261,""fz"":0.9898916,""d"":268.5338},
{""t"":5.278671,""x"":-18.23162,""y"":42.16678,""z"":-108.9289,""a"":"""",	""fx"":0,""fy"":-0.1479848,""fz"":0.9889897,""d"":280.7056},
{""t"":5.395481,""x"":-16.23803,""y"":40.31084,""z"":-96.66891,""a"":"""",	""fx"":0,""fy"":-0.1533965,""fz"":0.9881647,""d"":293.2196},
{""t"":5.513054,""x"":-13.8537,""y"":38.3325,""z"":-84.05181,""a"":"""",	""fx"":0,""fy"":-0.1581241,""fz"":0.9874192,""d"":306.0912},
{""t"":5.630047,""x"":-11.1904,""y"":36.26057,""z"":-71.222,""a"":"""",	""fx"":0,""fy"":-0.162163,""fz"":0.986764,""d"":319.1734},
{""t"":5.748367,""x"":-8.176359,""y"":34.06641,""z"":-57.96613,""a"":"""",	""fx"":0,""fy"":-0.1656083,""fz"":0.9861916,""d"":332.683},
{""t"":5.866123,""x"":-4.958128,""y"":31.79107,""z"":-44.49582,""a"":"""",	""fx"":0,""fy"":-0.1684279,""fz"":0.985714,""d"":346.406},
{""t"":5.983559,""x"":-1.677972,""y"":29.43717,""z"":-30.78356,""a"":"""",	""fx"":0,""fy"":-0.1706501,""fz"":0.9853317,""d"":360.3679},
{""t"":6.10326,""x"":1.652601,""y"":26.95792,""z"":-16.51917,""a"":"""",	""fx"":0,""fy"":-0.1723016,""fz"":0.9850442,""d"":374.8836},
{""t"":6.226871,""x"":5.033702,""y"":24.32112,""z"":-1.481217,""a"":"""",	""fx"":0,""fy"":-0.1733518,""fz"":0.9848599,""d"":390.176},
{""t"":6.345394,""x"":8.4648,""y"":21.72945,""z"":13.22824,""a"":"""",	""fx"":0,""fy"":-0.1737023,""fz"":0.9847982,""d"":405.1242},
{""t"":6.463444,""x"":11.88618,""y"":19.09543,""z"":28.16694,""a"":"""",	""fx"":0,""fy"":-0.1733704,""fz"":0.9848567,""d"":420.2912},
{""t"":6.584026,""x"":15.305,""y"":16.3615,""z"":43.72699,""a"":"""",	""fx"":0,""fy"":-0.172259,""fz"":0.9850517,""d"":436.0728},
{""t"":6.701378,""x"":18.7159,""y"":13.67142,""z"":59.16454,""a"":"""",	""fx"":0,""fy"":-0.1703343,""fz"":0.9853863,""d"":451.7092},
{""t"":6.828812,""x"":21.85774,""y"":10.73434,""z"":76.2631,""a"":"""",	""fx"":0,""fy"":-0.1671506,""fz"":0.9859314,""d"":469.0059},
{""t"":6.947334,""x"":24.59046,""y"":8.005932,""z"":92.492,""a"":"""",	""fx"":0,""fy"":-0.1629663,""fz"":0.9866316,""d"":485.381},
{""t"":7.067234,""x"":26.72972,""y"":5.274696,""z"":109.2263,""a"":"""",	""fx"":0,""fy"":-0.1572471,""fz"":0.9875593,""d"":502.2321}
]}}");
		}
		else
		{
			Debug.Log(String.Format("[SESSION] Loading challenge ({0})", challenge.hash));
			// The challenge hash selects which ghost to download, as a path segment or as the hash
			// query value.
			string url = UrlRewriter.USE_CLEAN_URLS ? String.Format("challenge/load/{0}/", challenge.hash) : String.Format("index.php?module=game_data&action=challenge_load&hash={0}", challenge.hash);

			WWW www = Web.Call(url);
			yield return www;
			
			responseData = Web.ParseRequest(www);
		}

		try
		{
			// A response that is not an object fails the cast in ParseGhostData; the catch leaves
			// currentGhostData null, so challengeLoaded stays false until
			// ClearCurrentChallengeData or another accept.
			currentGhostData = ParseGhostData(responseData);
			Debug.Log(String.Format("[SESSION] Downloaded ghostdata ({0})", currentGhostData.time));
		}
		catch(Exception)
		{
			Debug.LogError(string.Format("[SESSION] Invalid ghostdata format.\n{0}", Web.lastParsedText));
			currentGhostData = null;
		}
	}

	/// <summary>
	/// A missing key gives null from the Hashtable and throws on ToString, so callers rely on their
	/// own try/catch.
	/// </summary>
	private static GameReference ParseGameReference(object obj)
	{
		Hashtable hashTable = (Hashtable)obj;

		string id = hashTable["id"].ToString();
		string hash = hashTable["hash"].ToString();

		return new GameReference(id, hash);
	}

	private static GhostData ParseGhostData(object obj)
	{
		Hashtable hashTable = (Hashtable)obj;

		return new GhostData(hashTable);
	}

	/// <summary>
	/// Resets both halves of the challenge state; with currentChallenge null, challengeLoaded reads
	/// true again.
	/// </summary>
	public static void ClearCurrentChallengeData()
	{
		currentGhostData = null;
		currentChallenge = null;
	}

	#endregion
	#region Challenge Data

	public static List<Challenge> challenges { get; private set; }
	public static Challenge currentChallenge { get; private set; }
	/// <summary>
	/// Set false at the start of every creation, and set true only when the server call for at
	/// least one recipient does not fail.
	/// </summary>
	public static bool lastChallengeSuccessful { get; private set; }

	/// <summary>
	/// True when no challenge is being played or its ghost has arrived. Right after AcceptChallenge
	/// it is false; after a successful ghost download, or once the challenge is cleared, it is
	/// true.
	/// </summary>
	public static bool challengeLoaded { get { return (currentChallenge == null || currentGhostData != null); } }

	// Challenge creation
	public static Coroutine CreateChallenge(GameReference game, GhostData ghost)
	{
		// The analytics event is sent when the call is made, whatever the outcome.
		GA.API.Design.NewEvent("FB Challenge set");
		return instance.StartCoroutine(_CreateChallenge(game, ghost));
	}

	private static IEnumerator _CreateChallenge(GameReference game, GhostData ghost)
	{
		// Clearing the shared request before the page call means the wait loop below ends only on
		// an answer that arrives after this point.
		challengeRequest = null;
		lastChallengeSuccessful = false;

		if(Screen.fullScreen)
		{
			Screen.fullScreen = false;
		}

		// The ghost's time is the race time in seconds.
		System.TimeSpan t = TimeSpan.FromMilliseconds(Mathf.RoundToInt(ghost.time * 1000f));
		// Only the minute, second and millisecond parts are shown, so whole hours are dropped. For
		// example 135.486 s becomes "02:15:486", and 3,735.486 s shows as "02:15:486" as well.
		string time = string.Format("{0:D2}:{1:D2}:{2:D3}", t.Minutes, t.Seconds, t.Milliseconds);
		// The formatted time fills the "time" placeholder of the localized "apprequest_msg" text.
		string message = Localization.Translate("apprequest_msg", new Localization.Replacement("time", time));
		
		// This can return three results: The challengeRequest data;
		// the challengeRequest data along with a list of selected friends; or null, if the request was cancelled.
		Application.ExternalCall("createChallenge", game.hash, message, instance.gameObject.name, "OnChallengeRequestSent");

		// The editor has no hosting page, so the callback is invoked directly with a request id
		// and one recipient.
		if(Application.isEditor)
			instance.gameObject.SendMessage("OnChallengeRequestSent", string.Format("{{\"request\":\"test_request\",\"to\":[\"{0}\"]}}", EDITOR_USER_ID));

		// Polls once per frame until OnChallengeRequestSent stores a request; a cancelled or
		// unreadable answer also stores one, with null fields, so the loop still ends.
		while(challengeRequest == null)
			yield return null;

		// A cancel or an empty recipient list skips the server call and leaves
		// lastChallengeSuccessful false.
		if(challengeRequest.challengees != null && challengeRequest.challengees.Count > 0)
		{
			// The server gets the saved game hash, the ghost's recorded run, the page's request id
			// and the recipient list.
			Hashtable data = new Hashtable();
			data["hash"] = game.hash;
			data["game_data"] = ghost.GetGameData();
			data["request"] =  challengeRequest.requestId;
			data["users"] = challengeRequest.challengees;
			
			object responseData = null;

			if(!Application.isEditor)
			{
				string url = UrlRewriter.USE_CLEAN_URLS ? "challenge/create/" : "index.php?module=game_data&action=challenge_create";

				WWW www = Web.Call(url, data);
				yield return www;				
				responseData = Web.ParseRequest(www);
			}

			// In the editor responseData stays null, so creation counts as successful.
			if(responseData as string == "RESPONSE_FAIL")
			{
				lastChallengeSuccessful = false;
				Debug.LogError(string.Format("[SESSION] Unable to create challenge for game '{0}'\n{1}.", game.hash, Web.lastParsedText));
			}
			else
			{
				lastChallengeSuccessful = true;
				Debug.Log(string.Format("[SESSION] Challenge created for game '{0}'.", game.hash));
			}
		}

		challengeRequest = null;
	}

	/// <summary>
	/// Carries the page's answer from OnChallengeRequestSent to the waiting _CreateChallenge; null
	/// challengees means cancelled or unreadable.
	/// </summary>
	private class ChallengeRequest
	{
		public string requestId;
		public ArrayList challengees;
		
		public ChallengeRequest(string requestId, ArrayList challengees)
		{
			this.requestId = requestId;
			this.challengees = challengees;
		}
	}

	/// <summary>
	/// Called by name from the hosting page, or through SendMessage in the editor, with a JSON
	/// string holding "request" and "to". Any failure, such as a missing request id or a response
	/// that is not an object, is stored as a cancelled request so the waiting coroutine can finish.
	/// A response without "to" also reads as cancelled.
	/// </summary>
	public void OnChallengeRequestSent(string response)
	{
		Debug.Log (string.Format("[SESSION] Challenge request sent:\n{0}", response));
		challengeRequest = null;

		try
		{
			Hashtable responseObj = (Hashtable)JSON.JsonDecode(response);

			ArrayList challengees = (ArrayList)responseObj["to"];
			string requestId = responseObj["request"].ToString();

			challengeRequest = new ChallengeRequest(requestId, challengees);
		}
		catch(Exception e)
		{
			challengeRequest = new ChallengeRequest(null, null); // Cancelled in this case
			Debug.LogError(string.Format("[SESSION] Unable to parse challenge request response.\n{0}", e));
		}
	}
	
	// Load Challenge overview
	public static Coroutine LoadChallenges() { return instance.StartCoroutine(_LoadChallenges()); }
	/// <summary>
	/// challenges is null while loading and after any failure, and a list, possibly empty, on
	/// success.
	/// </summary>
	private static IEnumerator _LoadChallenges()
	{
		challenges = null;
		object responseData;
		
		if(Application.isEditor)
		{
			// The literal goes through string.Format to insert EDITOR_USER_ID, which is why its
			// JSON braces are doubled.
			responseData = (ArrayList)JSON.JsonDecode(string.Format(
			@"[{{
				""id"":""1"",
				""hash"":""somehash1"",
				""time"":135486,
				""level"":1,
				""challenger"":{{
					""id"":""1"",
					""fb_id"":""{0}"",
					""name"":""Editor User"",
					""first_name"":""Editor"",
					""picture"":""https://graph.facebook.com/{0}/picture""
				}}
			}}, {{
				""id"":""2"",
				""hash"":""somehash2"",
				""time"":135486,
				""level"":2,
				""challenger"":{{
					""id"":""1"",
					""fb_id"":""{0}"",
					""name"":""Editor User"",
					""first_name"":""Editor"",
					""picture"":""https://graph.facebook.com/{0}/picture""
				}}
			}}, {{
				""id"":""3"",
				""hash"":""somehash3"",
				""time"":135486,
				""level"":1,
				""challenger"":{{
					""id"":""1"",
					""fb_id"":""{0}"",
					""name"":""Editor User"",
					""first_name"":""Editor"",
					""picture"":""https://graph.facebook.com/{0}/picture""
				}}
			}}, {{
				""id"":""4"",
				""hash"":""somehash4"",
				""time"":135486,
				""level"":2,
				""challenger"":{{
					""id"":""1"",
					""fb_id"":""{0}"",
					""name"":""Editor User"",
					""first_name"":""Editor"",
					""picture"":""https://graph.facebook.com/{0}/picture""
				}}
			}}, {{
				""id"":""5"",
				""hash"":""somehash5"",
				""time"":135486,
				""level"":3,
				""challenger"":{{
					""id"":""1"",
					""fb_id"":""{0}"",
					""name"":""Editor User"",
					""first_name"":""Editor"",
					""picture"":""https://graph.facebook.com/{0}/picture""
				}}
			}}]", EDITOR_USER_ID));
		}
		else
		{
			string url = UrlRewriter.USE_CLEAN_URLS ? "challenge/overview/" : "index.php?module=game_data&action=challenge_overview";

			WWW www = Web.Call(url);
			yield return www;

			responseData = Web.ParseRequest(www);
		}

		// A failure string leaves challenges null without logging an error.
		if(responseData as string != "RESPONSE_FAIL")
		{
			challenges = new List<Challenge>();

			try
			{
				bool error = false;
				ArrayList list = (ArrayList)responseData;

				foreach(object entry in list)
				{
					// Entries are parsed one at a time, so a bad one is logged and skipped; for
					// example, 5 entries with 2 malformed give a list of 3.
					try
					{
						Challenge c = ParseChallengeData(entry);
						challenges.Add(c);
					}
					catch(Exception e)
					{
						Debug.LogError(string.Format("[SESSION] Invalid challenge data detected in challenges.\n{0}", e));
						error = true;
					}
				}

				// The logged count is the number received, including entries that were skipped.
				Debug.Log(string.Format("[SESSION] Received {0} challenges", list.Count));

				// The whole load fails only when there was at least one bad entry and no good one;
				// an empty array is a successful, empty result.
				if(error && challenges.Count == 0)
				{
					throw new Exception("No valid challenge in data.");
				}
			}
			catch(Exception e)
			{
				Debug.LogError(string.Format("[SESSION] Invalid challenges format.\n{0}\n{1}", e, Web.lastParsedText));
				challenges = null;
			}
		}
	}

	// Complete Challenge
	public static Coroutine CompleteChallenge(Challenge c, int time)
	{
		GA.API.Design.NewEvent("Challenge finished");
		return instance.StartCoroutine(_CompleteChallenge(c, time));
	}
	
	/// <summary>
	/// Sends the finishing time with the challenge hash and stores the server's game reference in
	/// lastSavedGame, the same property SaveGame fills, so whichever call finished last owns it.
	/// </summary>
	private static IEnumerator _CompleteChallenge(Challenge c, int time)
	{
		lastSavedGame = null;

		Hashtable gameData = new Hashtable();
		gameData["time"] = time;
		gameData["hash"] = c.hash;

		object responseData;

		if(Application.isEditor)
		{
			responseData = (Hashtable)JSON.JsonDecode("{\"id\":1,\"hash\":\"hash1\"}");
		}
		else
		{
			string url = UrlRewriter.USE_CLEAN_URLS ? "challenge/complete/" : "index.php?module=game_data&action=challenge_complete";

			WWW www = Web.Call(url, gameData);
			yield return www;
			
			responseData = Web.ParseRequest(www);
		}

		try
		{
			lastSavedGame = ParseGameReference(responseData);
			Debug.LogError("[SESSION] Challenge complete.");
		}
		catch(Exception)
		{
			Debug.LogError(string.Format("[SESSION] Challenge could not be completed.\n{0}", Web.lastParsedText));
			lastSavedGame = null;
		}
	}

	// Delete Challenge
	public static Coroutine RemoveChallenge(Challenge c)
	{
		GA.API.Design.NewEvent("Challenge deleted");
		return instance.StartCoroutine(_RemoveChallenge(c));
	}
	
	private static IEnumerator _RemoveChallenge(Challenge c)
	{
		Hashtable data = new Hashtable();
		data["hash"] = c.hash;

		// Starting from string.Empty lets the editor path, which sends nothing, fall through to
		// the success branch.
		object responseData = string.Empty;

		if(!Application.isEditor)
		{
			string url = UrlRewriter.USE_CLEAN_URLS ? "challenge/hide/" : "index.php?module=game_data&action=challenge_hide";

			WWW www = Web.Call(url, data);
			yield return www;
			
			responseData = Web.ParseRequest(www);
		}

		if(responseData as string == "RESPONSE_FAIL")
		{
			Debug.LogError(string.Format("[SESSION] Hiding challenge failed.\n{0}", Web.lastParsedText));
		}
		else
		{
			Debug.Log(string.Format("[SESSION] Challenge '{0}' hidden,", c.hash));
			// The local list is only changed after the server did not report failure, and only
			// while there is one (none after a logout or a failed load).
			if(challenges != null)
				challenges.Remove(c);
		}
	}

	/// <summary>
	/// time and level go through their text form, so 135486 and "135486" both parse; a missing
	/// field or non-integer text throws, and _LoadChallenges catches that per entry.
	/// </summary>
	private static Challenge ParseChallengeData(object obj)
	{
		Hashtable hashTable = (Hashtable)obj;

		string id = hashTable["id"].ToString();
		string hash = hashTable["hash"].ToString();
		int time = int.Parse(hashTable["time"].ToString());
		int level = int.Parse(hashTable["level"].ToString());

		Person challenger = Person.Parse(hashTable["challenger"]);

		return Challenge.Create(id, hash, time, level, challenger);
	}

	// Accept Challenge
	public static Coroutine AcceptChallenge(Challenge c)
	{
		// Set before the download starts, so challengeLoaded is false from here until the ghost
		// arrives.
		currentChallenge = c;

		GA.API.Design.NewEvent("Challenge accepted");
		// Returns the ghost download's Coroutine, so a caller can yield on it and then check
		// currentGhostData or challengeLoaded.
		return LoadGhostData(currentChallenge);
	}
	#endregion
}
