/*
 * Adds a brief pitch shake to the camera: Shake and SmoothShake start coroutines that write
 * shakeMagnitude each frame until their timer ends, then zero it, and GetPositionOffset adds the
 * value to the pitch that CameraControl gathers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraShaker : AdditiveCameraScript
{
	public	int		shocks			= 5;

	private	float	shakeMagnitude;

	public	const	float	shakeAmplitude	= 0.7f;
	public	const	float	shakeDuration	= 0.4f;

	public void Shake (float power) {
		Shake (power, shocks);
	}

	public void Shake (float power, int shocks) {
		Shake (power, shocks, shakeDuration);
	}

	public Coroutine Shake (float power, int shocks, float shakeDuration) {
		return StartCoroutine (ShakeImpl (power, shocks, shakeDuration));
	}

	public Coroutine SmoothShake (float power, int shocks, float shakeDuration) {
		return StartCoroutine (SmoothShakeImpl (power, shocks, shakeDuration));
	}

	private IEnumerator SmoothShakeImpl (float power, int shocks, float shakeDuration) {
		var timer			= new Timer (shakeDuration, true);

		while (timer) {
			// The envelope grows with progress, so this shake builds up, while ShakeImpl shrinks
			// by 1 - progress instead.
			shakeMagnitude	= shakeAmplitude * power * Mathf.Sin (timer.progress * shocks) * timer.progress;
			yield return null;
		}

		shakeMagnitude	= 0f;
	}

	private IEnumerator ShakeImpl (float power, int shocks, float shakeDuration) {
		var timer			= new Timer (shakeDuration, true);

		while (timer) {
			// Power scales the 0.7 amplitude, so power 2 gives a factor of 1.4 before the wave and
			// fade terms.
			shakeMagnitude	= shakeAmplitude * power * Math.SquareWave (timer.progress * shocks) * (1-timer.progress);
			yield return null;
		}

		shakeMagnitude	= 0f;
	}

	public override void GetPositionOffset (ref Vector3 offset, Vector3 fwd, Vector3 up, ref float roll, ref float pitch, ref float yaw) {
		pitch	= pitch + shakeMagnitude;
	}
}
