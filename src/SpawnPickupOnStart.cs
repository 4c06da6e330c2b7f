/*
 * A SpawnOnStart that also draws a solid sphere of gizmoColor and radius at its position in the
 * Scene view, so pickup spawn points are visible while editing.
 */
using UnityEngine;

public class SpawnPickupOnStart : SpawnOnStart
{
    public Color gizmoColor;
    public float radius = 1.5f;
    
    Transform _trans;
    Transform trans { get { if (_trans == null) _trans = transform; return _trans; } }

    void OnDrawGizmos()
    {
        Color saved = Gizmos.color;
        Gizmos.color = gizmoColor;
        Gizmos.DrawSphere(trans.position, radius);
        // The previous gizmo colour is restored so gizmos drawn afterwards keep their own colour.
        Gizmos.color = saved;
    }
}
