using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/*
 *	Simple helper class to create and manage music
 */
public class Music : MonoBehaviour {

	private static Music _instance;
	private static Music instance {
		get {
			if (_instance == null) {
				// Created lazily, and kept across scene loads so music goes on through level
				// changes.
				_instance	= SetupMusic ();
			}

			return _instance;
		}
	}

	/*
	 *	Create an instance of Music class and do some additional
	 * 	setup stuff if need-be.
	 */
	private static Music SetupMusic () {
		var go	= new GameObject ("Music Control");
		var mus	= go.AddComponent< Music > ();
		DontDestroyOnLoad (go);
		return mus;
	}

	/*
	 *	Create an instance of an AudioPlayer GameObject
	 * 	and AudioPlayer component to manage looping sounds
	 */
	private AudioPlayer CreatePlayer (string identifier) {
		var go	= new GameObject (string.Format ("Audio Player: {0}", identifier));
		go.transform.parent			= transform;

		var player					= go.AddComponent< AudioPlayer > ();
		// Music players loop, so a track only ends when it is faded out and destroyed.
		player.source.loop			= true;

		return player;
	}

	/*
	 *	Fade to an audio asset of choice over a certain time period and 
	 * 	towards a specified average volume.
	 *
	 *  Internally calls _CrossFadeMusic
	 */
	public static Coroutine CrossFadeMusic (AudioAsset asset, float volume, float duration) {
		return instance._CrossFadeMusic (asset, volume, duration);
	}

	/*
	 *	Hook function to actually perform sound and music playback.
	 */
	private Coroutine _CrossFadeMusic (AudioAsset asset, float volume, float duration) {
		// Create a list of assets to remove once the 
		// fade has completed
		foreach (KeyValuePair<AudioAsset, AudioPlayer>	pair in playing) {
			// Every other playing asset is queued to fade out over the same duration; the chosen
			// asset keeps its player and fades from its current volume.
			if (pair.Key != asset) {
				cleanupList.Add (pair.Key, duration);
			}
		}

		CleanUp ();

		// Then, for each asset in our chosen asset array, create
		// an AudioSource especially for each channel we'll fade
		// with.
		return FadeAsset (asset, volume, duration);
	}

	/*
	 *	Trigger all the volumes of our faders to zero and stop
	 * 	all the audio sources after a specified amount of time.
	 *
	 * 	Internally calls _FadeOutAll
	 */
	public static Coroutine FadeOutAll (float duration) {
		return instance._FadeOutAll (duration);
	}

	private Coroutine _FadeOutAll (float duration) {
		// Create a list of assets to remove once the 
		// fade has completed
		foreach (KeyValuePair<AudioAsset, AudioPlayer>	pair in playing) {
			cleanupList.Add (pair.Key, duration);
		}

		return CleanUp ();
	}

	/*
	 *	This function calls a FadeOutAndStop for each fade that is in the cleanup 
	 * 	bin and returns the one that takes longest.
	 */
	private Coroutine CleanUp () {
		Coroutine cr		= null;
		float longestTime	= float.NegativeInfinity;

		foreach (KeyValuePair<AudioAsset, float> pair in cleanupList) {
			// Each fade gets its own coroutine; the one with the longest duration is returned so a
			// caller can wait for all of them.
			var newCr		= StartCoroutine (FadeOutAndStop (pair.Key, pair.Value));

			if (pair.Value > longestTime) {
				cr			= newCr;
				longestTime	= pair.Value;
			}
		}

		cleanupList.Clear ();
		return cr;
	}

	/*
	 *	Fade a specific AudioAsset to a volume over 
	 * 	a period of time.
	 */
	public static Coroutine FadeAsset (AudioAsset asset, float volume, float duration) {
		return instance._FadeAsset (asset, volume, duration);
	}

	 /*
	 *	Hook function to actually participate in the fading process
	 * 	by selecting and modifying the volume of the desired audio player.
	 */
	private Coroutine _FadeAsset (AudioAsset asset, float volume, float duration) {
		if (asset == null) {
			var timer	= new Timer (duration, true);
			// A null asset just waits out the duration, so a crossfade to null fades everything
			// out and still returns a coroutine to yield on.
			return timer.Wait ();
		}

		AudioPlayer player					= null;

		if (playing.ContainsKey(asset)) {
			player							= playing[ asset ];
		} else {
			player							= CreatePlayer (asset.name);	
			// A new player starts silent at volume 0 so the following fade brings it in from
			// nothing.
			player.PlayAsset (asset, 0);
			playing.Add (asset, player);
		}

		return player.FadeVolume (volume, duration);
	}

	/*
	 *	Coroutine to smoothly adjust an AudioSource's volume
	 * 	to reach a certian fade value over time.
	 */
	private IEnumerator FadeOutAndStop (AudioAsset asset, float duration) {
		// The fade starts before the asset leaves the playing map, because FadeAsset looks the
		// player up there.
		var fade			= FadeAsset (asset, 0, duration);
		var player			= playing[ asset ];
		player.name			= player.name + " (Removing)";
		// The asset leaves the map at once, so a later crossfade back to it builds a fresh player
		// instead of reusing one that is about to be destroyed.
		playing.Remove (asset);
		
		yield return fade;

		Destroy (player.gameObject);
	}

	/*
	 * 	Dictionary to store references to the current crossfades
	 */
	private Dictionary<AudioAsset, AudioPlayer>	playing		= new Dictionary<AudioAsset, AudioPlayer> ();

	/*
	 * 	Dictionary to store references to the crossfades that need to be unpinned/stopped
	 */
	private Dictionary<AudioAsset, float>		cleanupList	= new Dictionary<AudioAsset, float> ();

}
