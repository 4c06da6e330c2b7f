// Stand-in for the Unity 4 engine (UnityEngine): Debug. Lines go to EngineLoop.log; the host prints them.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Write("Log: ", message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Write("Error: ", exception); }

		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }

		/// <summary>Pauses the editor in Unity; noted in the log here.</summary>
		public static void Break() { Write("Log: ", "Debug.Break"); }

		static void Write(string kind, object message)
		{
			lock (EngineLoop.log) EngineLoop.log.Add(kind + (message == null ? "Null" : message.ToString()));
		}
	}
}
