using System.Collections;
using UnityEngine;

/// <summary>
/// Measures a transform's velocity from its movement each frame, so scripted moves (lerps, paths)
/// have a velocity too. Sampling runs by itself until the transform is destroyed.
/// </summary>
public class VelocityTracker
{
	private const float SMOOTHING = 10f;

	private readonly Transform target;
	private readonly bool smooth;

	/// <summary>
	/// World velocity in units per (scaled) second; zero until the second sampled frame.
	/// </summary>
	public Vector3 velocity { get; private set; }

	public VelocityTracker(Transform target) : this(target, false) {}

	/// <summary>
	/// With smooth the velocity eases toward each new sample instead of jumping to it, which
	/// steadies values that feed visuals (ChopperBank's banking).
	/// </summary>
	public VelocityTracker(Transform target, bool smooth)
	{
		this.target = target;
		this.smooth = smooth;
		Coroutines.Run(Sample());
	}

	private IEnumerator Sample()
	{
		Vector3 last = target.position;
		while (true) {
			yield return null;
			if (target == null) {
				yield break;
			}
			Vector3 pos = target.position;
			float dt = Time.deltaTime;
			// A paused frame (time scale 0) moves nothing and keeps the last velocity.
			if (dt > 0f) {
				Vector3 sample = (pos - last) / dt;
				velocity = smooth ? Vector3.Lerp(velocity, sample, SMOOTHING * dt) : sample;
			}
			last = pos;
		}
	}
}
