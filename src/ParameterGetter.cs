using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The page's parameters (hash, language, localization_url), read from the query string of the
/// page address, e.g. "game.html?language=en-us&hash=abc". Callers yield WaitForParameters before
/// GetParameter; until then every key gives its default.
/// </summary>
public static class ParameterGetter
{
	private static Dictionary<string, string> parameters = new Dictionary<string, string>();

	public static Coroutine WaitForParameters()
	{
		return Coroutines.Run(ReadParameters());
	}

	public static string GetParameter(string key, string defaultValue)
	{
		string value;
		return parameters.TryGetValue(key, out value) ? value : defaultValue;
	}

	private static IEnumerator ReadParameters()
	{
		var read = new Dictionary<string, string>();
		string url = Application.absoluteURL;
		int start = url.IndexOf('?');
		if (start >= 0) {
			// The query runs up to the fragment, if any.
			string query = url.Substring(start + 1);
			int end = query.IndexOf('#');
			if (end >= 0) {
				query = query.Substring(0, end);
			}

			foreach (string pair in query.Split('&')) {
				int eq = pair.IndexOf('=');
				if (eq > 0) {
					read[Unescape(pair.Substring(0, eq))] = Unescape(pair.Substring(eq + 1));
				}
			}
		}
		parameters = read;
		yield break;
	}

	private static string Unescape(string text)
	{
		return Uri.UnescapeDataString(text.Replace('+', ' '));
	}
}
