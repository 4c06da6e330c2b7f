using System;
using UnityEngine;

public enum StyleWrap
{
	repeat,
	inner,
}

/// <summary>
/// Look of one table column or row; unset font, size and background leave the other's in place.
/// </summary>
[Serializable]
public class TableStyle
{
	public static TableStyle defaultStyle = new TableStyle();

	public Font font;
	public int fontSize;
	public Texture2D background;
	public TextAnchor textAlignment = TextAnchor.MiddleCenter;
	public Color textColor = Color.white;
	public Vector2 contentOffset = Vector2.zero;
}

/// <summary>
/// One column of blended cell styles, indexed by row.
/// </summary>
[Serializable]
public class StyleArray
{
	public GUIStyle[] styles;

	public StyleArray(int length)
	{
		styles = new GUIStyle[length];
	}

	public GUIStyle this[int index]
	{
		get { return styles[index]; }
		set { styles[index] = value; }
	}

	public int Length { get { return styles.Length; } }
}
