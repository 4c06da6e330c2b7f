using UnityEngine;

/// <summary>
/// Cubic Bezier piece. Besides its four points it keeps derived values: q0, q1, q2 are the control
/// points of its derivative (a quadratic Bezier), and q0, fp1, fp2 are the power-form coefficients,
/// so B(t) = origin + t*q0 + t^2*fp1 + t^3*fp2. BezierData stores them with the length.
/// </summary>
public class Bezier : Curve
{
	// Chords summed to measure the length.
	private const int LENGTH_STEPS = 100;
	// Halvings used to refine a sampled closest point.
	private const int REFINE_STEPS = 16;

	public readonly Vector3 origin;
	public readonly Vector3 destination;
	public readonly Vector3 controlPoint1;
	public readonly Vector3 controlPoint2;

	public readonly Vector3 fp1;
	public readonly Vector3 fp2;

	public readonly Vector3 q0;
	public readonly Vector3 q1;
	public readonly Vector3 q2;

	private readonly float len;

	public Bezier(Vector3 origin, Vector3 controlPoint1, Vector3 controlPoint2, Vector3 destination)
	{
		this.origin = origin;
		this.destination = destination;
		this.controlPoint1 = controlPoint1;
		this.controlPoint2 = controlPoint2;

		q0 = 3 * (controlPoint1 - origin);
		q1 = 3 * (controlPoint2 - controlPoint1);
		q2 = 3 * (destination - controlPoint2);

		fp1 = 3 * (origin - 2 * controlPoint1 + controlPoint2);
		fp2 = destination - origin + 3 * (controlPoint1 - controlPoint2);

		len = 0;
		Vector3 prev = origin;
		for (int i = 1; i <= LENGTH_STEPS; i++)
		{
			Vector3 p = Evaluate((float)i / LENGTH_STEPS);
			len += (p - prev).magnitude;
			prev = p;
		}
	}

	/// <summary>
	/// Rebuilds a cached Bezier from its stored values without recomputing them.
	/// </summary>
	public Bezier(Vector3 origin, Vector3 destination, Vector3 controlPoint1, Vector3 controlPoint2,
		float length, Vector3 fp1, Vector3 fp2, Vector3 q0, Vector3 q1, Vector3 q2)
	{
		this.origin = origin;
		this.destination = destination;
		this.controlPoint1 = controlPoint1;
		this.controlPoint2 = controlPoint2;
		len = length;
		this.fp1 = fp1;
		this.fp2 = fp2;
		this.q0 = q0;
		this.q1 = q1;
		this.q2 = q2;
	}

	public Vector3 curveOrigin { get { return origin; } }
	public Vector3 curveDestination { get { return destination; } }
	public float length { get { return len; } }

	public Vector3 Evaluate(float t)
	{
		return origin + t * (q0 + t * (fp1 + t * fp2));
	}

	public Vector3 Derivative(float t)
	{
		float u = 1 - t;
		return u * u * q0 + 2 * u * t * q1 + t * t * q2;
	}

	/// <summary>
	/// Samples the curve at `steps` chords and interpolates within the chord where the wanted
	/// fraction of the length falls.
	/// </summary>
	public float Reparameterize(float time, int steps)
	{
		float[] dist = new float[steps + 1];
		Vector3 prev = origin;
		for (int i = 1; i <= steps; i++)
		{
			Vector3 p = Evaluate((float)i / steps);
			dist[i] = dist[i - 1] + (p - prev).magnitude;
			prev = p;
		}

		float target = Mathf.Clamp01(time) * dist[steps];
		for (int i = 1; i <= steps; i++)
		{
			if (dist[i] >= target)
			{
				float chord = dist[i] - dist[i - 1];
				float f = chord > 0 ? (target - dist[i - 1]) / chord : 0;
				return (i - 1 + f) / steps;
			}
		}
		return 1;
	}

	/// <summary>
	/// Takes the nearest of `iterations` + 1 samples, then refines between its neighbours.
	/// </summary>
	public Vector3 ClosestPointOnCurve(Vector3 v, int iterations, out float time)
	{
		int best = 0;
		float dist = float.PositiveInfinity;
		for (int i = 0; i <= iterations; i++)
		{
			float d = (Evaluate((float)i / iterations) - v).sqrMagnitude;
			if (d < dist)
			{
				dist = d;
				best = i;
			}
		}
		float lo = Mathf.Max(0, (float)(best - 1) / iterations);
		float hi = Mathf.Min(1, (float)(best + 1) / iterations);
		return Refine(v, lo, hi, REFINE_STEPS, out time);
	}

	/// <summary>
	/// Halves the whole 0..1 range `iterations` times, keeping the half that holds the nearer point.
	/// </summary>
	public Vector3 ClosestPointOnCurveBinary(Vector3 v, int iterations, out float time)
	{
		return Refine(v, 0, 1, iterations, out time);
	}

	private Vector3 Refine(Vector3 v, float lo, float hi, int iterations, out float time)
	{
		for (int i = 0; i < iterations; i++)
		{
			float mid = (lo + hi) * 0.5f;
			float a = (Evaluate((lo + mid) * 0.5f) - v).sqrMagnitude;
			float b = (Evaluate((mid + hi) * 0.5f) - v).sqrMagnitude;
			if (a < b) hi = mid;
			else lo = mid;
		}
		time = (lo + hi) * 0.5f;
		return Evaluate(time);
	}

	public void DrawGizmos(int density)
	{
		Vector3 prev = origin;
		for (int i = 1; i <= density; i++)
		{
			Vector3 p = Evaluate((float)i / density);
			Gizmos.DrawLine(prev, p);
			prev = p;
		}
	}

	public Bounds Boundingbox(int iterations)
	{
		Bounds b = new Bounds(origin, Vector3.zero);
		for (int i = 1; i <= iterations; i++)
		{
			b.Encapsulate(Evaluate((float)i / iterations));
		}
		return b;
	}

	public Curve Flipped()
	{
		return new Bezier(destination, controlPoint2, controlPoint1, origin);
	}
}
