using UnityEngine;

/// <summary>
/// Scene lookups by tag and up the transform hierarchy.
/// </summary>
public static class Hierarchy
{
	/// <summary>
	/// Looks on the object tagged with the type's own name, e.g. "ButtonManager".
	/// </summary>
	public static T GetComponentWithTag<T>() where T : Component
	{
		return GetComponentWithTag<T>(typeof(T).Name);
	}

	/// <summary>
	/// Null when no active object carries the tag or it lacks the component. The tagged object and
	/// its children are searched, as LevelPhase does for CameraControl under "CameraSystem".
	/// </summary>
	public static T GetComponentWithTag<T>(string tag) where T : Component
	{
		GameObject go = GameObject.FindWithTag(tag);
		if (go == null) {
			return null;
		}
		return go.GetComponentInChildren<T>();
	}

	/// <summary>
	/// First T on the transform itself or on any of its parents; null when none has one.
	/// </summary>
	public static T GetComponentInParents<T>(Transform trans) where T : Component
	{
		for (Transform t = trans; t != null; t = t.parent) {
			T c = t.GetComponent<T>();
			if (c != null) {
				return c;
			}
		}
		return null;
	}

	/// <summary>
	/// Destroys in play mode and at once in the editor, where Destroy is not allowed; ignores null.
	/// </summary>
	public static void SafeDestroy(GameObject go)
	{
		if (go == null) {
			return;
		}
		if (Application.isPlaying) {
			Object.Destroy(go);
		} else {
			Object.DestroyImmediate(go);
		}
	}
}
