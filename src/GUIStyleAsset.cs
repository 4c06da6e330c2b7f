using UnityEngine;

/// <summary>
/// A GUIStyle kept as an asset so screens share it; usable wherever a GUIStyle is wanted.
/// </summary>
public class GUIStyleAsset : ScriptableObject
{
	public GUIStyle guiStyle = new GUIStyle();

	public static implicit operator GUIStyle(GUIStyleAsset asset)
	{
		return asset.guiStyle;
	}
}
