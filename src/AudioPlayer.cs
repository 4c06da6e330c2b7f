using System.Collections;
using System;

using Random = System.Random;

using UnityEngine;

/*
 * 	AudioPlayer class.
 *
 *	Instances of this class are responsible for playing audio assets.
 * 	An current AudioAsset can be changed, in case the same AudioPlayer
 * 	instance is used to play multiple different sounds.
 *
 * 	Each AudioPlayer's source volume is adjustable at run-time to allow for
 * 	cool effects like crossfading, for instance.
 *
 * 	Internal sound processing order:
 * 	1. Adjust volume based on channel
 * 	2. Scale with AudioPlayer's desired volume
 */
[RequireComponent (typeof (AudioSource))]
public class AudioPlayer : MonoBehaviour {

	/*
	 * 	Storage type for fades.
	 */
	public struct FadeInfo {
		public float targetValue;
		public float duration;

		public FadeInfo (float targetValue, float duration) {
			this.targetValue	= targetValue;
			this.duration		= duration;
		}
	}

	// Radius from listener (camera) in which audio should be faded in/heard
	public	const	float		playWithinRadius	= 10f;

	// Which sound asset is currently being played (can change at run time)
	private	AudioAsset	currentAsset;

	// Volume of this player as set by the user via SetVolume
	// The actual volume will be asset.desiredVolume * asset.channel.GetVolume () * desiredVolume
	private	float				desiredVolume		= 1f;

	// References to our audio source or our transform
	private	UnityEngine.AudioSource	_source;
	private	Transform				_trans;

	// We need to keep references to the camera in case we need to update
	// the volume of our source in real time.
	private static Transform _cameraTrans;
	
	/*
	 * 	Return a reference to the desired volume of this player.
	 */
	public float playerVolume {
		get {
			return desiredVolume;
		}
	}

	/*
	 *	Cache a reference to the Unity AudioSource component.
	 *	Add one if one is not explcitly set on the gameObject
	 * 	that this class is attached to.
	 */
	public UnityEngine.AudioSource source {
		get {
			if (_source == null) {
				_source		= gameObject.GetComponent< UnityEngine.AudioSource > ();
				
				if (_source == null) {
					_source	= gameObject.AddComponent< UnityEngine.AudioSource > ();
				}
			}

			return _source;
		}
	}

	/*
	 *	Cache a reference to our transform component
	 * 	for greater performance.
	 */
	private Transform trans {
		get {
			if (_trans == null) {
				_trans	= transform;
			}

			return _trans;
		}
	}

	/*
	 *	Return true if we're currently playing
	 */
	public bool isPlaying {
		get {
			return source.isPlaying;
		}
	}

	/*
	 * 	Callback for changes to AudioChannels.
	 * 	If the player is playing a sound siphoning its volume from
	 * 	a channel that changes its volume, adjust the sound but keep
	 * 	the ratio the same.
	 */
	private void OnChannelVolumeChanged (float channelVolume) {
		// Needs a current asset; it is only subscribed once PlayAsset has set one, so the asset is
		// never null here.
		source.volume	= channelVolume * desiredVolume * currentAsset.desiredVolume;
	}

	private void CheckChannels (AudioAsset oldAsset, AudioAsset newAsset) {
		if (ChannelChanged (oldAsset, newAsset)) {
			if (oldAsset != null) {
				oldAsset.channel.UnsubscribeToVolumeChanges (OnChannelVolumeChanged);
			}

			if (newAsset != null) {
				newAsset.channel.SubscribeToVolumeChanges (OnChannelVolumeChanged);
			}
		}
	}

	private bool ChannelChanged (AudioAsset a, AudioAsset b) {
		// Same reference, or both null, counts as no change, so no resubscription happens.
		if (a == b) {
			return false;
		}

		if (a == null || b == null) {
			return true;
		}

		return a.channel != b.channel;
	}

	/*
	 * 	Plays an AudioAsset with current desiredVolume
	 * 	modified by the asset's desiredVolume modifier and
	 * 	channel volume.
	 *
	 * 	AudioAsset 	asset	- AudioAsset to play.
	 */
	public void PlayAsset (AudioAsset asset) {
		PlayAsset (asset, playerVolume);
	}

	/*
	 * 	Plays an AudioAsset with current desiredVolume (modified
	 * 	by the supplied volumeMultiplier) modified by the asset's
	 * 	desiredVolume modifier and channel volume.
	 *
	 * 	AudioAsset	asset			- AudioAsset to play.
	 * 	float		volumeMultiplier	- Multiply playback volume by this amount.
	 */
	public void PlayAsset (AudioAsset asset, float volumeMultiplier) {
		PlayAsset (asset, volumeMultiplier, 1f);
	}

