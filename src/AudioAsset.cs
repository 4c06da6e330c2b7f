using UnityEngine;

/// <summary>
/// A sound with its playback settings and the channel whose volume it follows; AudioPlayer copies
/// these onto its AudioSource when it plays the asset.
/// </summary>
public class AudioAsset : ScriptableObject
{
	public AudioClip clip;
	public Channel.Identifier channelId = Channel.Identifier.SFX;

	public float desiredVolume = 1f;
	public float pitch = 1f;
	public int priority = 128;
	public float minDistance = 1f;
	public float maxDistance = 500f;
	public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
	public float spread = 0f;
	public float dopplerLevel = 1f;

	/// <summary>
	/// The runtime channel component for channelId (channels are created when the game runs).
	/// </summary>
	public Channel channel {
		get { return Channel.GetChannel(channelId); }
	}
}
