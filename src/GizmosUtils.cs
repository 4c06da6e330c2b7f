using UnityEngine;

/// <summary>
/// Extra gizmo shapes.
/// </summary>
public static class GizmosUtils
{
	/// <summary>
	/// A line from position along direction, with a head of headLength back from the tip and
	/// headWidth across it, spread along side.
	/// </summary>
	public static void DrawArrow(Vector3 position, Vector3 direction, float headLength, float headWidth, Vector3 side)
	{
		Vector3 tip = position + direction;
		Vector3 back = tip - direction.normalized * headLength;
		Vector3 across = side.normalized * (headWidth * 0.5f);
		Gizmos.DrawLine(position, tip);
		Gizmos.DrawLine(tip, back + across);
		Gizmos.DrawLine(tip, back - across);
	}
}
