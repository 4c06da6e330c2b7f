using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds named parts ("limbs") of a character below this object, e.g. the "Target" that missiles
/// aim at. Found parts are remembered.
/// </summary>
public class LimbLookup : MonoBehaviour
{
	private Dictionary<string, Transform> limbs = new Dictionary<string, Transform>();

	/// <summary>
	/// The first transform named limbName in this object's hierarchy (depth first); null if none.
	/// </summary>
	public Transform GetLimb(string limbName)
	{
		Transform limb;
		if (!limbs.TryGetValue(limbName, out limb) || limb == null) {
			limb = Find(transform, limbName);
			limbs[limbName] = limb;
		}
		return limb;
	}

	private static Transform Find(Transform parent, string limbName)
	{
		if (parent.name == limbName) {
			return parent;
		}
		foreach (Transform child in parent) {
			Transform found = Find(child, limbName);
			if (found != null) {
				return found;
			}
		}
		return null;
	}
}
