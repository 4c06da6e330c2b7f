using UnityEngine;
using System.Collections;

/*
 *	Simple helper class to create background music.
 */
public class PlayMusic : MonoBehaviour {

	public enum Mode {
		CROSSFADE,
		BLEND
	};

	public Mode			mode;
	public AudioAsset	asset;
	public float		delay;
	public float		volume			= 1f;
	public float		fadeDuration	= 1f;

	/*
	 *	Actually create an instance of an AudioAsset for an amount of time
	 * 	to perform various fade operations.
	 */
	private IEnumerator Start () {
		// Optionally wait for a certain amount of time to regulate background music
		if (delay > 0) {
			// Without a delay the music starts on the first Start frame with no wait.
			yield return new WaitForSeconds (delay);
		}

		if (mode == Mode.BLEND) {
			// BLEND adds this asset on top of whatever is playing; CROSSFADE also fades every
			// other track out.
			Music.FadeAsset (asset, volume, fadeDuration);
		} else if (mode == Mode.CROSSFADE) {
			Music.CrossFadeMusic (asset, volume, fadeDuration);
		}
	}
}
