using UnityEngine;
using System;
using Object=UnityEngine.Object;
using System.Collections;
using System.Collections.Generic;

public class Channel : MonoBehaviour {
	public enum Identifier {
		MUSIC,
		SFX,
		INTERFACE,
		VOICES
	};

	/*
	 *	Struct to store input values for performing a fade or
	 *	"ease" effect on the volume of an individual channel.
	 */
	protected struct FadeData {
		public float	volume;
		public float	duration;
		public Object	caller;

		public FadeData (Object caller, float volume, float duration) {
			this.caller		= caller;
			this.volume		= volume;
			this.duration	= duration;
		}
	}

	/* 
	 *	Internal mapping storing references to the 
	 *	native sound channels we create
	 */
	private static	Dictionary< Identifier, Channel >	channelMap;

	/*
	 *	ChannelIndex class static constructor to create the map
	 *	with references to the native channels.
	 */
	static Channel () {
		// The map is filled once per domain, on first touch of the Channel type; every Identifier
		// value gets its own Channel component on the shared persistent object.
		InitChannelMap ();
	}

	// Hold references to the listener callbacks
	private List< Action<float> >	volumeListeners	= new List< Action<float> > ();
	// Hold the current volume of the channel
	protected float volume = 1f;

	private static GameObject _go;
	public static GameObject go {
		get {
			if (_go == null) {
				_go	= new GameObject ("Audio Channels");
				DontDestroyOnLoad (_go);
			}

			return _go;
		}
	}

	/*
	 *	Iterate over the channels in our NativeIndex and create a native
	 *	channel component for each.
	 */
	private static void InitChannelMap () {
		channelMap		= new Dictionary< Identifier, Channel > ();

		Type	identifier		= typeof (Identifier);
		var	identifierValues	= Enum.GetValues (identifier);

		foreach (int value in identifierValues) {
			// Each enum value adds one more Channel component to the same GameObject, so four
			// values give four components side by side.
			var channelComponent	= go.AddComponent< Channel > ();
			var channel				= (Identifier)Enum.ToObject (identifier, value);
			channelMap.Add (channel, channelComponent);
		}
	}

	/*
	 *	Return a reference to a native sound channel component by its index.
	 */
	public static Channel GetChannel (Identifier channel) {
		// Throws KeyNotFoundException for a value outside the enum, since only declared Identifier
		// values are added.
		return channelMap[ channel ];
	}

	/*
	 *	Return the current volume of a channel
	 */
	public float GetVolume () {
		return volume;
	}

    // Keep track of volume modifiers
    private Dictionary< Object, float >	volumeModifiers	= new Dictionary< Object, float > ();
    // Keep track of each caller's running fade
    private Dictionary< Object, IEnumerator >	fades	= new Dictionary< Object, IEnumerator > ();

	/*
	 *	"Fades" the entirety of a channel's volume from its current
	 *	volume to a new volume over time via a coroutine.
	 */
	public Coroutine FadeVolume (Object caller, float toVolume, float duration) {
		// A new fade replaces the same caller's running one instead of both writing its modifier;
		// other callers' fades run on.
		IEnumerator running;
		if (fades.TryGetValue (caller, out running)) {
			StopCoroutine (running);
		}
		fades[ caller ]	= _FadeVolume (new FadeData (caller, toVolume, duration));
		return StartCoroutine (fades[ caller ]);
	}

	/*
	 *	Coroutine wrapper for performing volume fades by incrementing the volume modifier
	 *	over time.
	 */
	private IEnumerator _FadeVolume (FadeData fade) {
		// The fade starts from the channel's combined volume, not from this caller's own modifier,
		// so a caller whose modifier was higher than the minimum jumps down on the first frame.
		float	src		= volume;
		Timer	t		= new Timer (fade.duration, true);

		while (t) {
			AddVolumeModifier( fade.caller, Mathf.Lerp (src, fade.volume, t.progress) );
			yield return null;
		}

		// Writing the target after the loop guarantees the exact end value even when the last
		// frame's progress stopped short of 1.
		AddVolumeModifier (fade.caller, fade.volume);
	}

	/*
	 *	Add a volume modifier to a channel that modifies its
	 * 	ongoing playback volume.
	 */
	public void AddVolumeModifier (Object caller, float modifier) {
		// One modifier per caller object; a second call from the same caller replaces its value
		// rather than stacking.
		if (volumeModifiers.ContainsKey (caller)) {
			volumeModifiers[ caller ]	= modifier;
		} else {
			volumeModifiers.Add (caller, modifier);
		}

		AdjustChannelVolume ();
	}

	/*
	/ 	Remove a volume modifier from the channel.
	 */
	public bool RemoveVolumeModifier (Object caller) {
		bool removed	= volumeModifiers.Remove (caller);

		if (removed) {
			AdjustChannelVolume ();
		}

		return removed;
	}

	/*
	 *	Changes the current volume of the channel if there were any changes
	 * 	to the modifier stack.
	 */
	private void AdjustChannelVolume () {
		float	newVol;

		// With no modifiers the channel returns to full volume 1, so removing the last modifier
		// restores it.
		if (volumeModifiers.Count == 0) {
			newVol	= 1;
		} else {
			// The lowest modifier wins: callers at 0.8 and 0.3 give a channel volume of 0.3.
			newVol	= float.PositiveInfinity;

			foreach (KeyValuePair<Object,float> pair in volumeModifiers) {
				newVol	= Mathf.Min (pair.Value, newVol);
			}
		}

		// Listeners are called only on a real change, so repeated equal modifiers cost no
		// callbacks.
		if (volume != newVol) {
			volume	= newVol;
			NotifyVolumeChange (volume);
		}
	}

	/* 
	 *	'subscribe' to volume changes to the current, to update volumes
	 * 	of a looping sound, for instance (where changing volume per-frame
	 * 	would result in popping that we'd want to avoid).
	 */
	public bool SubscribeToVolumeChanges (Action<float> callback) {
		// Delegate equality means the same method on the same instance subscribes only once.
		bool subscribe	=  !volumeListeners.Contains (callback);

		if (subscribe) {
			volumeListeners.Add (callback);
		}

		return subscribe;
	}

	/*
	 *	Fortunately in C# we can do some goofy stuff
	 * 	like pass around a function pointer as a parameter
	 * 	that other classes can subscribe to instead of relying
	 * 	upon virtual interface functions like we'd have to do
	 * 	in something like Java.
	 */
	public bool UnsubscribeToVolumeChanges (Action<float> callback) {
		return volumeListeners.Remove (callback);
	}

	/*
	 *	Notify any subscribed entities of volume changes
	 */
	public void NotifyVolumeChange (float newVolume) {
		// We need to backwards count to delete NULL values
		for (int i=volumeListeners.Count-1; i>=0; i--) {
			Action<float>	method	= volumeListeners[ i ];
			
			// Clear the slot to prevent NULL reference errors
			if (method == null) {
				volumeListeners.RemoveAt (i);
				continue;
			}

			method (newVolume);
		}
	}
};
