/*
 * Maps a pixel rect laid out inside one context rect, such as an old screen, into another context
 * rect. ConvertRectToNewContext first moves the rect so its anchor point keeps the same relative
 * position in the context (GetAnchorPointOffset). It then scales the rect around that anchor by a
 * factor that GetScaleMultiplier picks from the aspect type (ScaleAroundAnchor). The move must
 * come first, because scaling keeps the anchor fixed and so never moves it. AnchorSettings and
 * AspectSettings hold the tunable values that these steps read.
 */
using System;
using UnityEngine;

[Serializable]
public class AnchorSettings
{
    public PivotType anchorType = PivotType.fixedAlign;
    public Vector2 anchorPoint = new Vector2(0.5f, 0.5f); // in 0..1
}

[Serializable]
public class AspectSettings
{
    public AspectType aspectType;
    public float scalePercentage = 1f; // for scalable and aspect preserving
    [HideInInspector]
    public float dpiFactor = 1f;
}

[Serializable]
public class Aspect
{
    public bool scaleWithDPI = false;
    public AnchorSettings anchor = new AnchorSettings();
    public AspectSettings aspect = new AspectSettings();

    /// <summary>
    /// Expresses an absolute point as a 0..1 fraction of bbx; for example x=150 in a bbx at x=100
    /// with width 200 gives 0.25. A bbx with zero width or height gives infinite or NaN components.
    /// </summary>
    static public Vector2 TransformToRect(Vector2 vec, Rect bbx)
    {
        return new Vector2((vec.x - bbx.x) / bbx.width,(vec.y - bbx.y) / bbx.height);
    }

    /// <summary>
    /// Inverse of TransformToRect: turns a 0..1 fraction of bbx back into an absolute point.
    /// </summary>
    static public Vector2 TransformFromRect(Vector2 vec, Rect bbx)
    {
        return new Vector2(bbx.x + vec.x * bbx.width, bbx.y + vec.y * bbx.height);
    }

    /// <summary>
    /// Finds where the anchor sits in absolute coordinates, re-expresses that as a fraction of the
    /// old context, and places it at the same fraction of the new context. For example, an anchor
    /// at x=400 in a 0..800 context is 0.5, which becomes 800 in a 0..1600 context, giving an
    /// offset of 400.
    /// </summary>
    public Vector2 GetAnchorPointOffset(Rect oldPixelRect, Rect oldContext, Rect newContext)
    {
        var screenPoint = TransformFromRect(anchor.anchorPoint, oldPixelRect);
        var rectPoint = TransformToRect(screenPoint, oldContext);
        var newScreenPoint = TransformFromRect(rectPoint, newContext);
        return newScreenPoint - screenPoint;
    }

