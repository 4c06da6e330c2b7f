// Stand-in for the Unity 4 engine (UnityEngine): GUIStyle, GUIStyleState, GUIContent, Font and the text enums. Plain state; sizes are estimated from character counts.
namespace UnityEngine
{
	/// <summary>
	/// Plain style holders whose CalcSize and CalcHeight count characters and lines at the font
	/// size, unlike Unity, which measures the font's glyphs; font, fontStyle and alignment change
	/// no size here.
	/// </summary>
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class Font : Object
	{
	}

	public class GUIStyleState
	{
		public Texture2D background { get; set; }
		public Color textColor { get; set; }
	}

	public class GUIContent
	{
		public string text { get; set; }
		public Texture image { get; set; }

		public GUIContent() { text = string.Empty; }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; text = string.Empty; }
	}

	public class GUIStyle
	{
		public string name { get; set; }
		public GUIStyleState normal { get; set; }
		public GUIStyleState hover { get; set; }
		public GUIStyleState active { get; set; }
		public GUIStyleState focused { get; set; }
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public bool wordWrap { get; set; }
		public Vector2 contentOffset { get; set; }
		public float fixedWidth { get; set; }
		public float fixedHeight { get; set; }

		static readonly GUIStyle noneStyle = new GUIStyle { name = "none" };
		public static GUIStyle none { get { return noneStyle; } }

		// The default skin's styles the GUI functions use when no style is given.
		internal static readonly GUIStyle label = new GUIStyle { name = "label" };
		internal static readonly GUIStyle box = new GUIStyle { name = "box" };
		internal static readonly GUIStyle button = new GUIStyle { name = "button" };

		public GUIStyle()
		{
			name = string.Empty;
			normal = new GUIStyleState { textColor = Color.black };
			hover = new GUIStyleState { textColor = Color.black };
			active = new GUIStyleState { textColor = Color.black };
			focused = new GUIStyleState { textColor = Color.black };
		}

		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			normal = Copy(other.normal); hover = Copy(other.hover); active = Copy(other.active); focused = Copy(other.focused);
			font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
			wordWrap = other.wordWrap; contentOffset = other.contentOffset; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
		}

		static GUIStyleState Copy(GUIStyleState s) { return new GUIStyleState { background = s.background, textColor = s.textColor }; }

		// Font size 0 means the default font's size.
		float size { get { return fontSize > 0 ? fontSize : 13f; } }

		/// <summary>Width from the longest line at 0.6 of the font size per character, height 1.2 per line.</summary>
		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = (content.text ?? string.Empty).Split('\n');
			int longest = 0;
			foreach (var l in lines) if (l.Length > longest) longest = l.Length;
			float w = fixedWidth > 0f ? fixedWidth : longest * size * 0.6f;
			float h = fixedHeight > 0f ? fixedHeight : lines.Length * size * 1.2f;
			return new Vector2(w, h);
		}

		/// <summary>Height of the text wrapped (when wordWrap) to width.</summary>
		public float CalcHeight(GUIContent content, float width)
		{
			if (fixedHeight > 0f) return fixedHeight;
			int lines = 0;
			// Example: width 78 at the default size 13 gives floor(78 / 7.8) = 10 characters a
			// line, so a wrapped 25-character line counts as 3 lines.
			int perLine = Mathf.Max(1, Mathf.FloorToInt(width / (size * 0.6f)));
			foreach (var l in (content.text ?? string.Empty).Split('\n'))
				lines += wordWrap ? Mathf.Max(1, (l.Length + perLine - 1) / perLine) : 1;
			return lines * size * 1.2f;
		}
	}
}
