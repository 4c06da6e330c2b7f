using System.Collections;
using UnityEngine;

/// <summary>
/// Countdown value: true while running, so `while (t) yield return null;` waits it out.
/// The default value has no duration and counts as expired.
/// </summary>
public struct Timer
{
	private readonly float _start;
	private readonly float _duration;
	private readonly bool _realTime;

	public Timer(float duration) : this(duration, false) {}

	/// <summary>
	/// With realTime the timer runs on the real clock, untouched by Time.timeScale: Chopper ramps
	/// the time scale up from 0 with such a timer, and CamSwitcher blends with one at 2% speed.
	/// </summary>
	public Timer(float duration, bool realTime)
	{
		_realTime = realTime;
		_duration = duration;
		_start = Now(realTime);
	}

	public float duration { get { return _duration; } }

	/// <summary>
	/// 0 at the start, 1 once the duration has passed (and always 1 for zero or negative durations).
	/// </summary>
	public float progress {
		get {
			if (_duration <= 0f) {
				return 1f;
			}
			return Mathf.Clamp01((Now(_realTime) - _start) / _duration);
		}
	}

	public bool expired { get { return progress >= 1f; } }

	/// <summary>
	/// A coroutine that ends when the timer expires.
	/// </summary>
	public Coroutine Wait()
	{
		return Coroutines.Run(WaitFor(this));
	}

	private static IEnumerator WaitFor(Timer t)
	{
		while (t) {
			yield return null;
		}
	}

	public static implicit operator bool(Timer t)
	{
		return !t.expired;
	}

	private static float Now(bool realTime)
	{
		return realTime ? Time.realtimeSinceStartup : Time.time;
	}
}
