/*
 * Adds a sine wobble to the camera's pitch while doShake is true: DoShake writes shakeMagnitude
 * each frame, GetPositionOffset adds it to the pitch, and EndShake ends the loop, which then
 * zeroes it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BoostShaker : AdditiveCameraScript
{
	private	const float addedAmplitude	= .5f;
	private	const float baseAmplitude		= .2f;
	private	const float speed			= 60.0f;

	private float shakeMagnitude;

	private bool doShake;
	private float shakeMultiplier = 1;

	private Timer boostTime;

	public Coroutine StartShake () { return StartShake(1.0f); }
	public Coroutine StartShake (float multiplier)
	{
		shakeMultiplier = multiplier;
		doShake = true;
		return StartCoroutine("DoShake");
	}

	public void EndShake ()
	{
		doShake = false;
	}

	private IEnumerator DoShake ()
	{
		boostTime = new Timer (3);

		while (doShake) {
			// At multiplier 1 the peak is .5 + .2 = .7 while boostTime's progress is 0, easing
			// toward .2 as progress nears 1.
			shakeMagnitude	= Mathf.Sin (Time.time * speed) * (addedAmplitude * shakeMultiplier * (1-boostTime.progress) + baseAmplitude * shakeMultiplier);
			yield return null;
		}

		shakeMagnitude	= 0f;
	}

	public override void GetPositionOffset (ref Vector3 offset, Vector3 fwd, Vector3 up, ref float roll, ref float pitch, ref float yaw) {
		// Adds to the pitch, so shakes from the other additive scripts combine with this one.
		pitch	= pitch + shakeMagnitude;
	}
}
