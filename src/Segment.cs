using UnityEngine;

/// <summary>
/// A road piece. Its curve (the CurveObject's, in the segment's local space) runs from the curve's
/// origin to its destination. RoadManager chains pieces by setting beginDirection and beginPoint to
/// the previous piece's end, which turns and moves this transform and all that sits on it.
/// Reparameterize takes a fraction of the length and returns the curve parameter that Evaluate and
/// Derivative take. The Perfect forms sample the curve more finely.
/// </summary>
public class Segment : MonoBehaviour, IWeighted
{
	public enum Type { Start, Road, End }

	private const int STEPS = 20;
	private const int PERFECT_STEPS = 100;

	public Type type;
	// Types that may follow this segment.
	public Type[] connectedTypes;
	public float width;
	public float height;
	public Vector2 offset;
	public float _weight = 1f;
	public CurveObject curveObject;

	public Segment connectedSegment { get; set; }
	public SegmentArea area { get; set; }

	public float weight { get { return _weight; } }

	public Curve curve { get { return curveObject.curve; } }

	public float length { get { return curve.length; } }

	public Vector3 beginPoint {
		get { return transform.TransformPoint(curve.curveOrigin); }
		set { transform.position += value - beginPoint; }
	}

	/// <summary>
	/// Turns the segment about its begin point.
	/// </summary>
	public Vector3 beginDirection {
		get { return transform.TransformDirection(curve.Derivative(0)).normalized; }
		set {
			Vector3 p = beginPoint;
			transform.rotation = Quaternion.LookRotation(value) * Quaternion.Inverse(Quaternion.LookRotation(curve.Derivative(0)));
			beginPoint = p;
		}
	}

	public Vector3 endPoint { get { return Evaluate(1); } }
	public Vector3 endDirection { get { return Derivative(1).normalized; } }

	public Vector3 Evaluate(float time)
	{
		return transform.TransformPoint(curve.Evaluate(time));
	}

	public Vector3 Derivative(float time)
	{
		return transform.TransformDirection(curve.Derivative(time));
	}

	public float Reparameterize(float time)
	{
		return curve.Reparameterize(time, STEPS);
	}

	public Vector3 EvaluatePerfect(float time)
	{
		return Evaluate(time);
	}

	public Vector3 DerivativePerfect(float time)
	{
		return Derivative(time);
	}

	public float ReparameterizePerfect(float time)
	{
		return curve.Reparameterize(time, PERFECT_STEPS);
	}

	public Vector3 ClosestPointPerfect(Vector3 point, out float time)
	{
		Vector3 p = curve.ClosestPointOnCurve(transform.InverseTransformPoint(point), PERFECT_STEPS, out time);
		return transform.TransformPoint(p);
	}
}
