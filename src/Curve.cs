using UnityEngine;

/// <summary>
/// A path piece with a 0..1 parameter. Reparameterize turns a fraction of the length into that
/// parameter; the iteration counts set how finely the numerical methods sample the curve.
/// </summary>
public interface Curve
{
	Vector3 curveOrigin { get; }
	Vector3 curveDestination { get; }
	float length { get; }

	Vector3 Evaluate(float time);
	Vector3 Derivative(float time);
	float Reparameterize(float time, int iterations);
	Vector3 ClosestPointOnCurve(Vector3 v, int iterations, out float time);
	Vector3 ClosestPointOnCurveBinary(Vector3 v, int iterations, out float time);
	void DrawGizmos(int density);
	Bounds Boundingbox(int iterations);
	Curve Flipped();
}
