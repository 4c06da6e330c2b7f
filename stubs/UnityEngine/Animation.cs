// Stand-in for the Unity 4 engine (UnityEngine): legacy Animation. Plain state only: which states
// play and with what weight; nothing is sampled or moved.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object { }

	public class AnimationState
	{
		public string name { get; internal set; }
		public bool enabled { get; set; }
		public float weight { get; set; }
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		// The default clip, played by Play().
		public AnimationClip clip { get; set; }

		public AnimationState this[string name] {
			get {
				AnimationState s;
				if (!states.TryGetValue(name, out s)) { states[name] = s = new AnimationState { name = name }; }
				return s;
			}
		}

		public bool IsPlaying(string name) { return this[name].enabled; }

		public bool Play()
		{
			return clip != null && Play(clip.name);
		}

		// Plays the state alone at full weight (the others stop).
		public bool Play(string animation)
		{
			CrossFade(animation);
			return true;
		}

		// The fade is instant in the stand-in: the state ends at full weight, the others stop.
		public void CrossFade(string animation, float fadeLength = 0.3f)
		{
			foreach (AnimationState s in states.Values) { s.enabled = false; s.weight = 0f; }
			this[animation].enabled = true;
			this[animation].weight = 1f;
		}

		// Plays the state alongside the others at the target weight (reached at once).
		public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
		{
			this[animation].enabled = true;
			this[animation].weight = targetWeight;
		}
	}
}
