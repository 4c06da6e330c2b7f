using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for code that has no MonoBehaviour of its own (static classes, plain objects).
/// They run on a hidden object that survives level loads.
/// </summary>
public static class Coroutines
{
	private class Runner : MonoBehaviour {}

	private static Runner _runner;

	public static Coroutine Run(IEnumerator routine)
	{
		if (_runner == null) {
			GameObject go = new GameObject("Coroutines");
			go.hideFlags = HideFlags.HideAndDontSave;
			Object.DontDestroyOnLoad(go);
			_runner = go.AddComponent<Runner>();
		}
		return _runner.StartCoroutine(routine);
	}
}
