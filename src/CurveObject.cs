/*
 * Edits a list of control points and builds from them a CompoundedCurve with one Bezier for each
 * adjacent pair, plus a closing piece when circle is set. The built curve is kept until MarkDirty
 * clears it; AddAfter and Delete call MarkDirty first. During play with a cache set, the curve is
 * loaded from the cache. Otherwise each build also writes the cache.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
public class CurveObject : MonoBehaviour
{
    public CurveCache              cache;
    public CompoundedCurve         curveSequence;
    public bool                    circle;
    public bool                    drawGizmos = true;
    public List<CurveControlPoint> points     = new List<CurveControlPoint>();
    /// <summary>
    /// Any out-of-range value means there is no current point. Setting a point that is not in the
    /// list stores -1.
    /// </summary>
    public int                     _current   = -1;
    public float                   handleScale = 1;

    public CurveControlPoint current {
        get { return _current >= 0 && _current < points.Count ? points[_current] : null; }
        set { _current = points.IndexOf(value); }
    }

    public bool dirty { get { return curveSequence == null; } }

    public Curve curve {
        get {
            if (dirty)
            {
                // With fewer than two points the build returns null, so it runs again on every
                // read.
                curveSequence = GenerateCurve(points);
            }
            return curveSequence;
        }
    }

    public void MarkDirty()
    {
        curveSequence = null;
    }

    private Curve CreateCurveFromPoints(CurveControlPoint p1, CurveControlPoint p2)
    {
        return new Bezier(p1.position, p1.outPoint, p2.inPoint, p2.position);
    }

    private CompoundedCurve GenerateCurve(List<CurveControlPoint> controlPoints)
    {
        if (Application.isPlaying && cache!=null)
        {
            return cache.GetCurveFromCache();
        }

        if (controlPoints.Count >= 2)
        {
            CompoundedCurve c = new CompoundedCurve();

            CurveControlPoint prev = controlPoints[0];
            for (int i = 1; i < controlPoints.Count; i++)
            {
                c.Add(CreateCurveFromPoints(prev, controlPoints[i]));
                prev = controlPoints[i];
            }
            if (circle)
            {
                c.Add(CreateCurveFromPoints(prev, controlPoints[0]));
            }
            // Near-straight Beziers, within a dot tolerance of 1e-3, become lines before the curve
            // is cached.
            c.ReplaceStraightBeziersByLines(1e-3f);
            if (cache != null)
            {
                cache.CacheCurve(c);
            }
            return c;
        }

        return null;
    }
	private CurveControlPoint GetPointAtIndex(int index) 
    {
		// An out-of-range index returns null only for an open curve. For a closed curve it is
		// passed to Arrays.Cycle.
		if (index < 0 || index >= points.Count) {
		    if (circle == false) {
			    return null;
		    }
		}
		index = Arrays.Cycle(index, points.Count);
		return points[index];
	}

    private void UpdateTangents(int index)
    {
    }

	public void UpdateTangents (CurveControlPoint pt) 
    {
	}

	private void UpdateTangents(
        CurveControlPoint prev, CurveControlPoint mid, CurveControlPoint next
    ) {
	}

    public void Invert()
    {
        foreach (CurveControlPoint cp in points)
        {
            cp.Invert();
        }
        points.Reverse();
    }

    public void Center()
    {
        Vector3 center = Vector3.zero;

        foreach (CurveControlPoint p in points)
        {
            center += p.position;
        }
        // The points are moved so that their average position lands on the transform's position.
        center /= points.Count;

        Vector3 diff = transform.position - center;

        foreach (CurveControlPoint p in points)
        {
            p.position += diff;
        }
    }

    public void Scale()
    {
        Vector3 scale = transform.localScale;

        foreach (CurveControlPoint p in points)
        {
            p.position = Vector3.Scale(p.position, scale);

            // Each handle length becomes a vector along tangentDirection, which is scaled per
            // axis. Its magnitude is stored back with the original sign. The transform scale is
            // then reset to one, so the scale is not applied a second time.
            Vector3 inTangent = p.tangentDirection * p.ctrlIn;
            float   inSign    = Mathf.Sign(p.ctrlIn);
            inTangent = Vector3.Scale(inTangent, scale);
            p.ctrlIn = inSign * inTangent.magnitude;

            Vector3 outTangent = p.tangentDirection * p.ctrlOut;
            float   outSign    = Mathf.Sign(p.ctrlOut);
            outTangent = Vector3.Scale(outTangent, scale);
            p.ctrlOut = outSign * outTangent.magnitude;

        }

        transform.localScale = Vector3.one;
    }

    private CurveControlPoint GetNewPoint(CurveControlPoint from)
    {
        // With no source point, the last point is used. With an empty list, the new point sits at
        // the transform and faces its forward. Otherwise it is placed 10 units along world
        // forward.
        if (from == null && points.Count > 0)
        {
            from = points[points.Count - 1];
        }

        Vector3 position, direction;
        if (from == null)
        {
            position = transform.position;
            direction = transform.forward;
        }
        else
        {
            position  = from.position + Vector3.forward * 10;
            direction = (position - from.position).normalized;
        }

        return new CurveControlPoint(position, direction);
    }

    public void AddAfter(CurveControlPoint cp)
    {
        MarkDirty();
        int i = points.IndexOf(cp);
        // A point that is not in the list makes the new point go at the end.
        if (i < 0) i = points.Count - 1;
        i ++;
        points.Insert(i, GetNewPoint(cp));
        UpdateTangents(i);
    }

    public void Delete(CurveControlPoint cp)
    {
        MarkDirty();
        int i = points.IndexOf(cp);
        if (i < 0) return;
        points.RemoveAt(i);
        UpdateTangents(i);
    }

    void OnDrawGizmos()
    {
        if (drawGizmos && curve!=null)
        {
            ((CompoundedCurve)curve).DrawGizmos(100);
        }
    }
}
