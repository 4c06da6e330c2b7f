using UnityEngine;

/// <summary>
/// The game's own maths helpers (System.Math is not used by the game, so the name is free).
/// </summary>
public static class Math
{
	/// <summary>
	/// The vector with its height removed.
	/// </summary>
	public static Vector3 FlattenY(this Vector3 v)
	{
		return new Vector3(v.x, 0f, v.z);
	}

	/// <summary>
	/// Bounds holding nothing: the first Encapsulate makes it exactly the encapsulated point or box.
	/// Its extents are negative infinity, so min is +infinity and max is -infinity.
	/// </summary>
	public static Bounds GetEmptyBox()
	{
		return new Bounds(Vector3.zero, Vector3.one * float.NegativeInfinity);
	}

	/// <summary>
	/// Where to aim a shot of speed shotSpeed from shooterPosition so that it meets a target moving
	/// at a constant velocity. Falls back to the target's current position when it cannot be caught.
	/// </summary>
	public static Vector3 FirstOrderIntercept(Vector3 shooterPosition, Vector3 shooterVelocity, float shotSpeed,
	                                          Vector3 targetPosition, Vector3 targetVelocity)
	{
		Vector3 relPos = targetPosition - shooterPosition;
		Vector3 relVel = targetVelocity - shooterVelocity;
		float t = FirstOrderInterceptTime(shotSpeed, relPos, relVel);
		return targetPosition + t * relVel;
	}

	/// <summary>
	/// Smallest positive t with |relPos + relVel t| = shotSpeed t; 0 when there is none.
	/// </summary>
	private static float FirstOrderInterceptTime(float shotSpeed, Vector3 relPos, Vector3 relVel)
	{
		float a = relVel.sqrMagnitude - shotSpeed * shotSpeed;
		float b = 2f * Vector3.Dot(relVel, relPos);
		float c = relPos.sqrMagnitude;

		// Target as fast as the shot: the equation is linear.
		if (Mathf.Abs(a) < 0.001f) {
			if (b == 0f) {
				return 0f;
			}
			return Mathf.Max(-c / b, 0f);
		}

		float disc = b * b - 4f * a * c;
		if (disc < 0f) {
			return 0f;
		}
		float root = Mathf.Sqrt(disc);
		float t1 = (-b + root) / (2f * a);
		float t2 = (-b - root) / (2f * a);
		if (t1 > 0f) {
			return t2 > 0f ? Mathf.Min(t1, t2) : t1;
		}
		return Mathf.Max(t2, 0f);
	}

	/// <summary>
	/// Square wave of period 1: +1 in the first half of each period, -1 in the second.
	/// </summary>
	public static float SquareWave(float x)
	{
		return x - Mathf.Floor(x) < 0.5f ? 1f : -1f;
	}

	/// <summary>
	/// Angle in degrees from one vector to another, signed by the turn about axis: about up,
	/// right of forward is positive and left is negative.
	/// </summary>
	public static float SignedAngle(Vector3 from, Vector3 to, Vector3 axis)
	{
		float angle = Vector3.Angle(from, to);
		return Vector3.Dot(axis, Vector3.Cross(from, to)) < 0f ? -angle : angle;
	}

	/// <summary>
	/// The layer number of a mask holding one layer (its lowest set bit); -1 for an empty mask.
	/// </summary>
	public static int ToLayerNumber(this LayerMask mask)
	{
		int bits = mask.value;
		for (int i = 0; i < 32; i++) {
			if ((bits & (1 << i)) != 0) {
				return i;
			}
		}
		return -1;
	}
}
