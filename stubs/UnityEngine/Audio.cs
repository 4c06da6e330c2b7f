// Stand-in for the Unity 4 engine (UnityEngine): audio. Plain state, no sound; a source plays for
// its clip's length in game time (Time.time) unless it loops.
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

	public class AudioClip : Object
	{
		public float length { get; private set; }

		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	public class AudioSource : Behaviour
	{
		bool playing;
		float startTime;	// Time.time at which playback would have begun from 0
		float pausedAt = -1f;	// seconds into the clip when paused, -1 when not paused

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public int priority { get; set; } = 128;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
		public float spread { get; set; }
		public float dopplerLevel { get; set; } = 1f;

		public bool isPlaying {
			get { return playing && clip != null && (loop || Time.time - startTime < clip.length); }
		}

		// Seconds into the clip.
		public float time { get { return pausedAt >= 0f ? pausedAt : isPlaying ? Time.time - startTime : 0f; } }

		// Starts the clip from its beginning, or resumes it after Pause.
		public void Play()
		{
			startTime = Time.time - (pausedAt > 0f ? pausedAt : 0f);
			pausedAt = -1f;
			playing = true;
		}

		public void Pause()
		{
			if (isPlaying) { pausedAt = Time.time - startTime; }
			playing = false;
		}

		public void Stop()
		{
			playing = false;
			pausedAt = -1f;
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency { get; set; } = 5000f;
		public float lowpassResonaceQ { get; set; } = 1f;
	}
}
