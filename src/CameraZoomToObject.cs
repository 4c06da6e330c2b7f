/*
 * Sits at the target transform, looks toward its parent, and reports a fixed field of view of 60.
 */
using UnityEngine;

public class CameraZoomToObject : CameraScript 
{
    [HideInInspector]
    public Transform target;

    private float fov = 60.0f;

    public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up)
    {
        // Both target and target.parent must be set before this runs; CamSwitcher assigns target
        // when it starts a blend.
        pos = target.position;
        forward = target.parent.position - pos;
        up = Vector3.up;
    }

    public override void GetFieldOfView(ref float fov)
    {
        fov = this.fov;
    }
}
