/*
 * Keeps the camera at a fixed height and always looking at the player, while its own position
 * glides along a start direction and slows to a stop. SetSettings supplies the position, direction
 * and speed, and OnStartMoving starts the slowdown. FreezeCamera overrides all of this with a
 * fixed pose.
 */
using UnityEngine;
using System.Collections;

public class CameraFlyBehindPlayerAfterTheLatterHasFinished : CameraScript 
{
	private const float DIR_SMOOTHING = 2;
	private const float CAM_VIEW_WIDTH = 3;
	private const float CAM_VIEW_HEIGHT = 1;

    private Vector3 position;
	private Vector3 startForward;
	private float forwardSpeed = 0;
	
	private float cameraHeight;

	private Vector3 frozenPosition;
	private Vector3 frozenForward;
	private Vector3 frozenUp;
	
	private bool frozen = false;
	
	private RoadTraveller _player;
	
	private RoadTraveller player
	{
		get
		{
			if (_player == null)
			{
				_player = GetComponentInChildren<RoadTraveller>();
			}
			return _player;
		}
	}
	
    public void SetSettings(Vector3 position, Vector3 forward, float forwardSpeed)
    {
		this.position = position;
		this.startForward = forward;
		this.forwardSpeed = forwardSpeed;

		// The height is pinned from here on, so any vertical part of the forward motion never
		// shows.
		cameraHeight = position.y;
	}
	
    public override void OnStartMoving()
	{
		StartCoroutine("MoveForward", 2.5f);
	}

	private IEnumerator MoveForward(float duration)
	{
		Timer t = new Timer(duration);

		float startSpeed = forwardSpeed;

		while (t)
		{
			// Speed falls linearly to 0 while position integrates it, so the camera covers about
			// half of the start speed times the duration.
			forwardSpeed = Mathf.Lerp(startSpeed, 0, t.progress);
			position += startForward * forwardSpeed * Time.deltaTime;
			yield return null;
		}

		this.forwardSpeed = 0;
	}

	public void FreezeCamera(Vector3 position, Vector3 forward, Vector3 up)
	{
		frozen = true;
		frozenPosition = position;
		frozenForward = forward;
		frozenUp = up;
	}

    public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up)
	{
		if (frozen)
		{
			pos = frozenPosition;
			forward = frozenForward;
			up = frozenUp;
			return;
		}
		
		// The aim is taken from pos as passed in, before pos is replaced below.
		forward = (player.position - pos).normalized;
		pos = position;
		pos.y = cameraHeight;
	}
    /// <summary>
    /// Leaving the ref value untouched keeps whatever field of view the caller supplied.
    /// </summary>
    public override void GetFieldOfView(ref float fov)
    {
    }
}
