// Stand-in for the web page that embeds the game: its JavaScript (Facebook login, the friend request
// and wall post dialogs, getUnity().SendMessage), run with Jint. Application.ExternalCall calls the
// page's functions and Application.ExternalEval runs scripts in the same page.
using System;
using System.Collections;
using Jint;
using Stubs.Server;
using UnityEngine;

namespace Stubs.Page
{
	public static class WebPage
	{
		/// <summary>Who the login dialog signs in (Facebook id and name); an empty id cancels the login.</summary>
		public static string loginUserId, loginUserName;
		/// <summary>The friends the friend request dialog picks.</summary>
		public static string[] friendIds;
		/// <summary>The friend request and wall post dialogs are cancelled.</summary>
		public static bool cancelDialogs;

		static Engine engine;

		const string Script = @"
var unityCallbacks = {};
var requestCount = 0;

function getUnity() {
	return { SendMessage: function (go, method, msg) { unitySendMessage(go, method, msg === undefined ? '' : String(msg)); } };
}

function registerUnityCallback(event, go, method) {
	(unityCallbacks[event] = unityCallbacks[event] || []).push({ go: go, method: method });
}

function unregisterUnityCallback(event, go, method) {
	unityCallbacks[event] = (unityCallbacks[event] || []).filter(function (c) { return c.go != go || c.method != method; });
}

function callUnity(event, msg) {
	(unityCallbacks[event] || []).forEach(function (c) { getUnity().SendMessage(c.go, c.method, msg); });
}

// The login dialog; an empty user id tells the game the login was cancelled.
function login(showDialog) {
	var user = facebook.loginUserId();
	if (user) server.signIn(user, facebook.loginUserName());
	callUnity('login', user);
}

function logout() {
	server.signOut();
	callUnity('logout', '');
}

// The friend request dialog, which shows its message: answers {request, to} or, when cancelled, nothing.
function createChallenge(hash, message, go, method) {
	show('Friend request: ' + message);
	if (facebook.cancelDialogs()) { getUnity().SendMessage(go, method, ''); return; }
	var answer = { request: String(++requestCount), to: JSON.parse(facebook.friendIds()) };
	getUnity().SendMessage(go, method, JSON.stringify(answer));
}

// The wall post dialog: '1' when posted.
function shareChallengeResult(message, fbId, go, method) {
	getUnity().SendMessage(go, method, facebook.cancelDialogs() ? '' : '1');
}
";

		/// <summary>Loads the page (a fresh script) and hands the player's ExternalCall/ExternalEval to it.</summary>
		public static void Install(string loginUserId, string loginUserName, string[] friendIds, bool cancelDialogs)
		{
			WebPage.loginUserId = loginUserId;
			WebPage.loginUserName = loginUserName;
			WebPage.friendIds = friendIds;
			WebPage.cancelDialogs = cancelDialogs;

			engine = new Engine();
			engine.SetValue("unitySendMessage", new Action<string, string, string>(SendMessage));
			engine.SetValue("server", new Bridge());
			engine.SetValue("facebook", new Facebook());
			engine.SetValue("show", new Action<string>(text => Debug.Log("[PAGE] " + text)));
			engine.Execute(Script);

			Application.externalCall = (function, args) => Run(() => engine.Invoke(function, args));
			Application.externalEval = script => Run(() => engine.Execute(script));
		}

		/// <summary>The player's SendMessage as the page reaches it (the object by name).</summary>
		static void SendMessage(string go, string method, string message)
		{
			GameObject target = GameObject.Find(go);
			if (target == null) Debug.LogError(string.Format("SendMessage: object {0} not found!", go));
			else target.SendMessage(method, message);
		}

		/// <summary>A script error stays in the page, as in a browser: it is only logged.</summary>
		static void Run(Action action)
		{
			try { action(); }
			catch (Exception e) { Debug.LogError("[PAGE] " + e.Message); }
		}

		// What the page script sees of the site's session and of Facebook (the host's settings).
		public class Bridge
		{
			public void signIn(string fbId, string name) { GameServer.SignIn(fbId, name); }
			public void signOut() { GameServer.SignOut(); }
		}

		public class Facebook
		{
			public string loginUserId() { return WebPage.loginUserId ?? ""; }
			public string loginUserName() { return WebPage.loginUserName ?? ""; }
			public string friendIds() { return JSON.JsonEncode(new ArrayList(WebPage.friendIds ?? new string[0])); }
			public bool cancelDialogs() { return WebPage.cancelDialogs; }
		}
	}
}
