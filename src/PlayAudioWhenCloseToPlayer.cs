/*
 * Plays flybyAudio once, on the first frame the player is closer than dist.
 */
using UnityEngine;

public class PlayAudioWhenCloseToPlayer : MonoBehaviour {
	
	public AudioAsset flybyAudio;
	public AudioPlayer audioPlayer;
	public float dist;
	
	private Transform player;
	private Transform trans;
	
	private bool triggered = false;
	
	void Awake () {
		trans = transform;
	}
	
	void Update () {
		// The player is looked up every frame until the spawner has an instance, so a late spawn
		// still works.
		if(!player){
			RoadTraveller roadTraveler = Hierarchy.GetComponentWithTag<PlayerSpawner>().instance;
			
			if(roadTraveler){
				player = roadTraveler.transform;
			}
		}
		
		if(player && Vector3.Distance(trans.position, player.position) < dist && !triggered){
			audioPlayer.PlayAsset(flybyAudio);
			// triggered is never reset, so the sound plays only once.
			triggered = true;
		}
	}
}
