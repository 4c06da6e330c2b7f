/*
 * Holds one camera script per layer, an optional incoming script, and the weight CameraControl
 * uses to blend layers. CrossFade waits for any running script crossfade, then fades the layer's
 * weight in or out or blends toward the new script through crossfadeFrac. HardCut applies a script
 * at once through ForceTo and bumps cuts so pending fades stop. CameraControl reads the result
 * each frame through GetPositionAndLookVector.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class CameraLayer
{
	private	CameraScript		current;
	private	CameraScript		crossFadeScript;
	public	float				weight;
	public	int					layerNumber;
	/// <summary>
	/// Blend factor from current toward crossFadeScript; at 0 only current is read.
	/// </summary>
	private	float				crossfadeFrac;
	/// <summary>
	/// CameraLayer is a plain serializable class, so its coroutines run on this MonoBehaviour.
	/// </summary>
	private	MonoBehaviour		coroutineRunner;
	public	bool				fading;
	// Counts hard cuts, so a fade that a cut interrupts stops instead of undoing the cut.
	private	int					cuts;

	public CameraLayer (MonoBehaviour	runner,
						int				number)
	{
		coroutineRunner		= runner;
		layerNumber			= number;
	}

	public Coroutine CrossFade (CameraScript	script,
								float	duration,
								EasingType easingType,
								bool useTimeScale)
	{
		return coroutineRunner.StartCoroutine (CrossFadeImpl (script, duration, easingType, useTimeScale));
	}

	private IEnumerator CrossFadeImpl (CameraScript script,
										float duration,
										EasingType easingType,
										bool useTimeScale) 
	{
		if (script) {
			// The incoming script starts moving at once, even while it waits behind a running
			// fade.
			script.StartMoving ();
		}		
		
		// Wait for any current fades to complete before playing this fade
		while (fading) {
			yield return null;
		}
		
		// If we're not currently blending with anyone, just fade in camera into existence
		if (current == null && script != null) {
			current			= script;
			yield return coroutineRunner.StartCoroutine (FadeLayer (1, duration, useTimeScale));
			
			// If no new camera is given, fade the whole layer out
		} else if (current != null && script == null) {
			yield return coroutineRunner.StartCoroutine (FadeLayer (0, duration, useTimeScale));
			
			// If not, just cross-fade with the one camera, and cut out the other
		} else {
			yield return coroutineRunner.StartCoroutine (CrossFadeScript (script, duration, easingType, useTimeScale));
		}
	}

	public Coroutine HardCut (CameraScript c) 
	{
		if (c) {
			c.StartMoving ();
		}

		cuts++;
		ForceTo (c);

		return null;
	}

	private void ForceTo (CameraScript c) {
		if (current) {
			current.StopMoving ();
		}
		
		if (crossFadeScript) {
			crossFadeScript.StopMoving ();
		}
		
		current			= c;
		crossfadeFrac	= 0;
		crossFadeScript	= null;
		fading			= false;
		// Weight 0 makes UpdateCamera skip the layer; any script gets the full weight of 1.
		weight			= c == null ? 0f : 1f;
	}
	
	private IEnumerator CrossFadeScript (CameraScript c, float duration, EasingType easingType, bool useTimeScale) {
		fading				= true;
		crossFadeScript		= c;
		
		var timer			= new Timer (duration, useTimeScale);
		// If HardCut runs before a later frame resumes, the counts differ and the fade ends
		// without calling ForceTo.
		var cut				= cuts;
		
		while (timer) {
			float easedValue = timer.progress; 
			switch (easingType) {
			case EasingType.none:
				easedValue = timer.progress;
				break;
			case EasingType.easeIn:
				easedValue = EasingFunction.easeIn.Ease (timer.progress);
				break;
			case EasingType.easeOut:
				easedValue = EasingFunction.easeOut.Ease (timer.progress);
				break;
			case EasingType.easeInOut:
				easedValue = EasingFunction.easeInOut.Ease (timer.progress);
				break;
			case EasingType.easeInOutMild:
				easedValue = EasingFunction.easeInOutMild.Ease (timer.progress);
				break;
			}
			crossfadeFrac = easedValue;
			yield return null;

			// A hard cut during the fade has already set the layer.
			if (cut != cuts) {
				yield break;
			}
		}
		
		// Cleared first because ForceTo stops any crossFadeScript, which here is c; ForceTo then
		// stops the old current and makes c current at weight 1 with crossfadeFrac 0.
		crossFadeScript			= null;
		
		ForceTo (c);
	}	
	
	private IEnumerator FadeLayer (float w, float duration, bool useTimeScale)
	{
		var from	= weight;
		var to		= w;
		var t		= new Timer (duration, useTimeScale);
		var cut		= cuts;

		while (t) {
			// Mathf.Lerp clamps progress to 0..1; from 0.25 to 1 at progress 0.5 gives 0.625.
			weight = Mathf.Lerp (from, to, t.progress);
			yield return null;

			if (cut != cuts) {
				yield break;
			}
		}

		weight		= w;

		// A layer faded fully out stops and drops its script.
		if (weight == 0f) {
			ForceTo (null);
		}
	}
	
	public void GetPositionAndLookVector (ref Vector3 pos, ref Vector3 fwd, ref Vector3 up, ref float fov)
	{		
		// With a null current the inputs pass back untouched, so the layer contributes the
		// camera's own state.
		if (crossfadeFrac == 0) 
		{
			if (current) {
				current.GetPositionAndLookVector (ref pos, ref fwd, ref up);
				current.GetFieldOfView (ref fov);
			}
			
		} else {			
			// Both sides start from the same inputs, so a missing crossFadeScript blends toward
			// the camera's own state.
			var pos2	= pos;
			var fwd2	= fwd;
			var up2		= up;
			var fov2	= fov;

			if (current) {	
				current.GetPositionAndLookVector (ref pos, ref fwd, ref up); 
				current.GetFieldOfView (ref fov);
			}
			
			if (crossFadeScript) {
				crossFadeScript.GetPositionAndLookVector (ref pos2, ref fwd2, ref up2);
				crossFadeScript.GetFieldOfView (ref fov2);
			}
			
			pos		= Vector3.Lerp (pos, pos2, crossfadeFrac);
			// Slerp turns the direction along an arc instead of cutting across it.
			fwd		= Vector3.Slerp (fwd, fwd2, crossfadeFrac);
			up		= Vector3.Slerp (up, up2, crossfadeFrac);
			fov		= Mathf.Lerp (fov, fov2, crossfadeFrac);
		}
	}
}
