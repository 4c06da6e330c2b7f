using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets Time.timeScale from modifiers keyed by the object that asked for them: the scale is the
/// product of all modifiers, 1 when there are none. A key sets one modifier; adding again replaces it.
/// </summary>
public static class TimeManager
{
	private static Dictionary<Object, float> modifiers = new Dictionary<Object, float>();

	public static void AddTimeModifier(Object key, float scale)
	{
		modifiers[key] = scale;
		Apply();
	}

	public static void RemoveTimeModifier(Object key)
	{
		modifiers.Remove(key);
		Apply();
	}

	private static void Apply()
	{
		float scale = 1f;
		foreach (float m in modifiers.Values) {
			scale *= m;
		}
		Time.timeScale = scale;
	}
}
