/*
 * Once moving, this camera drifts back along the road to a point up to 100 units behind the
 * player, walking the curve toward earlier segments. Each frame it builds a frame from the curve
 * direction at that point. It places itself at the curve point plus the player's offset and the
 * inspector offset, and turns smoothly toward the path direction.
 */
using UnityEngine;
using System.Collections;

public class CameraFinishReached : CameraScript
{
    public PlayerSpawner spawner;
    public RoadManager roadManager;

    public Vector3 offset = new Vector3(0, 0, 0);

    private float distBehindPlayer;

    private bool moving = false;
    
    public override void OnStartMoving()
    {
        // The guard makes repeat calls keep the first ramp instead of restarting it from 0.
        if (moving) return;
        
        moving = true;

        StartCoroutine("GetBehind");
    }

    private IEnumerator GetBehind()
    {
        Timer t = new Timer(10);
        
        while (t)
        {
            // The distance ramps from 0 to 100 with the timer's progress, then is pinned at 100.
            distBehindPlayer = 100 * t.progress;
            yield return null;
        }

        distBehindPlayer = 100;
    }
    
    public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up)
    {
        if (spawner.instance == null)
        {
            return;
        }

        RoadTraveller player = spawner.instance;
        Segment s = player.currentSegment;
        float curveTime = player.currentTime;

        CurveWalk(distBehindPlayer, ref s, ref curveTime);

        Vector3 path = s.DerivativePerfect(curveTime).normalized;

        // right and pathUp form a frame around the path, so offset.x, y and z mean sideways, up
        // and along the road.
        Vector3 right = Vector3.Cross(Vector3.up, path);
        Vector3 pathUp = Vector3.Cross(path, right);

        pos = s.EvaluatePerfect(curveTime) + ((Vector3) player.currentOffset) + right * offset.x + pathUp * offset.y +
              path * offset.z;

        // Only forward is eased, at a rate of 2 per second; up is left as the caller passed it.
        forward = Vector3.Slerp(forward, path, 2 * Time.deltaTime);
    }

    private void CurveWalk(float distToWalk, ref Segment seg, ref float time)
    {
        while (distToWalk > 0)
        {
            // Segment time runs from 0 to 1, so the distance becomes a fraction of the segment
            // length. Example: length 200, time 0.3 and distance 100 give a fraction of 0.5; 0.3 -
            // 0.5 is not positive, so 60 is walked, 40 remain, and the walk goes on from time 1 of
            // the previous segment.
            float fracToWalk = distToWalk / seg.length;

            float remaining = time - fracToWalk;

            if (remaining > 0)
            {
                distToWalk = 0;
                time = remaining;
            }
            else
            {
                float distWalkedSoFar = time * seg.length;
                distToWalk -= distWalkedSoFar;
                time = 1;

                seg = roadManager.GetPrevious(seg);
            }
        }
    }
}
