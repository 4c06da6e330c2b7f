using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class AdditiveCameraScript : MonoBehaviour {
	public abstract void GetPositionOffset(ref Vector3 offset, Vector3 fwd, Vector3 up, ref float roll, ref float pitch, ref float yaw);
}

public abstract class CameraScript : MonoBehaviour
{
	private	bool		_running;
	private	Transform	_trans;

	public bool playing {
		get {
			return _running;
		}
	}

	public Transform trans {
		get {
			if (_trans == null) {
				_trans	= transform;
			}

			return _trans;
		}
	}

	public abstract void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up);
	
	public virtual void GetFieldOfView(ref float fov)
	{
		fov = 60;
	}
	
	public void StartMoving()
	{
		_running = true;
		OnStartMoving();
	}
	
	public void StopMoving()
	{
		_running = false;
		OnStopMoving();
	}

	public virtual void OnStartMoving() {}
	public virtual void OnStopMoving() {}

	// Useful for debugging.
	void OnDrawGizmosSelected() {
		Gizmos.color = Color.cyan;
		Gizmos.DrawSphere (transform.position, .1f);
	}
}
/*
 *	Scene and game camera wrapper system to provide a
 * 	foundation for building many different kinds of
 * 	cameras by hooking in different cameras scripts.
 */
public class CameraControl : MonoBehaviour {
	public Camera mainCamera;
	private	Camera[]	allCameras;

	public CameraScript mainScript;
	public AdditiveCameraScript defaultAdditiveScript;

	// Individual camera layers to fade in/out and blend with
	// the above main camera script.
	public	List<CameraLayer>	layers		= new List<CameraLayer> (4);
	// We can warp to specific layers via this dictionary
	private	Dictionary<int,	CameraLayer>	layerIndex	= new Dictionary<int, CameraLayer> (4);

	private	List<AdditiveCameraScript>	additiveCameraScripts = new List<AdditiveCameraScript> (2);

	public	bool						updateAutomatically = true;

	/*
	 *	By default, pick the camera from the root, then pick up all the sub cameras
	 */ 
	void Awake () {
		if (mainCamera == null) {
			// Uses the camera component on this object when none is assigned; Awake needs one here
			// or the next line fails.
			mainCamera		= camera;
		}

		allCameras		= mainCamera.GetComponentsInChildren< Camera > ();
	}

	/*
	 *	Start smooth fading to an initial camera script over a certain amount of time
	 */
	private IEnumerator Start () {
		if (defaultAdditiveScript) {
			AddAdditiveCamera (defaultAdditiveScript);
		}

		if (mainScript) {
			HardCut (mainScript);
		}

		// Give everything time to get set up
		enabled		= false;
		yield return null;
		enabled		= true;
	}

	public void AddAdditiveCamera (AdditiveCameraScript c) {
		additiveCameraScripts.Add (c);
	}

	public void RemoveAdditiveCamera (AdditiveCameraScript c) {
		additiveCameraScripts.Remove (c);
	}



	/*
	 *	Cross-fade to a new camera script on the specified
	 * 	layer based on an identifier number (defaulting to 0
	 * 	for the main game camera in the simplified crossfade
	 * 	scripts).
	 */
	public Coroutine CrossFade (CameraScript script, float duration, int layer, EasingType easingType, bool useTimeScale) {
		CameraLayer cl		= null;

		if (! layerIndex.TryGetValue (layer, out cl)) {
			cl	= CreateLayer (layer);
		}

		return cl.CrossFade (script, duration, easingType, useTimeScale);
	}

	/* 
	 * 	Simplified version of the above call that uses the
	 * 	main layer and easing none.
	 */
	public Coroutine CrossFade (CameraScript script, float duration) {
		return CrossFade (script, duration, 0, EasingType.none, true);
	}

	/*
	 *	Simplified version of the first CrossFade call that uses
	 * 	easing type none
	 */
	public Coroutine CrossFade (CameraScript script, float duration, int layer) {
		return CrossFade (script, duration, layer, EasingType.none, true);
	}

	/*
	 *	Simplified version of the first CrossFade call that
	 * 	uses the default camera layer to crossfade between two
	 * 	camera scripts .
	 */
	public Coroutine CrossFade (CameraScript script, float duration, EasingType easingType) {
		return CrossFade (script, duration, 0, easingType, true);
	}

	/*
	 * 	Immediately changes the weight of a single camera layer
	 * 	or the main camera layer if none is chosen.
	 */
	public Coroutine HardCut (CameraScript script, int layer) {
		CameraLayer cl		= null;
		
		if (! layerIndex.TryGetValue (layer, out cl)) {
			cl	= CreateLayer (layer);
		}

		return cl.HardCut (script);
	}

	/*
	 * 	Simplified version of the above calls to force
	 * 	immediately to a camera script on the main layer (0).
	 */
	public Coroutine HardCut (CameraScript script) {
		return HardCut (script, 0);
	}

