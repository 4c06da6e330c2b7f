/*
 * Base for camera shots that end on their own. Starting a shot starts a duration timer that calls
 * StopMoving, and OnStopMoving marks the shot completed and sends ShotFinished upward.
 * WaitForComplete lets callers yield until then, and the target property keeps a snapshot of the
 * target's position.
 */
using UnityEngine;
using System.Collections;

public abstract class TargetedCameraScript : CameraScript
{
    protected bool completed = false;

    private Transform _target = null;

    public Transform target
    {
        get { return _target; }
        set
        {
            _target = value;
            if (_target)
            {
                // The position is captured only at assignment, so later target movement does not
                // update targetPosition.
                targetPosition = _target.position;
            }
        }
    }


    private Vector3 _targetPosition = Vector3.zero;

    public Vector3 targetPosition
    {
        get { return _targetPosition; }
        set { _targetPosition = value; }
    }


    public bool followTarget = true;

    public float duration = 2.0f;

    public Coroutine WaitForComplete()
    {
        return StartCoroutine(WaitForFinished());
    }

    IEnumerator WaitForFinished()
    {
        while (!completed)
        {
            yield return null;
        }
    }

    public override void OnStartMoving()
    {
        StartCoroutine("WaitAndFinish");

        // Setting this after the timer starts is harmless, since the timer acts only after
        // duration.
        completed = false;

        // DontRequireReceiver means no error is raised when no parent handles the message.
        SendMessageUpwards("ShotStarted", this, SendMessageOptions.DontRequireReceiver);
    }

    IEnumerator WaitAndFinish()
    {
        yield return new WaitForSeconds(duration);

        StopMoving();
    }

    public override void OnStopMoving()
    {
        completed = true;

        SendMessageUpwards("ShotFinished", this, SendMessageOptions.DontRequireReceiver);
    }
}
