/*
 * Saves a CompoundedCurve as one piece component per Bezier or Line on a child object named Cache,
 * listed in data. Later it rebuilds a CompoundedCurve from that list in the same order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CurveCache : MonoBehaviour
{
    public List<CurvePiece> data;

    private GameObject _holder;

    private GameObject holder { 
        get {
            // Finds or creates the Cache child on first use, then reuses the stored reference.
            if (_holder == null)
            {
                Transform t = transform.FindChild("Cache");
                if (t != null) _holder = t.gameObject;
                if (_holder == null)
                {
                    _holder = new GameObject("Cache");
                    _holder.transform.parent = transform;
                }
            }
            return _holder;
        }
    }

    public CompoundedCurve GetCurveFromCache()
    {
        return new CompoundedCurve(data.Select(cp => cp.ToCurve()));
    }

    public void CacheCurve(CompoundedCurve curve)
    {
        data = new List<CurvePiece>();
        // Removes every MonoBehaviour on the holder before the new pieces are added. Pieces that
        // are neither a Bezier nor a Line are not stored.
        foreach (MonoBehaviour mb in holder.GetComponents<MonoBehaviour>())
        {
            DestroyImmediate(mb);
        }

        foreach (Curve c in curve.GetCurves())
        {
            if (c is Bezier)
            {
                data.Add(BezierData.Create(c as Bezier, holder));
            }
            else if (c is Line)
            {
                data.Add(LineData.Create(c as Line, holder));
            }
        }
    }

    public abstract class CurvePiece : MonoBehaviour
    {
        public abstract Curve ToCurve();

    }
}
