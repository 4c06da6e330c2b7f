/*
 * Turns this object every LateUpdate to face the CameraSystem's main camera, which is found once
 * on start.
 */
using UnityEngine;

public class LookAtCam : MonoBehaviour {

	private Transform trans;
	private Transform camTrans;

	void Start() {
		trans = transform;

		Camera cam = Hierarchy.GetComponentWithTag<CameraControl>("CameraSystem").mainCamera;
		camTrans = cam.transform;
	}

	void LateUpdate() {
		trans.LookAt(camTrans.position);
	}
}
