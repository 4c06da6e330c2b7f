/*
 * Sits on the player's current road curve, near a point 15 units behind the player, and looks at
 * the player using the player's up.
 */
using UnityEngine;

public class CameraPerfect : CameraScript {

	public PlayerSpawner spawner;

    public Vector3 lookAt = new Vector3(0, 0, 0);
    public Vector3 offset = new Vector3(0, 0, 0);

    public override void OnStartMoving()
    {
    }

    public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up)
    {
		if (spawner.instance == null) return;
		
		RoadTraveller player = spawner.instance;
		
        float time = 0;

        Vector3 est = player.transform.position;
        est += player.transform.forward * -15;

        // Snaps the estimate onto the curve; the returned curve time is not used.
        pos = player.currentSegment.ClosestPointPerfect(est, out time);

        // The vector is left unnormalized, so its length is the distance to the player.
        forward = player.transform.position - pos;

        up = player.transform.up;
    }
}
