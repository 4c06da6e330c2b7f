/*
 * Maps each highlight type to a lazily made 1x1 texture of a single colour and puts that texture
 * in a material's _OutlineColorCode slot. Awake fills the shared static map, so SetColourSet finds
 * types only after some instance has woken. A type missing from the map throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HighlightColours : MonoBehaviour {
	private static Texture2D _redTexture;
	private static Texture2D _greenTexture;
	private static Texture2D _blueTexture;
	private static Texture2D _blackTexture;

	private static Dictionary<HighlightType, Texture2D> colours = new Dictionary<HighlightType, Texture2D>();

	public static Texture2D redTexture
	{
		get
		{
			if (_redTexture == null)
			{
				_redTexture = MakeColoredTexture(Color.red);
			}
			return _redTexture;
		}
	}
	public static Texture2D greenTexture
	{
		get
		{
			if (_greenTexture == null)
			{
				_greenTexture = MakeColoredTexture(Color.green);
			}
			return _greenTexture;
		}
	}
	static Texture2D blueTexture
	{
		get
		{
			if (_blueTexture == null)
			{
				_blueTexture = MakeColoredTexture(Color.blue);
			}
			return _blueTexture;
		}
	}
	static Texture2D blackTexture
	{
		get
		{
			if (_blackTexture == null)
			{
				_blackTexture = MakeColoredTexture(Color.black);
			}
			return _blackTexture;
		}
	}

	/// <summary>
	/// A single pixel with no mipmaps; Apply uploads the pixel to the GPU so shaders can sample it.
	/// </summary>
	private static Texture2D MakeColoredTexture(Color color)
	{
		Texture2D tex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		tex.SetPixel(0, 0, color);
		tex.Apply();
		return tex;
	}

	void Awake()
	{
		// The map is static and shared, so it is cleared first; otherwise a second instance's
		// Awake would throw on the duplicate keys passed to Dictionary.Add.
		colours.Clear();
		colours.Add(HighlightType.highlightBlue, blueTexture);
		colours.Add(HighlightType.highlightRed, redTexture);
		colours.Add(HighlightType.highlightGreen, greenTexture);
		colours.Add(HighlightType.none, blackTexture);
	}

	public static void SetColourSet(HighlightType type, Material m)
	{
		if (colours.ContainsKey(type))
		{
			m.SetTexture("_OutlineColorCode", colours[type]);
		}
		else
		{
			throw new Exception("Type " + type + " not found");
		}
	}
}
