/*
 * Moves the camera from an origin transform to a destination transform over duration with
 * smoothstep easing, and can also zoom the field of view. Any override transforms are first copied
 * onto origin and destination. Timing and completion come from TargetedCameraScript:
 * base.OnStartMoving starts the end timer, while this class runs its own PanToTarget coroutine and
 * stops it in OnStopMoving. The computed pose is read back through GetPositionAndLookVector and
 * GetFieldOfView, aiming at target when one is set.
 */
using UnityEngine;
using System.Collections;

public class CameraPanToTarget : TargetedCameraScript
{
    public Transform origin;
    public Transform destination;

    public float startFov = 60;
    public float destFov = 60;

    protected Vector3 startPosition;
    protected Vector3 destPosition;
    protected Vector3 currentPosition;

    protected Quaternion startRotation;
    protected Quaternion destRotation;
    protected Quaternion currentRotation;

    public bool forceWorldUp;

    public bool zoom;

    public Transform overrideStartPos;
    public Transform overrideEndPos;

    private float currentFov;

    [HideInInspector]
    public bool panning = false;

    public override void OnStartMoving()
    {
        // Override transforms move the origin and destination objects themselves, so the change
        // stays after the shot; with no destination the end override has nothing to move.
        if (overrideStartPos != null)
        {
            origin.position = overrideStartPos.position;
            origin.rotation = overrideStartPos.rotation;
        }

        if (overrideEndPos != null && destination != null)
        {
            destination.position = overrideEndPos.position;
            destination.rotation = overrideEndPos.rotation;
        }

        // Starts the base duration timer and sends ShotStarted before the pan begins.
        base.OnStartMoving();

        startPosition = origin.position;
        startRotation = origin.rotation;

        // With no destination, the pose stays at the origin for the whole shot.
        if (destination == null)
        {
            destPosition = startPosition;
            destRotation = startRotation;
        }
        else
        {
            destPosition = destination.position;
            destRotation = destination.rotation;
        }

        currentFov = startFov;

        currentPosition = startPosition;
        currentRotation = startRotation;

        StartCoroutine("PanToTarget");
    }

    public override void OnStopMoving()
    {
        base.OnStopMoving();

        StopCoroutine("PanToTarget");
    }

    IEnumerator PanToTarget()
    {
        currentPosition = startPosition;
        currentRotation = startRotation;
        currentFov = startFov;

        if (destination != null)
        {

            Timer timer = new Timer(duration);

            while (timer)
            {
                // Both ends are read again every frame, so origin or destination transforms that
                // move are followed during the pan.
                startPosition = origin.transform.position;
                startRotation = origin.transform.rotation;
                destPosition = destination.transform.position;
                destRotation = destination.transform.rotation;

                // SmoothStep eases both ends of the move: progress 0.25 gives 0.15625, and 0.5
                // gives 0.5.
                float ease = Mathf.SmoothStep(0.0f, 1.0f, timer.progress);
                Vector3 targetPos = Vector3.Lerp(startPosition, destPosition, ease);
                Quaternion targetRot = Quaternion.Lerp(startRotation, destRotation, ease);

                // Without zoom, the field of view stays at startFov.
                if (zoom)
                {
                    currentFov = Mathf.Lerp(startFov, destFov, ease);
                }

                currentPosition = targetPos;

                currentRotation = targetRot;
                
                yield return null;
            }
        }
        else
        {
            // With no destination there is nothing to animate, so the coroutine ends after one
            // frame.
            yield return null;
        }

    }

    public override void 
        GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up)
	{
	    pos = currentPosition;

	    // A target replaces the pan rotation for aiming and is read live from its transform; up
	    // still comes from the pan rotation.
	    if (target != null) {
	        forward = (target.position - currentPosition).normalized;
	    } else {
	        forward = currentRotation * Vector3.forward;
	    }

	    up = currentRotation * Vector3.up;
	}

    public override void GetFieldOfView(ref float fov)
    {
        fov = currentFov;
    }
}
