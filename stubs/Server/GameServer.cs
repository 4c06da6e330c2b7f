// Stand-in for the game's web server (the site's PHP modules): the routes the game calls, with the
// request and answer format of Web.Call/Web.ParseRequest, keeping its data in memory while it runs;
// it also serves the site's static files (external/, config.json.txt) and a placeholder user picture.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Stubs.Server
{
	public static class GameServer
	{
		/// <summary>Prints each request to the console when set (a host setting).</summary>
		public static bool logRequests;

		static HttpListener listener;
		static string root;
		static int port;
		static readonly object sync = new object();
		static Func<string, string> sign;

		// ---- the site's data, kept while the server runs

		class User { public string id, fbId, name; public List<int> unlocks = new List<int>(); }
		class Game { public string id, hash; public User user; public int time, level; public object data; }
		class Challengee { public string id, fbId; public bool hidden; public int time = -1; }
		class Challenge { public Game game; public object ghost; public string request; public List<Challengee> to = new List<Challengee>(); }

		static Dictionary<string, User> users = new Dictionary<string, User>();
		static List<Game> games = new List<Game>();
		static List<Challenge> challenges = new List<Challenge>();
		static User signedIn;
		static int lastId;

		/// <summary>An answer of "code" 0 with no data (ParseRequest reads it as RESPONSE_SUCCESS).</summary>
		static readonly object NoData = new object();

		class Fail : Exception { public int status; public Fail(int status, string message) : base(message) { this.status = status; } }

		/// <summary>Listens on http://127.0.0.1:port/ and serves siteRoot's files; the data starts empty.</summary>
		public static void Start(int port, string siteRoot)
		{
			GameServer.port = port;
			root = Path.GetFullPath(siteRoot);
			lock (sync)
			{
				users = new Dictionary<string, User>();
				games = new List<Game>();
				challenges = new List<Challenge>();
				signedIn = null;
				lastId = 0;
			}

			listener = new HttpListener();
			listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
			listener.Start();
			HttpListener current = listener;
			new Thread(() => Serve(current)) { IsBackground = true, Name = "GameServer" }.Start();
		}

		public static void Stop()
		{
			if (listener != null) listener.Close();
			listener = null;
		}

		/// <summary>The page's login: the site's session now belongs to this Facebook user.</summary>
		public static void SignIn(string fbId, string name)
		{
			lock (sync)
			{
				signedIn = Find(fbId);
				signedIn.name = name;
			}
		}

		/// <summary>
		/// Seeds the data (host settings): unlocks "2,3" of the user fbId, and games played by other users
		/// "fbId:name:level:time,..." (time in ms) that the score routes rank.
		/// </summary>
		public static void Seed(string fbId, string unlocks, string games)
		{
			lock (sync)
			{
				foreach (string id in unlocks.Split(',', StringSplitOptions.RemoveEmptyEntries))
					Find(fbId).unlocks.Add(int.Parse(id));
				foreach (string game in games.Split(',', StringSplitOptions.RemoveEmptyEntries))
				{
					string[] f = game.Split(':');
					User user = Find(f[0]);
					user.name = f[1];
					Save(user, int.Parse(f[3]), int.Parse(f[2]), null);
				}
			}
		}

		/// <summary>The user with this Facebook id, made on first sight.</summary>
		static User Find(string fbId)
		{
			User user;
			if (!users.TryGetValue(fbId, out user)) users.Add(fbId, user = new User { id = NextId(), fbId = fbId });
			return user;
		}

		public static void SignOut()
		{
			lock (sync) signedIn = null;
		}

		static void Serve(HttpListener l)
		{
			while (true)
			{
				HttpListenerContext context;
				try { context = l.GetContext(); }
				catch (Exception) { return; }	// closed by Stop
				Handle(context);
			}
		}

		static void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = WebUtility.UrlDecode(request.Url.AbsolutePath);
			int status = 200;
			byte[] body;

			try
			{
				if (path.StartsWith("/user/picture/"))
				{
					body = Placeholder.Png(50, 50);
				}
				else if (Regex.IsMatch(path, "^/(user|game|challenge|scores|api)/"))
				{
					object input = null;
					if (request.HttpMethod == "POST")
					{
						string form = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
						Dictionary<string, string> fields = form.Split('&').Select(f => f.Split('=')).ToDictionary(f => WebUtility.UrlDecode(f[0]), f => f.Length > 1 ? WebUtility.UrlDecode(f[1]) : "");
						string data = fields.ContainsKey("data") ? fields["data"] : "";
						if (!fields.ContainsKey("signature") || fields["signature"] != Sign(data))
							throw new Fail(400, "bad signature");
						input = JSON.JsonDecode(data);
					}
					object answer;
					lock (sync) answer = Route(path, input);
					body = Encoding.UTF8.GetBytes(Envelope(answer));
				}
				else
				{
					string file = Path.Combine(root, path.TrimStart('/'));
					if (!File.Exists(file)) throw new Fail(404, "no file " + path);
					body = File.ReadAllBytes(file);
				}
			}
			catch (Fail e)
			{
				status = e.status;
				body = Encoding.UTF8.GetBytes("{\"code\":-1,\"message\":" + JSON.JsonEncode(e.Message) + "}");
			}
			catch (Exception e)
			{
				// A request whose data lacks a field or has the wrong shape.
				status = 400;
				body = Encoding.UTF8.GetBytes("{\"code\":-1,\"message\":" + JSON.JsonEncode(e.Message) + "}");
			}

			if (logRequests) Console.WriteLine("[SERVER] {0} {1} -> {2}", request.HttpMethod, request.Url.PathAndQuery, status);

			context.Response.StatusCode = status;
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}

		/// <summary>The answer of a route: {"code":0,"data":json,"signature":Web.CalcSignature(json)}.</summary>
		static string Envelope(object answer)
		{
			if (answer == NoData) return "{\"code\":0}";
			string data = JSON.JsonEncode(answer);
			Hashtable envelope = new Hashtable();
			envelope["code"] = 0;
			envelope["data"] = data;
			envelope["signature"] = Sign(data);
			return JSON.JsonEncode(envelope);
		}

		/// <summary>The signature is the game's own (Web.CalcSignature, its key and hash), reached at run time.</summary>
		static string Sign(string data)
		{
			if (sign == null)
			{
				Type web = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("Web")).First(t => t != null);
				sign = (Func<string, string>)Delegate.CreateDelegate(typeof(Func<string, string>), web.GetMethod("CalcSignature"));
			}
			return sign(data);
		}

		static object Route(string path, object input)
		{
			Match m;

			if (path == "/user/profile/")
			{
				User me = Me();
				Hashtable profile = new Hashtable();
				profile["user"] = Person(me);
				profile["unlocks"] = new ArrayList(me.unlocks);
				return profile;
			}
			if (path == "/user/unlock/")
			{
				User me = Me();
				foreach (object id in (ArrayList)input)
				{
					int unlock = Int(id);
					if (!me.unlocks.Contains(unlock)) me.unlocks.Add(unlock);
				}
				return NoData;
			}
			if (path == "/game/save/")
			{
				Hashtable game = (Hashtable)input;
				return Reference(Save(Me(), Int(game["time"]), Int(game["level"]), null));
			}
			if ((m = Regex.Match(path, "^/challenge/load/([^/]+)/$")).Success)
			{
				Challenge c = FindChallenge(m.Groups[1].Value);
				Hashtable ghost = new Hashtable();
				ghost["fbid"] = c.game.user.fbId;
				ghost["level"] = c.game.level.ToString();
				ghost["time"] = c.game.time.ToString();
				ghost["hash"] = c.game.hash;
				ghost["game_data"] = c.ghost;
				return ghost;
			}
			if (path == "/challenge/create/")
			{
				Me();
				Hashtable data = (Hashtable)input;
				string hash = data["hash"].ToString();
				Game game = games.FirstOrDefault(g => g.hash == hash);
				if (game == null) throw new Fail(404, "no game " + hash);
				Challenge c = challenges.FirstOrDefault(x => x.game == game);
				if (c == null) challenges.Add(c = new Challenge { game = game });
				c.ghost = data["game_data"];
				c.request = data["request"].ToString();
				foreach (object fbId in (ArrayList)data["users"])
				{
					if (!c.to.Any(t => t.fbId == fbId.ToString()))
						c.to.Add(new Challengee { id = NextId(), fbId = fbId.ToString() });
				}
				return NoData;
			}
			if (path == "/challenge/overview/")
			{
				User me = Me();
				ArrayList list = new ArrayList();
				foreach (Challenge c in challenges)
				{
					foreach (Challengee t in c.to.Where(t => t.fbId == me.fbId && !t.hidden))
					{
						Hashtable entry = new Hashtable();
						entry["id"] = t.id;
						entry["hash"] = c.game.hash;
						entry["time"] = c.game.time;
						entry["level"] = c.game.level;
						entry["challenger"] = Person(c.game.user);
						list.Add(entry);
					}
				}
				return list;
			}
			if (path == "/challenge/complete/")
			{
				User me = Me();
				Hashtable data = (Hashtable)input;
				Challenge c = FindChallenge(data["hash"].ToString());
				int time = Int(data["time"]);
				Challengee t = c.to.FirstOrDefault(x => x.fbId == me.fbId);
				if (t == null) c.to.Add(t = new Challengee { id = NextId(), fbId = me.fbId });
				if (t.time < 0 || time < t.time) t.time = time;
				return Reference(Save(me, time, c.game.level, null));
			}
			if (path == "/challenge/hide/")
			{
				User me = Me();
				Challenge c = FindChallenge(((Hashtable)input)["hash"].ToString());
				foreach (Challengee t in c.to.Where(x => x.fbId == me.fbId)) t.hidden = true;
				return NoData;
			}
			if ((m = Regex.Match(path, "^/scores/game/(-?\\d+)/$")).Success)
			{
				int level = int.Parse(m.Groups[1].Value);
				var best = games.Where(g => g.data == null && g.level == level)
					.GroupBy(g => g.user).Select(g => new KeyValuePair<User, int>(g.Key, g.Min(x => x.time)));
				return Scores(best);
			}
			if ((m = Regex.Match(path, "^/scores/challenge/([^/]+)/$")).Success)
			{
				Challenge c = FindChallenge(m.Groups[1].Value);
				var times = new List<KeyValuePair<User, int>> { new KeyValuePair<User, int>(c.game.user, c.game.time) };
				foreach (Challengee t in c.to.Where(x => x.time >= 0 && users.ContainsKey(x.fbId)))
					times.Add(new KeyValuePair<User, int>(users[t.fbId], t.time));
				return Scores(times);
			}
			if (path == "/api/game/")
			{
				Hashtable data = (Hashtable)input;
				return Reference(Save(signedIn, Int(data["time"]), 0, data));
			}
			if ((m = Regex.Match(path, "^/api/game/([^/]+)/$")).Success)
			{
				Game game = games.FirstOrDefault(g => g.data != null && g.hash == m.Groups[1].Value);
				if (game == null) throw new Fail(404, "no game " + m.Groups[1].Value);
				return game.data;
			}
			throw new Fail(404, "no route " + path);
		}

		static User Me()
		{
			if (signedIn == null) throw new Fail(401, "not logged in");
			return signedIn;
		}

		static string NextId() { return (++lastId).ToString(); }

		static int Int(object value) { return (int)Convert.ToDouble(value, CultureInfo.InvariantCulture); }

		/// <summary>A played game (data null) or a game stored through api/game/ (its data kept as sent).</summary>
		static Game Save(User user, int time, int level, object data)
		{
			Game game = new Game { id = NextId(), user = user, time = time, level = level, data = data };
			game.hash = Guid.NewGuid().ToString("N").Substring(0, 16);
			games.Add(game);
			return game;
		}

		static Hashtable Reference(Game game)
		{
			Hashtable reference = new Hashtable();
			reference["id"] = game.id;
			reference["hash"] = game.hash;
			return reference;
		}

		static Challenge FindChallenge(string hash)
		{
			Challenge c = challenges.FirstOrDefault(x => x.game.hash == hash);
			if (c == null) throw new Fail(404, "no challenge " + hash);
			return c;
		}

		static Hashtable Person(User user)
		{
			Hashtable person = new Hashtable();
			person["id"] = user.id;
			person["fb_id"] = user.fbId;
			person["name"] = user.name;
			person["first_name"] = user.name.Split(' ')[0];
			person["picture"] = string.Format("http://127.0.0.1:{0}/user/picture/{1}.png", port, user.fbId);
			return person;
		}

		/// <summary>Fastest first, ranked from 1; rank and time go as strings.</summary>
		static ArrayList Scores(IEnumerable<KeyValuePair<User, int>> times)
		{
			ArrayList list = new ArrayList();
			int rank = 1;
			foreach (var entry in times.OrderBy(e => e.Value))
			{
				Hashtable score = new Hashtable();
				score["rank"] = (rank++).ToString();
				score["time"] = entry.Value.ToString();
				score["player"] = Person(entry.Key);
				list.Add(score);
			}
			return list;
		}
	}
}
