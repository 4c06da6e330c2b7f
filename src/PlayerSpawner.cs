/*
 * Creates the player and an optional ghost from prefabs and exposes the most recent of each. The
 * last component to run Awake becomes the static Instance. For the player to be linked to a ghost,
 * the ghost has to be spawned first, and onPlayerSpawned subscribers run after initialization and
 * linking.
 */
using UnityEngine;

public class PlayerSpawner : MonoBehaviour {

    /// <summary>
    /// The empty default delegate lets the event be invoked safely when nothing has subscribed.
    /// </summary>
    public event System.Action<RoadTraveller> onPlayerSpawned = delegate {  };

    public GameObject prefab;
    public GameObject prefabGhost;

    public RoadTraveller instance { get; private set; }
    public GhostTraveller ghost { get; private set; }

    private static PlayerSpawner _instance;
    public static PlayerSpawner Instance {
        get {
            return _instance;
        }
    }

    void Awake() {
        _instance = this;
    }

	void Start () {
    }

    public void SpawnPlayer(Segment seg) {
        SpawnPlayer(seg,0);
    }

    public void SpawnPlayer(Segment seg, float time) {
        instance = (Instantiate(prefab) as GameObject).GetComponent<RoadTraveller>();
        instance.Initialize(seg,time);

        if(ghost) {
            instance.setGhost = ghost;
        }

        onPlayerSpawned(instance);
    }

    public void SpawnGhost(GhostData gd) {
        Debug.Log("PlayerSpawner.SpawnGhost");
        GhostHUD.Instance.enabled = true;

        ghost = (Instantiate(prefabGhost) as GameObject).GetComponent<GhostTraveller>();
        // The ghost is placed 100 units forward of the origin before its recorded positions are
        // loaded.
        ghost.transform.position = new Vector3() + Vector3.forward * 100;
        
        ghost.initialize(gd.positions);
    }
}
