// The challenge's parts of a race level: the ghost prefab the player spawner makes when a challenge's ghost
// is raced (GhostTraveller replays it, ScaleGhostToPlayerDistance sizes its model by its distance to the
// player), the ghost HUD's style in Resources (its frames are the blank textures Resources hands out), and
// the win/lose badge. Art is blank, as in Scenes.cs.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The spawner's ghost prefab, the ghost HUD's distance style and the RaceResult badge on the HUD.</summary>
	static void Ghost(PlayerSpawner spawner, GameObject hud)
	{
		GameObject ghost = new GameObject("Ghost");
		GhostTraveller traveller = ghost.AddComponent<GhostTraveller>();
		traveller.ghost = ghost.transform;
		ScaleGhostToPlayerDistance scale = ghost.AddComponent<ScaleGhostToPlayerDistance>();
		scale.graphicRoot = Child(ghost.transform, "Model").transform;
		scale.graphicRoot.gameObject.AddComponent<MeshRenderer>();
		EngineLoop.Prefab(ghost);
		spawner.prefabGhost = ghost;

		Resources.Register("distance-style", Style("distance-style"));

		RaceResult badge = Blank(hud.AddComponent<RaceResult>());
		badge.playerSpawner = spawner;
	}
}
