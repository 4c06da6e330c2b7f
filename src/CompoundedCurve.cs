/*
 * Chains curves end to end into one curve whose time runs from 0 to 1 over the summed length. Each
 * added curve is stored with its start distance along the chain. Evaluation clamps the time,
 * scales it to a distance, picks the piece holding that distance and converts the distance into
 * the piece's own 0 to 1 time. Closest-point queries ask every piece and keep the nearest result.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CompoundedCurve : Curve
{

    /// <summary>
    /// Pairs a curve with its start distance in the chain. Example: startTime 4 and length 2 give
    /// an inner time of 0.5 for distance 5, and OuterTime(0.5) gives 5 again.
    /// </summary>
    internal class CurveSegment
    {
        public Curve curve;
        public float startTime;

        public CurveSegment(Curve c, float d)
        {
            curve = c;
            startTime = d;
        }

        public float InnerTime(float t)
        {
            return (t - startTime) / curve.length;
        }

        public float OuterTime(float t)
        {
            return startTime + t * curve.length;
        }
    }

    private List<CurveSegment> curves;
    /// <summary>
    /// Sum of the piece lengths so far; it also becomes the startTime of the next piece added.
    /// </summary>
    private float len;

    public CompoundedCurve()
    {
        curves = new List<CurveSegment>();
        len = 0;
    }

    public CompoundedCurve(IEnumerable<Curve> input)
    {
        curves = new List<CurveSegment>();
        len = 0;
        foreach(Curve c in input) Add(c);
    }

    public Vector3 curveOrigin {
        // Reads the first piece, so at least one curve must have been added.
        get { return curves[0].curve.curveOrigin; }
    }

    public Vector3 curveDestination {
        get { return curves[curves.Count-1].curve.curveDestination; }
    }

    public float length { get { return len; } }

    public IEnumerable<Curve> GetCurves()
    {
        return curves.Select(cs => cs.curve);
    }

    public void Add(Curve c)
    {
        curves.Add(new CurveSegment(c, len));
        // A null curve still gets a segment at the current offset, but it adds no length.
        if (c != null) len += c.length;
    }

    public Curve Segment(float time)
    {
        return FindCurve(time).curve;
    }

    private CurveSegment FindCurve(float time)
    {
        // Returns the first piece whose next neighbour starts after time. The i==0 test sends
        // negative times to the first piece, and times past the last start fall through to the
        // last piece. Example: starts 0, 3, 5 and time 4 give the second piece.
        for (int i = 0; i < curves.Count - 1; i++)
        {
            if ((time >= (curves[i]).startTime) || (i==0))
            {
                if (time < curves[i + 1].startTime)
                    return curves[i];
            }
        }
        return curves[curves.Count - 1];
    }

    public Vector3 Evaluate(float time)
    {
        time = Mathf.Clamp01(time) * length;
        CurveSegment crv = FindCurve(time);
        return crv.curve.Evaluate(crv.InnerTime(time));
    }

    public Vector3 Derivative(float time)
    {
        time = Mathf.Clamp01(time) * length;
        CurveSegment crv = FindCurve(time);
        return crv.curve.Derivative(crv.InnerTime(time));
    }

    public float Reparameterize(float time, int iterations)
    {
        time = Mathf.Clamp01(time) * length;
        CurveSegment crv = FindCurve(time);
        float r = crv.curve.Reparameterize(crv.InnerTime(time), iterations);
        // Converts the piece's reparameterized time back to a chain distance, then to chain time.
        return (crv.startTime + (r * crv.curve.length)) / length;
    }

    public Vector3 ClosestPointOnCurve(Vector3 v, int iterations, out float time)
    {
        Vector3 result = Vector3.zero;
        float rc = 0, dist = float.PositiveInfinity;
        time = 0;

        // Squared distances are compared, and on a tie the earlier piece is kept.
        foreach (CurveSegment cs in curves)
        {
            Vector3 r = cs.curve.ClosestPointOnCurve(v, iterations, out rc);

            float qdist = (v - r).sqrMagnitude;
            if (qdist < dist)
            {
                time = (cs.OuterTime(rc)) / length;
                result = r;
                dist = qdist;
            }
        }

        return result;
    }

    public Vector3 ClosestPointOnCurveBinary(Vector3 v, int iterations, out float time)
    {
        Vector3 result = Vector3.zero;
        float rc = 0, dist = float.PositiveInfinity;
        time = 0;

        foreach (CurveSegment cs in curves)
        {
            Vector3 r = cs.curve.ClosestPointOnCurveBinary(v, iterations, out rc);

            float qdist = (v - r).sqrMagnitude;
            if (qdist < dist)
            {
                time = (cs.OuterTime(rc)) / length;
                result = r;
                dist = qdist;
            }
        }

        return result;
    }

    public void ReplaceStraightBeziersByLines(float approx)
    {
        foreach (CurveSegment c in curves)
        {
            if (c.curve is Bezier)
            {
                Bezier b = (Bezier)c.curve;

                // Each control point's offset from its nearby end is normalized and compared, by
                // dot product, with the chord direction. A piece is straight when every compared
                // dot is above 1 - approx. Zero-length offsets are left out of the test, and a
                // piece with both offsets zero is always replaced.
                Vector3 cp1 = b.controlPoint1 - b.origin;
                float cp1len = cp1.magnitude; cp1 /= cp1len;
                Vector3 cp2 = b.destination -  b.controlPoint2;
                float cp2len = cp2.magnitude; cp2 /= cp2len;

                Vector3 ln = (b.destination - b.origin).normalized;

                bool hasCp1 = cp1len > 0;
                bool hasCp2 = cp2len > 0;

                bool res = true;

                if (hasCp1 && !hasCp2)
                {
                    res = Vector3.Dot(cp1, ln) > 1.0f - approx;
                }
                else if (hasCp2 && !hasCp1)
                {
                    res = Vector3.Dot(cp2, ln) > 1.0f - approx;
                }
                else if (hasCp2 && hasCp1)
                {
                    res = (Vector3.Dot(cp1, cp2) > 1.0f - approx) && (Vector3.Dot(cp1, ln) > 1.0f - approx) && (Vector3.Dot(cp2, ln) > 1.0f - approx);
                }
                if (res)
                {
                    c.curve = new Line(b.origin, b.destination);
                }
            }
        }

        // A replacement line can have a different length, so every startTime and the total are
        // rebuilt in order.
        len = 0;
        foreach (CurveSegment c in curves)
        {
            c.startTime = len;
            len += c.curve.length;
        }
    }

    public void DrawGizmos(int density)
    {
        foreach (CurveSegment c in curves)
        {
            c.curve.DrawGizmos(density);
        }
    }

    public Vector3 MoveOverCurve(float currentTime, ref float distance, int iterations, out float time)
    {
        // The step is measured in distance from currentTime's position and is not clamped before
        // the lookup. The distance value itself is left unchanged.
        float now = currentTime * length + distance;

        CurveSegment crv = FindCurve(now);
        float r = crv.curve.Reparameterize(crv.InnerTime(now), iterations);

        time = (crv.OuterTime(r)) / length;
        return crv.curve.Evaluate(r);
    }

    public Bounds Boundingbox(int iterations)
    {
        Bounds b = Math.GetEmptyBox();
        foreach (CurveSegment cs in curves)
        {
            b.Encapsulate(cs.curve.Boundingbox(iterations));
        }
        return b;
    }

    /// <summary>
    /// Adds the flipped pieces in reverse order to a new chain, which recomputes all the offsets.
    /// </summary>
    public Curve Flipped()
    {
        CompoundedCurve result = new CompoundedCurve();

        for (int i = curves.Count - 1; i >= 0; i--)
        {
            result.Add(curves[i].curve.Flipped());
        }

        return result;
    }
}
