/*
 * Chase camera for the spawned player. It looks from an offset point toward the player, rolls with
 * the player's camera rotation, shifts with steering input within the segment size, and widens the
 * field of view with speed. It binds to the player through the playerSpawned event and sets
 * nothing until then.
 */
using UnityEngine;

public class CameraFollowPlayer : CameraScript {

    bool reset;

    RoadTraveller player;
    Transform playerTrans;

	public PlayerSpawner spawner;

    public Vector3 lookAt = new Vector3(0, 0, 0);
    public Vector3 offset = new Vector3(0, 0, 0);

    float fov = 60.0f;

    void Start()
    {
        GameEvents.instance.playerSpawned.Subscribe(OnPlayerSpawned);
    }

    void OnPlayerSpawned(GameObject playerOb)
    {
        player = playerOb.GetComponentInChildren<RoadTraveller>();
        playerTrans = player.transform;
    }

    public override void OnStartMoving()
    {
        reset = true;
    }

    public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up)
    {
        if (player == null) return;
        // The speed factor is floored at 0 but not capped: 237.5 gives 0.5 and a field of view of
        // 80, 175 or less gives 60, and 300 gives 100.
        float t = Mathf.Max(0, (player.forward_speed - 175) / (300 - 175));
        Vector3 midPoint = playerTrans.TransformPoint(offset);
        Vector3 v = playerTrans.position - midPoint;
        float dist = v.magnitude;
        Vector3 toLookAt = v / dist;

        // Rolls world up around the player's forward by rotationZ degrees.
        Vector3 targetUp = Quaternion.AngleAxis(player.playerCamRotation.rotationZ, playerTrans.forward) * Vector3.up;

        // The first frame after OnStartMoving snaps to the target; later frames ease in at a rate
        // of 2 per second.
        if (reset)
        {
            forward = toLookAt;
            up = targetUp;
            reset = false;
        }
        else
        {
            forward = Vector3.Slerp(forward, toLookAt, 2 * Time.deltaTime);
            up = Vector3.Slerp(up, targetUp, 2 * Time.deltaTime);
        }

        Vector2 segmentSize = player.currentSegmentSize;

        // Inputs scale across the segment size, less 3 in width and 1 in height.
        Vector3 relativeHandlePosition = new Vector3(player.xInput * (segmentSize.x - 3),
                                                     player.yInput * (segmentSize.y - 1),
                                                     0);

        pos = player.linePos - v + playerTrans.TransformDirection(relativeHandlePosition);

        // This writes into the public offset, so vertical input moves the look point on the next
        // frame.
        offset.y = player.yInput * -1;

        fov = 60.0f + 40.0f * t;

        // Keeps the camera at least 1.5 above the player's lowestDepth.
        if (pos.y < player.lowestDepth + 1.5f)
        {
            pos.y = player.lowestDepth + 1.5f;
        }
    }

    public override void GetFieldOfView(ref float fov)
    {
        // Returns the value last computed in GetPositionAndLookVector.
        fov = this.fov;
    }

}
