/*
 * Cycles through the positions array without end, sliding position and forward from one waypoint
 * to the next over wobbleDuration each, and wrapping from the last waypoint back to the first.
 */
using UnityEngine;
using System.Collections;

public class CameraWobbleFixedPosition : CameraScript {

    public float wobbleDuration = 8;

    public Transform[] positions;

    int index = 0;

    Vector3 myPos;
    Vector3 myFwd;

    public override void OnStartMoving()
    {
        // Stopping first keeps a second Wobble from running alongside this one, and index 0
        // restarts the tour at the first waypoint.
        StopCoroutine("Wobble");
        index = 0;
        StartCoroutine("Wobble");
    }

    public override void GetPositionAndLookVector(
            ref Vector3 pos,
            ref Vector3 forward,
            ref Vector3 up)
    {
        up = Vector3.up;
        pos = myPos;
        forward = myFwd;
    }

    IEnumerator Wobble()
    {
        while (true)
        {
            Transform waypoint = positions[index];
            myPos = waypoint.position;
            myFwd = waypoint.forward;

            // The index wraps to 0, so three waypoints run 0 to 1, 1 to 2, then 2 to 0, and a
            // single waypoint gives a still camera. An empty array throws on the indexing above.
            index++; index %= positions.Length;

            waypoint = positions[index];

            Vector3 startPos = myPos;
            Vector3 targetPos = waypoint.position;

            Vector3 startFwd = myFwd;
            Vector3 targetFwd = waypoint.forward;

            Timer t = new Timer(wobbleDuration);

            while (t)
            {
                myPos = Vector3.Lerp(startPos, targetPos, t.progress);
                // Forward is lerped component by component and not normalized, so vectors partway
                // through are shorter than the end vectors.
                myFwd = Vector3.Lerp(startFwd, targetFwd, t.progress);

                yield return null;
            }

            myPos = targetPos;
            myFwd = targetFwd;
        }
    }
}
