using System;
using UnityEngine;

public enum PivotType
{
	fixedAlign,
}

public enum AspectType
{
	scaleWithResolution,
	keepPixelSize,
	scaleWidth,
	scaleHeight,
	scaleHeightOnly,
	scaleWidthOnly,
	scaleSmart,
}

/// <summary>
/// One named layout element: its rect in pixels of the design screen, how it follows other screen
/// sizes, and its table columns when it is a table.
/// </summary>
[Serializable]
public class Element2D
{
	public string id;
	public Rect rect;
	public Aspect aspect = new Aspect();
	public TableSettings tableSettings = new TableSettings();
}
