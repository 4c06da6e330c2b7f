using UnityEngine;

/// <summary>
/// Close-up of the player used as the hit cam: CamSwitcher puts it on camera layer 1000 and raises
/// that layer's weight while the player is being hit. Sits at offset in the player's space, looking
/// at the player.
/// </summary>
public class CameraCloseUp : CameraScript
{
	public Vector3 offset = new Vector3(0f, 1.5f, -6f);
	public float fov = 60f;

	private Transform playerTrans;

	void Start()
	{
		GameEvents.instance.playerSpawned.Subscribe(OnPlayerSpawned);
	}

	void OnPlayerSpawned(GameObject playerOb)
	{
		playerTrans = playerOb.transform;
	}

	public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up)
	{
		// Before the player exists the pose passed in stays as it is.
		if (playerTrans == null) return;

		pos = playerTrans.TransformPoint(offset);
		forward = playerTrans.position - pos;
		up = playerTrans.up;
	}

	public override void GetFieldOfView(ref float fov)
	{
		fov = this.fov;
	}
}
