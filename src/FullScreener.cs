/*
 * Toggles full-screen through FullScreen on each frame the F key goes down.
 */
using UnityEngine;

public class FullScreener : MonoBehaviour {
	
	void Update () {

		if ( Input.GetKeyDown(KeyCode.F) ) {

			FullScreen.ToggleFullScreen();

		}

	}
	
}
