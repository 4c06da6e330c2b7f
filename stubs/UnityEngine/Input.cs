// Stand-in for the Unity 4 engine (UnityEngine): keyboard and mouse input, fed by the host (SimulateKeyDown/Up, SimulateClick, SimulateText).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		BackQuote = 96,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		static readonly List<KeyValuePair<KeyCode, bool>> pendingKeys = new List<KeyValuePair<KeyCode, bool>>();
		static bool reset;

		static bool mouseHeld, mouseDown, mouseUp, clickPending;
		static Vector2 pendingClick;
		static string pendingText = string.Empty;

		/// <summary>The click of this frame in GUI coordinates (top-left origin), for GUI controls.</summary>
		internal static bool clickThisFrame;
		internal static Vector2 clickGui;
		/// <summary>Text typed this frame, not yet taken by a focused text control.</summary>
		internal static string typed = string.Empty;

		/// <summary>Mouse position in screen coordinates, bottom-left origin.</summary>
		public static Vector3 mousePosition { get; private set; }

		// Host feed: applied at the start of the next frame.
		public static void SimulateKeyDown(KeyCode k) { pendingKeys.Add(new KeyValuePair<KeyCode, bool>(k, true)); }
		public static void SimulateKeyUp(KeyCode k) { pendingKeys.Add(new KeyValuePair<KeyCode, bool>(k, false)); }

		/// <summary>Button 0 goes down at guiPoint (top-left origin) next frame and up the frame after.</summary>
		public static void SimulateClick(Vector2 guiPoint) { clickPending = true; pendingClick = guiPoint; }

		/// <summary>Text typed into the focused GUI text control next frame (a click on the control focuses it).</summary>
		public static void SimulateText(string text) { pendingText += text; }

		/// <summary>Called by EngineLoop at frame start: turns the pending feed into this frame's flags.</summary>
		internal static void NextFrame()
		{
			reset = false;
			down.Clear();
			up.Clear();
			foreach (var p in pendingKeys) {
				if (p.Value) { if (held.Add(p.Key)) down.Add(p.Key); }
				else if (held.Remove(p.Key)) up.Add(p.Key);
			}
			pendingKeys.Clear();

			mouseDown = mouseUp = clickThisFrame = false;
			if (mouseHeld) { mouseHeld = false; mouseUp = true; }
			if (clickPending) {
				clickPending = false;
				mouseHeld = mouseDown = clickThisFrame = true;
				clickGui = pendingClick;
				mousePosition = new Vector3(pendingClick.x, Screen.height - pendingClick.y, 0f);
			}

			typed = pendingText;
			pendingText = string.Empty;
		}

		public static bool GetKey(KeyCode key) { return !reset && held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return !reset && down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !reset && up.Contains(key); }

		public static bool GetMouseButton(int button) { return !reset && button == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return !reset && button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return !reset && button == 0 && mouseUp; }

		/// <summary>Keys and buttons read as released for the rest of this frame.</summary>
		public static void ResetInputAxes() { reset = true; }
	}
}
