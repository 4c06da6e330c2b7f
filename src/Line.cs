/*
 * Gives the straight-segment case of Curve, where every query is closed-form vector math on the
 * two end points, so the iteration counts that the methods take are ignored.
 */
using UnityEngine;

/// <summary>
/// Straight piece; its parameter is already proportional to length.
/// </summary>
public class Line : Curve
{
	public readonly Vector3 origin;
	public readonly Vector3 destination;

	public Line(Vector3 origin, Vector3 destination)
	{
		this.origin = origin;
		this.destination = destination;
	}

	public Vector3 curveOrigin { get { return origin; } }
	public Vector3 curveDestination { get { return destination; } }
	public float length { get { return (destination - origin).magnitude; } }

	public Vector3 Evaluate(float time)
	{
		return Vector3.Lerp(origin, destination, time);
	}

	public Vector3 Derivative(float time)
	{
		// The derivative is the same for every time and is not normalized, so its magnitude equals
		// length.
		return destination - origin;
	}

	public float Reparameterize(float time, int iterations)
	{
		return time;
	}

	/// <summary>
	/// Projects onto the line and clamps to its ends; no iterations needed.
	/// </summary>
	public Vector3 ClosestPointOnCurve(Vector3 v, int iterations, out float time)
	{
		Vector3 dir = destination - origin;
		// The projection is divided by the squared length and then clamped to the segment: origin
		// (0,0,0), destination (2,0,0) and v (3,1,0) give 6/4 = 1.5, which is clamped to 1, the
		// destination.
		time = Mathf.Clamp01(Vector3.Dot(v - origin, dir) / dir.sqrMagnitude);
		return Evaluate(time);
	}

	public Vector3 ClosestPointOnCurveBinary(Vector3 v, int iterations, out float time)
	{
		return ClosestPointOnCurve(v, iterations, out time);
	}

	public void DrawGizmos(int density)
	{
		Gizmos.DrawLine(origin, destination);
	}

	public Bounds Boundingbox(int iterations)
	{
		Bounds b = new Bounds(origin, Vector3.zero);
		b.Encapsulate(destination);
		return b;
	}

	public Curve Flipped()
	{
		return new Line(destination, origin);
	}
}