    /// <summary>
    /// Each growth factor is (1 + scalePercentage) raised to log2(new size / old size), so every
    /// doubling of the context multiplies the size by 1 + scalePercentage. With 0.5, going from 800
    /// to 1600 gives 1.5; with 0, nothing scales. Aspect types not listed here leave the scale at
    /// (1,1).
    /// </summary>
    private Vector2 GetScaleMultiplier(AspectType type, Rect oldPixelRect, Rect oldContext, Rect newContext)
    {
        var scale = new Vector2(1, 1);
        var oldOriginalAspect = oldPixelRect.width / oldPixelRect.height;

        switch (type)
        {
            case AspectType.scaleWithResolution:
                scale.x = Mathf.Pow(1.0f + aspect.scalePercentage, Mathf.Log(newContext.width / oldContext.width, 2.0f)) * (scaleWithDPI ? aspect.dpiFactor : 1f);
                scale.y = Mathf.Pow(1.0f + aspect.scalePercentage, Mathf.Log(newContext.height / oldContext.height, 2.0f)) * (scaleWithDPI ? aspect.dpiFactor : 1f);
                break;

            case AspectType.keepPixelSize:
                scale.x *= (scaleWithDPI ? aspect.dpiFactor : 1f);
                scale.y *= (scaleWithDPI ? aspect.dpiFactor : 1f);
                break;

            case AspectType.scaleWidth:
                scale.x = Mathf.Pow(1.0f + aspect.scalePercentage, Mathf.Log(newContext.width / oldContext.width, 2.0f)) * (scaleWithDPI ? aspect.dpiFactor : 1f);
                // The expression reduces to scale.x, so height follows width and the rect keeps
                // its aspect.
                scale.y = (oldPixelRect.width * scale.x) / oldOriginalAspect / oldPixelRect.height;
                break;

            case AspectType.scaleHeight:
                scale.y = Mathf.Pow(1.0f + aspect.scalePercentage, Mathf.Log(newContext.height / oldContext.height, 2.0f)) * (scaleWithDPI ? aspect.dpiFactor : 1f);
                // The expression reduces to scale.y, so width follows height.
                scale.x = oldPixelRect.height * scale.y * oldOriginalAspect / oldPixelRect.width;
                break;

            // Only one axis grows; the other stays at 1, so the aspect changes.
            case AspectType.scaleHeightOnly:
                scale.y = Mathf.Pow(1.0f + aspect.scalePercentage, Mathf.Log(newContext.height / oldContext.height, 2.0f)) * (scaleWithDPI ? aspect.dpiFactor : 1f);
                break;

            case AspectType.scaleWidthOnly:
                scale.x = Mathf.Pow(1.0f + aspect.scalePercentage, Mathf.Log(newContext.width / oldContext.width, 2.0f)) * (scaleWithDPI ? aspect.dpiFactor : 1f);
                break;

            case AspectType.scaleSmart:
                var newAspect = newContext.width / newContext.height;
                // A wider new screen than the old one is fitted by height and a narrower or equal
                // one by width, so the rect keeps its aspect and stays inside either way.
                if (newAspect > oldContext.width / oldContext.height)
                {
                    scale.y = Mathf.Pow(1.0f + aspect.scalePercentage, Mathf.Log(newContext.height / oldContext.height, 2.0f)) * (scaleWithDPI ? aspect.dpiFactor : 1f);
                    scale.x = oldPixelRect.height * scale.y * oldOriginalAspect / oldPixelRect.width;
                }
                else
                {
                    scale.x = Mathf.Pow(1.0f + aspect.scalePercentage, Mathf.Log(newContext.width / oldContext.width, 2.0f)) * (scaleWithDPI ? aspect.dpiFactor : 1f);
                    scale.y = (oldPixelRect.width * scale.x) / oldOriginalAspect / oldPixelRect.height;
                }
                break;

        }
        return scale;
    }

    /// <summary>
    /// Shifts the origin by the anchor's share of the size change so the anchor point stays put;
    /// for example width 100, scale 2 and anchor.x 0.5 move x left by 50.
    /// </summary>
    public Rect ScaleAroundAnchor(Rect r, Vector2 scale)
    {
        r.x -= anchor.anchorPoint.x * (r.width * (scale.x - 1f));
        r.y -= anchor.anchorPoint.y * (r.height * (scale.y - 1f));
        r.width *= scale.x;
        r.height *= scale.y;
        return r;
    }

    /// <summary>
    /// Translates without resizing so that the anchor point lands exactly on screenPos.
    /// </summary>
    public Rect MoveToPoint(Rect r, Vector2 screenPos)
    {
        Vector2 anchorPoint = TransformFromRect(anchor.anchorPoint, r);
        Vector2 moveVec = screenPos - anchorPoint;
        r.x += moveVec.x;
        r.y += moveVec.y;
        return r;
    }

    public Rect ConvertRectToNewContext(Rect oldPixelRect, Rect oldContext, Rect newContext)
    {
        var newPixelRect = oldPixelRect;

        var anchorOffset = GetAnchorPointOffset(oldPixelRect, oldContext, newContext);
        newPixelRect.x += anchorOffset.x;
        newPixelRect.y += anchorOffset.y;

        var scale = GetScaleMultiplier(aspect.aspectType, oldPixelRect, oldContext, newContext);
        newPixelRect = ScaleAroundAnchor(newPixelRect, scale);
        return newPixelRect;
    }
}

[Serializable]
public class RotationSettings
{
    public float angle;
    public PivotType type = PivotType.fixedAlign;
    public Vector2 pivot = new Vector2(0.5f, 0.5f); // values in 0..1
}
