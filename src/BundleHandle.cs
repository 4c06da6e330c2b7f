using UnityEngine;

/// <summary>
/// A request for an asset bundle's content from BundleLibrary: progress runs 0 to 1, and content is
/// set when isDone.
/// </summary>
public interface BundleHandle
{
	bool isDone { get; }
	float progress { get; }
	Object content { get; }
}
