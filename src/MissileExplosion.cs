/*
 * When the object starts, plays one clip picked at random from explodeAudio through explodePlayer.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissileExplosion : MonoBehaviour {

	public List<AudioAsset> 		explodeAudio;
	public AudioPlayer				explodePlayer;

	void Start () {
		var clip = Arrays.PickRandom(explodeAudio);
		explodePlayer.PlayAsset(clip, 0.5f);
    }
}
