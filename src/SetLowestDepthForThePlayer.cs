/*
 * When the player spawns, copies lowestDepthForThePlayer onto the RoadTraveller under the spawned
 * object.
 */
using UnityEngine;

public class SetLowestDepthForThePlayer : MonoBehaviour
{
    public float lowestDepthForThePlayer = float.NegativeInfinity;

    void Start()
    {
        // The subscription happens in Start, so a spawn that comes before Start is not seen.
        GameEvents.instance.playerSpawned.Subscribe(OnPlayerSpawned);
    }

	void OnPlayerSpawned (GameObject playerObject){
		RoadTraveller player = playerObject.GetComponentInChildren<RoadTraveller>();
		player.lowestDepth = lowestDepthForThePlayer;
    }
}
