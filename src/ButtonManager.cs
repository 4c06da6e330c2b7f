using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Click and hover tracking for Master2D elements. Screens subscribe the elements they show as
/// buttons and poll WasClicked while drawing; a click is kept for the frame it happens in.
/// </summary>
public class ButtonManager : MonoBehaviour
{
	// Subscribed element ids, each with whether it reports hover.
	private Dictionary<string, bool> buttons = new Dictionary<string, bool>();
	private List<string> clicked = new List<string>();

	public void SubscribeButton(string id)
	{
		SubscribeButton(id, true);
	}

	/// <summary>
	/// A button subscribed with hover false still clicks, but IsSelected never reports it.
	/// </summary>
	public void SubscribeButton(string id, bool hover)
	{
		buttons[id] = hover;
	}

	public void UnsubscribeButton(string id)
	{
		buttons.Remove(id);
		clicked.Remove(id);
	}

	/// <summary>
	/// True once per click on the element; the first caller takes it.
	/// </summary>
	public bool WasClicked(string id)
	{
		return clicked.Remove(id);
	}

	public bool IsSelected(string id)
	{
		bool hover;
		return buttons.TryGetValue(id, out hover) && hover && Master2D.Rectangle(id).Contains(mouse);
	}

	// Mouse position in GUI coordinates (y from the top).
	private static Vector2 mouse
	{
		get { return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y); }
	}

	/// <summary>
	/// Clicks not read by the end of their frame are dropped.
	/// </summary>
	protected void Update()
	{
		clicked.Clear();
		if (!Input.GetMouseButtonDown(0)) return;
		foreach (string id in buttons.Keys)
		{
			if (Master2D.Rectangle(id).Contains(mouse)) clicked.Add(id);
		}
	}
}
