/*
 * Tracks the spawned player's distance against a fixed race length of 25000 and raises the
 * playerFinished event once when it is reached. progress and distanceToGo report that distance as
 * a 0 to 1 fraction and as a remaining amount. Until a player exists, they read 0 and the full
 * length.
 */
using UnityEngine;

public class RaceController : MonoBehaviour 
{
	public const float RACE_DISTANCE = 25000;
	public const float MAX_PROGRESS_FOR_BOSS = 0.85f;

    private bool spawnBoss { get; set; }

    public PlayerSpawner spawner;

    RoadTraveller _roadTraveller;

    public float progress
    {
        get
        {
            if (_roadTraveller == null) return 0;
			// Example: 20000 flown gives a progress of 0.8 and a distanceToGo of 5000.
			return Mathf.Clamp(_roadTraveller.distanceFlown / RACE_DISTANCE, 0, 1);
        }
    }

    public float distanceToGo
    {
        get
        {
            if (_roadTraveller == null) return RACE_DISTANCE;
            return Mathf.Max(RACE_DISTANCE - _roadTraveller.distanceFlown, 0);
        }
    }

    bool _raceDone;
    bool alwaysSpawnBoss;

    void Awake()
    {
        spawnBoss = false;

        if (alwaysSpawnBoss)
        {
            Debug.LogError("NOTE: ALWAYS SPAWNING BOSS!", gameObject);
            // Debug.Break pauses the editor whenever this flag is set.
            Debug.Break();
        }
    }

    void Update()
    {
        // Binds lazily to the spawner's instance, skipping frames until one exists.
        if (!_roadTraveller)
        {
            if (spawner.instance)
            {
                _roadTraveller = spawner.instance;
            }
            else
            {
                return;
            }
        }

		// _raceDone keeps the event from firing again on later frames.
		if (_roadTraveller.distanceFlown >= RACE_DISTANCE && !_raceDone)
        {
            _raceDone = true;
            FinishRace();
        }
    }

    void FinishRace()
    {
        GameEvents.instance.playerFinished.Invoke();
    }       	
}
