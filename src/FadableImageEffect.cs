/*
 * Base for image effects whose effectStrength can be faded over time by a coroutine that lerps
 * from the current value to a target.
 */
using UnityEngine;
using System.Collections;
using FadeInfo = AudioPlayer.FadeInfo;

[ExecuteInEditMode]
public abstract class FadableImageEffect : ImageEffectBase {

	public float effectStrength = 1f;

	public Coroutine FadeStrength(float targetStrength, float duration) {
		// Stopping by name first makes a new fade replace a running one, so two fades never write
		// effectStrength in the same frame.
		StopCoroutine("Fade");
		return StartCoroutine("Fade", new FadeInfo(targetStrength, duration));
	}

	private IEnumerator Fade(FadeInfo info) {
		Timer timer = new Timer(info.duration, true);
		float start = effectStrength;
		while(timer) {
			effectStrength = Mathf.Lerp(start, info.targetValue, timer.progress);
			yield return null;
		}
		// Snaps to the exact target after the timer ends, because the last frame inside the loop
		// may stop short of full progress.
		effectStrength = info.targetValue;
	}

}
