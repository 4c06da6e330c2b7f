using UnityEngine;

/// <summary>
/// Texture and material helpers.
/// </summary>
public static class Imaging
{
	private static Texture2D _blankTexture;

	/// <summary>
	/// A 1x1 white texture, for drawing flat areas tinted with GUI.color.
	/// </summary>
	public static Texture2D blankTexture {
		get {
			if (_blankTexture == null) {
				_blankTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
				_blankTexture.SetPixel(0, 0, Color.white);
				_blankTexture.Apply();
				_blankTexture.hideFlags = HideFlags.HideAndDontSave;
			}
			return _blankTexture;
		}
	}

	/// <summary>
	/// The material's main colour ("_Color").
	/// </summary>
	public static Color GetColor(this Material material)
	{
		return material.color;
	}
}
