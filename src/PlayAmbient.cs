using UnityEngine;

/*
 * 	Class to handle fading multiple AmbientSounds
 *	within the same scene as the player moves about into
 * 	and out of their respective radii.
 */
public class PlayAmbient : MonoBehaviour {

	public	AudioPlayer		audioPlayer;
	public	AudioAsset		audioAsset;

	void Start () {
		audioPlayer.PlayAsset (audioAsset);
	}

	/// <summary>
	/// No body: calling this changes nothing about the sound.
	/// </summary>
	public void FadeIn	(float to, float duration) {

	}
}
