/*
 * Waits for the game's player-finished event and then hands the camera system to a fly-behind
 * camera script. The script is seeded with the main camera's current position and forward
 * direction, so the hard cut starts from the existing view.
 */
using UnityEngine;

public class FinishRaceSequence : MonoBehaviour {

    public CameraFlyBehindPlayerAfterTheLatterHasFinished cameraScript;
    RoadTraveller _player;
    RoadTraveller player {
        get {
            if(_player == null) {
                _player = GetComponentInChildren<RoadTraveller>();
            }
            return _player;
        }
    }

    private void Start() {
        GameEvents.instance.playerFinished.Subscribe(OnPlayerFinished);
    }

    private void OnPlayerFinished() {
        CameraControl c = Hierarchy.GetComponentWithTag<CameraControl>("CameraSystem");
        Vector3 dir = c.mainCamera.transform.TransformDirection(Vector3.forward);
        cameraScript.SetSettings(c.mainCamera.transform.position, dir, 175);
        c.HardCut(cameraScript, 3000);
    }
}
