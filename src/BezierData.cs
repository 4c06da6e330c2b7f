/*
 * Holds a Bezier curve's end points, control points, length and precomputed values as public
 * component fields, so a cached curve can be rebuilt. Create copies each field from a Bezier onto
 * a new component added to the given GameObject, and ToCurve passes the same values back into a
 * Bezier constructor.
 */
using UnityEngine;

public class BezierData : CurveCache.CurvePiece {

    public Vector3 origin;
    public Vector3 destination;
    public Vector3 controlPoint1;
    public Vector3 controlPoint2;

    public float len;

    public Vector3 fp1;
    public Vector3 fp2;

    public Vector3 q0;
    public Vector3 q1;
    public Vector3 q2;


    public override Curve ToCurve()
    {
        return new Bezier(origin, destination, controlPoint1, controlPoint2, len, fp1, fp2, q0, q1, q2);
    }

    public static BezierData Create(Bezier bezier, GameObject obj)
    {
        BezierData result = obj.AddComponent<BezierData>();

        result.origin = bezier.origin;
        result.destination = bezier.destination;
        result.controlPoint1 = bezier.controlPoint1;             
        result.controlPoint2 = bezier.controlPoint2;

        // The stored length is passed back to the Bezier constructor, so it is not measured again.
        result.len=bezier.length;

        result.fp1=bezier.fp1;
        result.fp2=bezier.fp2;

        result.q0 = bezier.q0;
        result.q1 = bezier.q1;
        result.q2 = bezier.q2;

        return result;
    }
}
