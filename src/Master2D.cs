using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Named 2D layout elements. Their rects ship in Layout2D.txt, in pixels of one design screen, and
/// are converted to the current screen size on every read.
/// </summary>
public static class Master2D
{
	public const string LAYOUT_FILE = "Layout2D.txt";

	private static Dictionary<string, Element2D> elements;
	private static Rect designRect;

	public static Rect screenRect
	{
		get { return new Rect(0, 0, Screen.width, Screen.height); }
	}

	public static Element2D GetElement2D(string id)
	{
		if (elements == null) Load();
		return elements[id];
	}

	public static Rect Rectangle(string id)
	{
		Element2D e = GetElement2D(id);
		return e.aspect.ConvertRectToNewContext(e.rect, designRect, screenRect);
	}

	/// <summary>
	/// Takes a rect on the current screen and stores it back in design pixels, so Rectangle gives it
	/// back.
	/// </summary>
	public static void SetRectangle(string id, Rect rect)
	{
		Element2D e = GetElement2D(id);
		e.rect = e.aspect.ConvertRectToNewContext(rect, screenRect, designRect);
	}

	public static Rect RectangleColumn(string id, int column)
	{
		return GetElement2D(id).tableSettings.GetRectColumn(Rectangle(id), column);
	}

	public static int GetColumnCount(string id)
	{
		return GetElement2D(id).tableSettings.columns;
	}

	/// <summary>
	/// Reads the layout file beside the game's assembly. Lines: "screen width height" once, then
	/// "id x y width height [aspectType [anchorX anchorY]] [columns b0 b1 ...]"; # starts a comment.
	/// </summary>
	private static void Load()
	{
		elements = new Dictionary<string, Element2D>();
		string path = Path.Combine(Path.GetDirectoryName(typeof(Master2D).Assembly.Location), LAYOUT_FILE);
		foreach (string line in File.ReadAllLines(path))
		{
			string[] t = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (t.Length == 0 || t[0].StartsWith("#")) continue;

			if (t[0] == "screen")
			{
				designRect = new Rect(0, 0, Number(t[1]), Number(t[2]));
				continue;
			}

			Element2D e = new Element2D();
			e.id = t[0];
			e.rect = new Rect(Number(t[1]), Number(t[2]), Number(t[3]), Number(t[4]));
			int i = 5;
			if (i < t.Length && t[i] != "columns")
			{
				e.aspect.aspect.aspectType = (AspectType)Enum.Parse(typeof(AspectType), t[i++]);
			}
			if (i < t.Length && t[i] != "columns")
			{
				e.aspect.anchor.anchorPoint = new Vector2(Number(t[i]), Number(t[i + 1]));
				i += 2;
			}
			if (i < t.Length && t[i] == "columns")
			{
				// Column boundaries in units of the element's width; cell c spans b[c] to b[c + 1].
				e.tableSettings.columnWidths = new List<float>();
				for (i++; i < t.Length; i++) e.tableSettings.columnWidths.Add(Number(t[i]));
				e.tableSettings.columns = e.tableSettings.columnWidths.Count - 1;
			}
			elements[e.id] = e;
		}
	}

	private static float Number(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}
}
