/*
 * Waits for the player's HeatVision, subscribes to it, and marks selection by swapping the outline
 * color texture on every material of this object's renderer.
 */
using UnityEngine;
using System.Collections;

public class HeatVisionTarget : MonoBehaviour {

	private const string COLORCODE = "_OutlineColorCode";

	private Transform _trans;
	public Transform trans {
		get {
			if ( _trans == null ) {
				_trans = transform;
			}
			return _trans;
		}
	}

	public Transform targetPosition;

	public Texture2D black;
	public Texture2D selected;

	Material[] _materials;
	private Material[] materials {
		get {
			if ( _materials == null ) {
				// renderer.materials returns this renderer's own material instances; caching keeps
				// later texture changes on the same array.
				_materials = renderer.materials;
			}
			return _materials;
		}
	}

	IEnumerator Start() {
		HeatVision heatVision = 
			Hierarchy.GetComponentWithTag<HeatVision>("Player");
		// Polls once per frame until the Player-tagged HeatVision can be found, since it may not
		// exist yet when this starts.
		while ( heatVision == null ) {
			heatVision = Hierarchy.GetComponentWithTag<HeatVision>("Player");
			yield return null;
		}
		heatVision.Subscribe(this);
		
		// Falls back to this object's own transform when no target point is assigned.
		if ( targetPosition == null ) {
			targetPosition = trans;
		}
	}

	public void Select() {
		SetMaterialTextures(selected);
	}

	public void Deselect() {
		SetMaterialTextures(black);
	}

	public void SetMaterialTextures(Texture2D tex) {
		foreach (var mat in materials) {
			mat.SetTexture(COLORCODE, tex);
		}
	}

}
