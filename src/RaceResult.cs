/*
 * Shows the win or lose image once the spawned player's race is done, in a rectangle read from
 * Master2D at Start.
 */
using UnityEngine;

public class RaceResult : MonoBehaviour {
                                 	
	public Texture2D _txtrWin;
	public Texture2D _txtrLose;

	public PlayerSpawner playerSpawner;
	private RoadTraveller _player;
	
	private Rect _rect;
	private static string _RACE_RESULT = "RaceResult";
	
	void Start () {
		// Read only once, so later changes to this layout rectangle are not picked up.
		_rect = Master2D.Rectangle(_RACE_RESULT);
	}

	void Update () {
		if (!_player) _player = playerSpawner.instance;
	}
	
	void OnGUI() {
		if (!_player) return;

		if (_player.raceDone) {
			if (_player.isWinner) {
				GUI.DrawTexture(_rect, _txtrWin);
			} else {
				GUI.DrawTexture(_rect, _txtrLose);
			}
		}
	}
}
