// Stand-in for the Unity 4 engine (UnityEngine): the player's screen (web player embed 960x600, a 1920x1080 monitor).
namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public static class Screen
	{
		static int windowedWidth = 960, windowedHeight = 600;
		static bool full;

		public static int width { get; private set; } = 960;
		public static int height { get; private set; } = 600;

		/// <summary>Leaving full screen returns to the last windowed size.</summary>
		public static bool fullScreen
		{
			get { return full; }
			set { if (!value && full) { width = windowedWidth; height = windowedHeight; } full = value; }
		}

		/// <summary>The monitor's modes, smallest to largest (the last is native).</summary>
		public static Resolution[] resolutions
		{
			get
			{
				int[,] modes = { { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 1024 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };
				var list = new Resolution[modes.GetLength(0)];
				for (int i = 0; i < list.Length; i++) list[i] = new Resolution { width = modes[i, 0], height = modes[i, 1], refreshRate = 60 };
				return list;
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			if (!fullscreen) { windowedWidth = width; windowedHeight = height; }
			full = fullscreen;
		}
	}
}
