/*
 * Starts a race as a level phase. It seeds the segment pool from the session's ghost data or from
 * a random value, rebuilds the road, and spawns the ghost and then the player. The static Paused
 * flag raises the pause or unpause game event only when its value changes.
 */
using UnityEngine;

public class Game : LevelPhase {

	public RoadManager road;
	public PlayerSpawner spawner;

	public GhostData ghostData { get; private set; }

	private bool playing;

	public event System.Action onGameOver = () => {};

	private static bool _paused;
	public static bool Paused {
		get { return _paused; }
		set {
			if (_paused != value) {
				_paused = value;
				if (_paused) {
					GameEvents.instance.gamePaused.Invoke();
				} else {
					GameEvents.instance.gameUnpaused.Invoke();
				}
			}
		}
	}

	public override void OnActivate() {
		FaderOnGUI.FadeIn(1.5f);
		
		GameObject player = GameObject.Find("Player");
		if (player) {
			Destroy(player);
		}
		
		if (SessionManager.currentGhostData != null) {
			
			ghostData = SessionManager.currentGhostData;
			
		}
		
		SegmentPool segmentPool = Hierarchy.GetComponentWithTag<SegmentPool>("SegmentPool");
		
		if (ghostData != null) {
			segmentPool.Initialize(ghostData.seed);
		} else {
			// Random.Range with int bounds excludes the maximum, so seeds run from 0 to 99999.
			segmentPool.Initialize(Random.Range(0, 100000));
		}
		
		if (playing) {
			road.DeleteRoad();
		}
		
		playing = true;
		
		road.BuildRoad();
		
		if (ghostData != null) {
			spawner.SpawnGhost(ghostData);
		}
		
		spawner.SpawnPlayer(road.firstSeg);
	}

	public void EndGame() {
		Debug.Log("[Game] Game Over");
		this.onGameOver();
	}
}
