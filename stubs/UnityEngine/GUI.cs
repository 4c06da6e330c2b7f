// Stand-in for the Unity 4 engine (UnityEngine): immediate mode GUI (GUI, GUILayout). Draw calls are recorded per frame, not rendered.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }

	/// <summary>One recorded draw call: rect in screen space (GUI.matrix applied), top-left origin.</summary>
	public class GUIDraw
	{
		public string kind;
		public Rect rect;
		public string text;
		public string image;
		public string style;
		public Color color;
		public bool enabled;

		public override string ToString()
		{
			return string.Format("{0} ({1:0.#},{2:0.#},{3:0.#},{4:0.#}){5}{6}{7}{8}", kind, rect.x, rect.y, rect.width, rect.height,
				string.IsNullOrEmpty(text) ? "" : " \"" + text + "\"",
				image == null ? "" : " image=" + image,
				string.IsNullOrEmpty(style) ? "" : " style=" + style,
				enabled ? "" : " disabled");
		}
	}

	public class GUI
	{
		/// <summary>The draw calls of the current (after the frame: the last) frame.</summary>
		public static List<GUIDraw> drawn = new List<GUIDraw>();

		public static Color color = Color.white;
		public static bool enabled = true;
		public static int depth;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		static bool clickUsed;
		static int controlId;
		static int keyboardControl = -1;
		static string nextControlName;
		static Dictionary<string, int> controlNames = new Dictionary<string, int>();

		/// <summary>Called by EngineLoop before the frame's OnGUI calls.</summary>
		internal static void BeginFrame()
		{
			drawn.Clear();
			clickUsed = false;
			controlId = 0;
			controlNames.Clear();
			BeginOnGUI();
		}

		/// <summary>Resets the state Unity resets before each OnGUI call.</summary>
		internal static void BeginOnGUI()
		{
			color = Color.white;
			enabled = true;
			matrix = Matrix4x4.identity;
			GUILayout.Reset();
		}

		internal static Rect ToScreen(Rect r)
		{
			// The bounds of the four transformed corners.
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			foreach (var c in new[] { new Vector3(r.xMin, r.yMin, 0f), new Vector3(r.xMax, r.yMin, 0f), new Vector3(r.xMin, r.yMax, 0f), new Vector3(r.xMax, r.yMax, 0f) }) {
				Vector3 p = matrix.MultiplyPoint3x4(c);
				x0 = Mathf.Min(x0, p.x); y0 = Mathf.Min(y0, p.y); x1 = Mathf.Max(x1, p.x); y1 = Mathf.Max(y1, p.y);
			}
			return new Rect(x0, y0, x1 - x0, y1 - y0);
		}

		static Rect Record(string kind, Rect position, string text, Texture image, string style)
		{
			Rect r = ToScreen(position);
			drawn.Add(new GUIDraw { kind = kind, rect = r, text = text, image = image != null ? image.name : null, style = style, color = color, enabled = enabled });
			return r;
		}

		static int NextControl()
		{
			int id = ++controlId;
			if (nextControlName != null) { controlNames[nextControlName] = id; nextControlName = null; }
			return id;
		}

		/// <summary>True when this frame's click falls in r and no earlier control took it.</summary>
		static bool TakeClick(Rect screenRect)
		{
			if (!enabled || clickUsed || !Input.clickThisFrame || !screenRect.Contains(Input.clickGui)) return false;
			clickUsed = true;
			return true;
		}

		static string StyleName(GUIStyle style) { return style != null ? style.name : null; }

		public static void Label(Rect position, string text) { Label(position, text, GUIStyle.label); }

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Record("Label", position, text, null, StyleName(style));
		}

		public static void Box(Rect position, string text) { Box(position, text, GUIStyle.box); }

		public static void Box(Rect position, string text, GUIStyle style)
		{
			Record("Box", position, text, null, StyleName(style));
		}

		public static bool Button(Rect position, string text) { return Button(position, text, GUIStyle.button); }

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			NextControl();
			return TakeClick(Record("Button", position, text, null, StyleName(style)));
		}

		/// <summary>A click in the area focuses it; text typed with Input.SimulateText goes to the focused area.</summary>
		public static string TextArea(Rect position, string text)
		{
			int id = NextControl();
			if (TakeClick(Record("TextArea", position, text, null, "textarea"))) keyboardControl = id;
			if (enabled && id == keyboardControl && Input.typed.Length > 0) {
				text += Input.typed;
				Input.typed = string.Empty;
				drawn[drawn.Count - 1].text = text;
			}
			return text;
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode = ScaleMode.StretchToFill, bool alphaBlend = true, float imageAspect = 0f)
		{
			if (image == null) return;
			Record("DrawTexture", position, null, image, null);
		}

		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend = true)
		{
			if (image == null) return;
			Record("DrawTexture", position, null, image, null);
		}

		public static void SetNextControlName(string name) { nextControlName = name; }

		/// <summary>Focuses the control named so this frame; an unknown or empty name clears the focus.</summary>
		public static void FocusControl(string name)
		{
			int id;
			keyboardControl = name != null && controlNames.TryGetValue(name, out id) ? id : -1;
		}
	}

	public sealed class GUILayoutOption
	{
		internal float width;
		internal GUILayoutOption(float width) { this.width = width; }
	}

	/// <summary>Lays controls out top to bottom from the screen's top-left, one fixed-height line each.</summary>
	public class GUILayout
	{
		const float Margin = 4f, LineHeight = 20f;
		static float y;

		internal static void Reset() { y = 0f; }

		static Rect Next(GUILayoutOption[] options)
		{
			float w = Screen.width - 2f * Margin;
			foreach (var o in options) w = o.width;
			Rect r = new Rect(Margin, y + Margin, w, LineHeight);
			y += LineHeight + Margin;
			return r;
		}

		public static GUILayoutOption Width(float width) { return new GUILayoutOption(width); }

		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(Next(options), text); }

		public static void Label(string text, params GUILayoutOption[] options) { GUI.Label(Next(options), text); }
	}
}
