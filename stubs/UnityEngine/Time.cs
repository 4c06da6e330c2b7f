// Stand-in for the Unity 4 engine (UnityEngine): Time, advanced by EngineLoop.Frame.
namespace UnityEngine
{
	public static class Time
	{
		internal static float levelLoadTime;

		/// <summary>The frame's dt * timeScale (fixedDeltaTime inside FixedUpdate).</summary>
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		/// <summary>Unscaled time summed over the frames run (the host's clock).</summary>
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static int frameCount { get; internal set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			realtimeSinceStartup += dt;
		}

		internal static void Reset()
		{
			levelLoadTime = time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
