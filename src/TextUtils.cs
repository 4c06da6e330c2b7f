using System.Text;
using UnityEngine;

/// <summary>
/// Label effects for the screens. Each one draws the whole label through GUI.Label: the effect
/// first, the text on top.
/// </summary>
public static class TextUtils
{
	private static readonly Color shadowColor = new Color(0f, 0f, 0f, 0.5f);

	public static void LabelWithShadow(Rect rect, string text, GUIStyle style)
	{
		LabelWithShadow(rect, text, style, 1f);
	}

	/// <summary>
	/// The shadow is the text in half-transparent black, offset down and right by offset pixels.
	/// </summary>
	public static void LabelWithShadow(Rect rect, string text, GUIStyle style, float offset)
	{
		Label(new Rect(rect.x + offset, rect.y + offset, rect.width, rect.height), text, style, shadowColor);
		GUI.Label(rect, text, style);
	}

	/// <summary>
	/// The outline is the text in outline colour one pixel left, right, up and down.
	/// </summary>
	public static void LabelWithOutline(Rect rect, string text, GUIStyle style, Color outline)
	{
		Label(new Rect(rect.x - 1f, rect.y, rect.width, rect.height), text, style, outline);
		Label(new Rect(rect.x + 1f, rect.y, rect.width, rect.height), text, style, outline);
		Label(new Rect(rect.x, rect.y - 1f, rect.width, rect.height), text, style, outline);
		Label(new Rect(rect.x, rect.y + 1f, rect.width, rect.height), text, style, outline);
		GUI.Label(rect, text, style);
	}

	/// <summary>
	/// Text coloured by the overlay texture (the steel font look): its centre colour, with the
	/// style's text alpha.
	/// </summary>
	public static void LabelWithOverlay(Rect rect, string text, GUIStyle style, Texture2D overlay)
	{
		Color color = overlay.GetPixelBilinear(0.5f, 0.5f);
		color.a = style.normal.textColor.a;
		Label(rect, text, style, color);
	}

	/// <summary>
	/// Upper case for display, leaving rich-text tags such as &lt;color=#ff0000&gt; as written.
	/// </summary>
	public static string ToStickyUpper(this string text)
	{
		StringBuilder sb = new StringBuilder(text.Length);
		bool inTag = false;
		foreach (char c in text)
		{
			if (c == '<') inTag = true;
			sb.Append(inTag ? c : char.ToUpper(c));
			if (c == '>') inTag = false;
		}
		return sb.ToString();
	}

	private static void Label(Rect rect, string text, GUIStyle style, Color color)
	{
		GUIStyle s = new GUIStyle(style);
		s.normal.textColor = color;
		GUI.Label(rect, text, s);
	}
}
