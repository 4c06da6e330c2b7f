using System.Collections;
using UnityEngine;

/// <summary>
/// Full-screen colour fade drawn over everything in OnGUI. FadeOut covers the screen (alpha 1),
/// FadeIn uncovers it (alpha 0). Fades run on the real clock, so they finish in slow motion and
/// while paused. A new fade, Maxxed or Clear ends a running fade where it is.
/// </summary>
public class FaderOnGUI : MonoBehaviour
{
	private const int GUI_DEPTH = -1000;

	private static FaderOnGUI _instance;

	private Color _color = Color.black;
	private float alpha;
	private int fadeId;

	private static FaderOnGUI instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject("FaderOnGUI");
				go.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<FaderOnGUI>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Tint of the cover; its alpha scales the fade.
	/// </summary>
	public static Color color {
		set { instance._color = value; }
	}

	/// <summary>
	/// Covers the screen at once.
	/// </summary>
	public static void Maxxed()
	{
		instance.SetAlpha(1f);
	}

	/// <summary>
	/// Uncovers the screen at once.
	/// </summary>
	public static void Clear()
	{
		instance.SetAlpha(0f);
	}

	public static Coroutine FadeIn(float duration)
	{
		return FadeTo(0f, duration);
	}

	public static Coroutine FadeOut(float duration)
	{
		return FadeTo(1f, duration);
	}

	/// <summary>
	/// Fades from the current cover to alpha over duration; yield the result to wait for it.
	/// </summary>
	public static Coroutine FadeTo(float alpha, float duration)
	{
		FaderOnGUI f = instance;
		f.fadeId++;
		return f.StartCoroutine(f.Fade(f.fadeId, alpha, duration));
	}

	private void SetAlpha(float a)
	{
		fadeId++;
		alpha = a;
	}

	private IEnumerator Fade(int id, float target, float duration)
	{
		float start = alpha;
		Timer t = new Timer(duration, true);
		while (t && id == fadeId) {
			alpha = Mathf.Lerp(start, target, t.progress);
			yield return null;
		}
		if (id == fadeId) {
			alpha = target;
		}
	}

	private void OnGUI()
	{
		if (alpha <= 0f) {
			return;
		}
		GUI.depth = GUI_DEPTH;
		Color stored = GUI.color;
		GUI.color = new Color(_color.r, _color.g, _color.b, _color.a * alpha);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Imaging.blankTexture);
		GUI.color = stored;
	}
}
