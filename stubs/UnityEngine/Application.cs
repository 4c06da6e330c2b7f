// Stand-in for the Unity 4 engine (UnityEngine): Application in a web player page. Level loading runs
// the builders registered with EngineLoop.RegisterLevel; ExternalCall/ExternalEval go to the page stand-in.
using System;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, WindowsWebPlayer = 5, WindowsEditor = 7 }

	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public static class Application
	{
		/// <summary>Set by the page stand-in: the page's JavaScript functions and script evaluation.</summary>
		public static Action<string, object[]> externalCall;
		public static Action<string> externalEval;

		public static bool isEditor { get; set; }
		public static bool isPlaying { get { return true; } }
		public static bool isWebPlayer { get { return !isEditor; } }
		public static RuntimePlatform platform { get { return isEditor ? RuntimePlatform.WindowsEditor : RuntimePlatform.WindowsWebPlayer; } }
		public static string unityVersion { get { return "4.6.9f1"; } }

		/// <summary>The page address (with its parameters).</summary>
		public static string absoluteURL { get; set; } = "";
		public static string srcValue { get; set; } = "";
		/// <summary>The game's data folder (bundles/ and, in the editor, external/ below it).</summary>
		public static string dataPath { get; set; } = Environment.CurrentDirectory;

		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;

		public static void ExternalCall(string functionName, params object[] args) { if (externalCall != null) externalCall(functionName, args); }
		public static void ExternalEval(string script) { if (externalEval != null) externalEval(script); }
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static void Quit() { Debug.Log("Quit"); }

		// ---- levels (loads happen at the start of the next frame)

		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get { return EngineLoop.LevelName(loadedLevel); } }
		public static int levelCount { get { return EngineLoop.levels.Count; } }
		public static bool isLoadingLevel { get { return EngineLoop.LoadPending; } }

		public static void LoadLevel(string name) { EngineLoop.QueueLoad(name, false); }
		public static void LoadLevel(int index) { EngineLoop.QueueLoad(EngineLoop.LevelName(index), false); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return EngineLoop.QueueLoad(levelName, false); }
		public static void LoadLevelAdditive(string levelName) { EngineLoop.QueueLoad(levelName, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return EngineLoop.QueueLoad(levelName, true); }

		/// <summary>Every registered level counts as fully streamed.</summary>
		public static bool CanStreamedLevelBeLoaded(string levelName) { return EngineLoop.LevelIndex(levelName) >= 0; }
		public static float GetStreamProgressForLevel(string levelName) { return CanStreamedLevelBeLoaded(levelName) ? 1f : 0f; }
	}
}