	private static int CompareCameraLayers (CameraLayer a, CameraLayer b) {
		// Sorts in descending order, so the highest layer number is blended first and takes weight
		// before lower ones.
		return b.layerNumber.CompareTo (a.layerNumber);
	}

	private CameraLayer CreateLayer (int i) {
		var cl	= new CameraLayer (this, i);

		layers.Add (cl);
		layerIndex.Add (i, cl);
		// The list is sorted again after each insertion so the blend order in UpdateCamera always
		// follows layer numbers.
		layers.Sort (CompareCameraLayers);
		return cl;
	}

	public void RemoveLayer (int i) {
		if (layerIndex.ContainsKey(i)) {
			var layer	= layerIndex[ i ];
			layerIndex.Remove (i);
			// The layer is dropped without stopping its scripts; any running fade coroutine keeps
			// changing the removed layer object.
			layers.Remove (layer);
		}
	}

	/*
	 *	Push the updated camera state for all fading camera scripts
	 * 	to the cameras each frame after each root element has updated.
	 *	This ensures that the camera never jitters.
	 */
	private void LateUpdate () {
		if (updateAutomatically) {
			UpdateCamera ();
		}
	}

	/*
	 *	For jitter-free pathing, the CameraControl script must be 
	 * 	both assigned a main camera AND updateAutomatically must be set
	 * 	to false in order to prevent the camera from updating first and
	 * 	then getting out of sync with the MonoBehaviour.
	 *
	 * 	Explicitly call UpdateCamera via your own scripts in that case.
	 */
	public void UpdateCamera () {
		var dstPos		= mainCamera.transform.position;
		var dstFwd		= mainCamera.transform.forward;
		var dstRight	= mainCamera.transform.right;
		var dstUp		= mainCamera.transform.up;
		var posSum		= Vector3.zero;
		var fwdSum		= Vector3.zero;
		var upSum		= Vector3.zero;
		var dstFov		= mainCamera.fieldOfView;
		var fovSum		= 0f;
		var weightSum	= 0f;

		for (int i=0; i<layers.Count; i++) {
			Vector3 layerPos	= dstPos;
			Vector3 layerFwd	= dstFwd;
			Vector3 layerUp		= dstUp;
			float	fov		= dstFov;

			// Clips the layer's weight to what is left under a total of 1. Example: layers at 0.7
			// and 0.6 give 0.7 and 0.3, and lower layers get nothing.
			float	weight	= Mathf.Clamp01 (layers[i].weight + Mathf.Min (1-(weightSum+layers[i].weight), 0));

			if (weight > 0) {
				weightSum	+= weight;
				layers[i].GetPositionAndLookVector (ref layerPos, ref layerFwd, ref layerUp, ref fov);
				posSum		+= layerPos * weight;
				fwdSum		+= layerFwd * weight;
				upSum		+= layerUp * weight;
				fovSum		+= fov * weight;	
			}

			// Once the weights reach 1 the remaining lower layers are skipped entirely and are not
			// queried.
			if (weightSum >= 1) {
				break;
			}
		}

		// Blend with the camera's own state where the layer weights don't add up to one; the sums
		// are already weighted, so the camera's own state fills the rest
		dstPos			= dstPos * (1 - weightSum) + posSum;
		dstFwd			= dstFwd * (1 - weightSum) + fwdSum;
		dstUp			= dstUp * (1 - weightSum) + upSum;
		dstFov			= dstFov * (1 - weightSum) + fovSum;

		Vector3 offset		= Vector3.zero;
		float	roll		= 0f;
		float	pitch		= 0f;
		float	yaw			= 0f;

		foreach (AdditiveCameraScript script in additiveCameraScripts) {
			script.GetPositionOffset (ref offset, dstFwd, dstUp, ref roll, ref pitch, ref yaw);
		}

		// The additive scripts' z offset is never applied, only the right and up axes.
		dstPos += offset.x * dstRight;
		dstPos += offset.y * dstUp;

		mainCamera.transform.position = dstPos;

		// A zero forward vector, for example from two opposite directions cancelling out, would
		// make LookRotation fail, so the previous rotation is kept.
		if (dstFwd.magnitude != 0) {
			mainCamera.transform.rotation = Quaternion.LookRotation (dstFwd, dstUp);
		}
		
		// Roll, pitch and yaw are added after the look rotation, so shakes rotate on top of the
		// blended direction rather than being blended into it.
		mainCamera.transform.localEulerAngles += Vector3.forward * roll;
		mainCamera.transform.localEulerAngles += Vector3.right * pitch;
		mainCamera.transform.localEulerAngles += Vector3.up * yaw;

		// Every child camera gets the same field of view so layered cameras stay matched.
		for (int i=0; i<allCameras.Length; i++) {
			allCameras[ i ].fieldOfView		= dstFov;
		}	
	}
}
