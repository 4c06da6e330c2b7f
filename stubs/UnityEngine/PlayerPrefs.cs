// Stand-in for the Unity 4 engine (UnityEngine): PlayerPrefs, kept in memory for the session.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

		public static void SetString(string key, string value) { strings[key] = value; }

		public static string GetString(string key, string defaultValue = "")
		{
			string v;
			return strings.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static bool HasKey(string key) { return strings.ContainsKey(key); }

		public static void DeleteKey(string key) { strings.Remove(key); }
	}
}