	/*
	 * 	Plays an AudioAsset with current desiredVolume (modified
	 * 	by the supplied volumeMultiplier and pitchMultiplier) modified
	 * 	by the asset's asset.desiredVolume and channel volume.
	 *
	 * 	AudioAsset	asset			- AudioAsset to play.
	 * 	float		volumeMultiplier	- Multiply playback volume by this amount.
	 * 	float		pitchMultiplier		- Multiply playback pitch by this amount.
	 */
	public void PlayAsset (AudioAsset asset, float volumeMultiplier, float pitchMultiplier) {
		if (CanPlayAt (asset, trans.position) == false) {
			return;
		}

		// Subscriptions are swapped before currentAsset changes, because CheckChannels needs the
		// old asset to unsubscribe from its channel.
		CheckChannels (currentAsset, asset);
		currentAsset			= asset;
		// The multiplier replaces the player's stored volume rather than scaling it; the
		// one-argument overload passes the current volume back in to keep it.
		desiredVolume			= volumeMultiplier;

		source.clip				= currentAsset.clip;
		// Example: channel 0.5, asset 0.8, player 0.5 gives a source volume of 0.2.
		source.volume			= currentAsset.channel.GetVolume () * currentAsset.desiredVolume * desiredVolume;
		source.pitch			= currentAsset.pitch * pitchMultiplier;
		source.dopplerLevel		= currentAsset.dopplerLevel;
		source.priority			= currentAsset.priority;
		source.spread			= currentAsset.spread;
		source.minDistance		= currentAsset.minDistance;
		source.maxDistance		= currentAsset.maxDistance;

		// A custom rolloff set on the source is kept, because the asset's mode would throw away
		// its curve.
		if (source.rolloffMode != AudioRolloffMode.Custom) {
			source.rolloffMode		= currentAsset.rolloffMode;
		}

		source.Play ();
	}

	/*
	 * 	Pause playback of the currently assigned clip.
	 */
	public void Pause () {
		source.Pause ();
	}

	/*
	 * 	Stop playback of the currently assigned clip.
	 */
	public void Stop () {
		source.Stop ();
	}

	/* 
	 * 	Wait for the current sound to finish, then destroy
	 * 	this gameObject
	 */
	private void WaitAndDestroy () {
		StartCoroutine ("_WaitAndDestroy");
	}

	private IEnumerator _WaitAndDestroy () {
		// Stops waiting as soon as playback ends or another clip has been put on the source, then
		// destroys the object.
		while (isPlaying && source.clip == currentAsset.clip) {
			yield return null;
		}

		Destroy (gameObject);
	}

	/*
	 *	Unsubscribe from channel volume changes if we're
	 * 	destroyed.
	 */
	void OnDestroy () {
		if (currentAsset != null) {
			currentAsset.channel.UnsubscribeToVolumeChanges (OnChannelVolumeChanged);
		}
	}

	/* 
	 *	Create a new gameObject and AudioPlayer instance specifically
	 * 	to play an AudioAsset and destroy itself when it's 
	 *	done playing.
	 */
	public static AudioPlayer Blast (AudioAsset asset) {
		return Blast (asset, Vector3.zero);
	}

	public static AudioPlayer Blast (AudioAsset asset, Vector3 position) {
		return Blast (asset, position, 1f);
	}

	public static AudioPlayer Blast (AudioAsset asset, Vector3 position, float volumeMultiplier) {
		return Blast (asset, position, volumeMultiplier, 1f);
	}

	public static AudioPlayer Blast (AudioAsset asset, Vector3 position, float volumeMultiplier, float pitchMultiplier) {
		// Returns null when the sound is not allowed to play, so callers must check the result.
		if (CanPlayAt (asset, position) == false) {
			return null;
		}

		var go		= new GameObject ("SoundBlast");
		go.transform.position = position;
		
		var player	= go.AddComponent< AudioPlayer > ();
		player.PlayAsset (asset, volumeMultiplier, pitchMultiplier);
		player.WaitAndDestroy ();

		return player;
	}

	/*
	 *	"Fade" the sound to a certain volume showing the user multiplier by taking into account the
	 * 	channel volume and asset volume.
	 */
	public Coroutine FadeVolume (float to, float duration) {
		StopCoroutine ("_FadeVolume");
		return StartCoroutine ("_FadeVolume", new FadeInfo (to, duration));
	}

	/*
	 *	Coroutine to enable smooth fading.
	 */
	private IEnumerator _FadeVolume (FadeInfo info) {
		// Fades only the player's own multiplier; the channel and asset factors stay applied
		// through SetVolume.
		float	start		= desiredVolume;
		Timer	t			= new Timer (info.duration, true);

		while (t) {
			SetVolume (Mathf.Lerp (start, info.targetValue, t.progress));
			yield return null;
		}

		SetVolume (info.targetValue);
	}

	/*
	 *	Sets the volume of the AudioPlayer
	 */
	public void SetVolume (float volume) {
		desiredVolume	= volume;
		
		// Before any asset is set, only the stored value changes; it is used by the next
		// PlayAsset.
		if (currentAsset != null) {
			source.volume	= currentAsset.channel.GetVolume () * currentAsset.desiredVolume * desiredVolume;
		}
	}

	/*
	 *	Cache a reference to the Camera.main component for performance
	 */
	private static Transform cameraTrans {
		get {
			if (_cameraTrans == null) {
				// Cached once; if Camera.main changes later, the cached transform still points to
				// the old camera.
				_cameraTrans = Camera.main.transform;
			}

			return _cameraTrans;
		}
	}

	/*
	 *	Hook for game-specific checks to add, for instance, 
	 * 	raycast checks to see if the sound should be heard.
	 *
	 * 	For a typical FPS game, use raycast checks from the
	 * 	sound source to the listener (typically camera) to see
	 * 	if they should voice be heard (muffled?), heard, or not 
	 * 	heard at all.
	 */
	private static bool CanPlayAt (AudioAsset asset, Vector3 pos) {
		return true;
	}
}
