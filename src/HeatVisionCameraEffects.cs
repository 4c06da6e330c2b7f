/*
 * Switches heat vision by setting two lists of behaviours to opposite enabled states and, while
 * on, pulsing the vignette strength every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HeatVisionCameraEffects : MonoBehaviour {

	public MappedVignetting heatVisionVignette;

	public List<MonoBehaviour> enableWhenActivated = new List<MonoBehaviour>();
	public List<MonoBehaviour> disableWhenActivated = new List<MonoBehaviour>();
	
	public float minVignetteStrength = .3f;
	public float maxVignetteStrength = 1f;
	public float vignettePhase = 4f;

	public void EnableHeatVision() {
		ToggleEffects(true);
		// Disable stops Pulse by name, so the vignette keeps its last strength once heat vision is
		// off.
		StartCoroutine("Pulse");
	}

	public void DisableHeatVision() {
		ToggleEffects(false);
		StopCoroutine("Pulse");
	}

	private void ToggleEffects(bool on) {
		foreach (var item in disableWhenActivated) {
			item.enabled = !on;
		}
		
		foreach (var item in enableWhenActivated) {
			item.enabled = on;
		}
	}


	private IEnumerator Pulse() {
		while (true) {
			// The absolute sine swings from 0 to 1 and back, so strength moves between min and
			// max; with phase 4 one cycle takes pi/4, about 0.79 seconds.
			float str = Mathf.Abs(Mathf.Sin(Time.timeSinceLevelLoad * vignettePhase));
			heatVisionVignette.effectStrength = Mathf.Lerp(minVignetteStrength, maxVignetteStrength, str);
			yield return null;
		}
	}

}
