using UnityEngine;

/// <summary>
/// Stored form of a Line in the curve cache.
/// </summary>
public class LineData : CurveCache.CurvePiece {

	public Vector3 origin;
	public Vector3 destination;

	public override Curve ToCurve()
	{
		return new Line(origin, destination);
	}

	public static LineData Create(Line line, GameObject obj)
	{
		LineData result = obj.AddComponent<LineData>();
		result.origin = line.origin;
		result.destination = line.destination;
		return result;
	}
}
