/*
 * Toggles between a fixed 950x500 window and a full-screen size picked from Screen.resolutions on
 * first use, logging the list, with the switch run as a coroutine through Coroutines.Run.
 */
using UnityEngine;
using System.Text;
using System.Collections;

public static class FullScreen {

	static Resolution[] resolutions;
	static Resolution nativeResolution;
	static Resolution fullScreenResolution;
	static Resolution maxResolution;
	static Resolution windowedResolution;

	private static void GetResolutions() {
		resolutions = Screen.resolutions;
		
		// The last entry is taken as native and as the size limit; an empty resolutions array
		// throws here.
		nativeResolution = resolutions[resolutions.Length-1];
		maxResolution = nativeResolution;
		windowedResolution = new Resolution();
		windowedResolution.width = 950;
		windowedResolution.height = 500;
		
		var sb = new StringBuilder("Resolutions acquired:\n");
		for (var i = 0; i < resolutions.Length; i++) {
			var r = resolutions[i];
			sb.Append("Resolution[").Append(i).Append("] = (").Append(r.width).Append("x").Append(r.height).Append(")\n");
			
			// The limit is the last entry, so every entry no larger in both sizes qualifies and
			// the last qualifying one wins; with 800x600 then 1920x1080, the result is 1920x1080.
			if (r.width <= maxResolution.width && r.height <= maxResolution.height) {
				fullScreenResolution = r;
			}
		}
		
		sb.Append("FullScreen Resolution = (").Append(fullScreenResolution.width).Append("x").Append(fullScreenResolution.height).Append(")");
		
		Debug.Log(sb.ToString());
	}

	public static Coroutine ToggleFullScreen() {

		// Resolutions are read once and cached, so later toggles reuse the same choice.
		if(resolutions == null) { GetResolutions(); }

		return Coroutines.Run(ToggleFullscreenImpl());		
	}


	
	private static IEnumerator ToggleFullscreenImpl() {

		// The current mode decides the direction: windowed goes to the cached full-screen size,
		// full-screen goes back to 950x500.
		if (Screen.fullScreen) {
			Screen.SetResolution(windowedResolution.width, windowedResolution.height, false);
		} else {
			Screen.SetResolution(fullScreenResolution.width, fullScreenResolution.height, true);
		}
		yield return null;
	}


}
