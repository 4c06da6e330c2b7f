using System;
using UnityEngine;

/// <summary>
/// A texture on the HUD. UpdatePosition puts the transform on the icon's rect (x right, y up in
/// screen pixels, scale = size), so the icon can be moved and turned through its transform.
/// </summary>
public class HUDIcon : MonoBehaviour
{
	[Serializable]
	public class RectangleSettings
	{
		public bool useElement2D = true;
		public string element;  // Master2D id, when useElement2D
		public Rect rect;       // screen rect (GUI coordinates) otherwise
	}

	public Texture2D texture;
	public float alpha = 1f;
	public RectangleSettings rectangleSettings = new RectangleSettings();

	[NonSerialized] public bool initalized;
	[NonSerialized] public bool dirty = true;

	protected void Start()
	{
		UpdatePosition();
		initalized = true;
	}

	/// <summary>
	/// Resets position, rotation and scale from the rect, only when dirty.
	/// </summary>
	public void UpdatePosition()
	{
		if (!dirty) return;
		Rect r = rectangleSettings.useElement2D ? Master2D.Rectangle(rectangleSettings.element) : rectangleSettings.rect;
		transform.rotation = Quaternion.identity;
		transform.position = new Vector3(r.center.x, Screen.height - r.center.y, 0f);
		transform.localScale = new Vector3(r.width, r.height, 1f);
		dirty = false;
	}

	protected void OnGUI()
	{
		if (!initalized) return;
		Vector2 centre = new Vector2(transform.position.x, Screen.height - transform.position.y);
		Vector3 size = transform.localScale;

		Matrix4x4 storedMatrix = GUI.matrix;
		Color storedColor = GUI.color;
		// Screen y runs up and GUI y down, so the turn is mirrored.
		GUIUtility.RotateAroundPivot(-transform.eulerAngles.z, centre);
		GUI.color = new Color(storedColor.r, storedColor.g, storedColor.b, storedColor.a * alpha);
		GUI.DrawTexture(new Rect(centre.x - size.x / 2f, centre.y - size.y / 2f, size.x, size.y), texture);
		GUI.color = storedColor;
		GUI.matrix = storedMatrix;
	}
}
