using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MoveWhenVisible : MonoBehaviour{

	private Transform _trans;
	private Transform trans {
		get {
			if ( _trans == null ) {
				_trans = transform;
			}
			return _trans;
		}
	}
	
	public enum Axis {
		X,
		Z
	}

	[SerializeField]
	public Axis axis;
	[SerializeField]
	public bool alwaysVisible;
	[SerializeField]
	public float speed = 10f;
	[SerializeField]
	public float range = 100f;

	Transform _camTrans;
	Transform camTrans {
		get {
			if (_camTrans == null) {
				_camTrans = GameObject.FindGameObjectWithTag("CameraSystem").GetComponentInChildren<Camera>().transform;
			}
			return _camTrans;
		}
	}


	void Awake() {
		if ( alwaysVisible ) {
			StartCoroutine("Move");
		}
	}

	void OnBecameVisible() {
		if ( !alwaysVisible ) {
			StartCoroutine("Move");
		}
	}

	private IEnumerator Move() {
		while (true) {
			if ( Vector3.SqrMagnitude(camTrans.position - trans.position) < range * range) {
				trans.position += (axis == Axis.Z ? trans.forward : trans.right) * speed * Time.deltaTime;
			}
			yield return null;
		}
	}


	void OnBecameInvisible() {
		if ( !alwaysVisible ) {
			StopCoroutine("Move");
		}	
	}

	#if UNITY_EDITOR
	void OnDrawGizmosSelected() {
		Gizmos.color = new Color(0, 1, 0, 0.5f);
		Gizmos.DrawSphere(trans.position, range);
	}
	#endif

}
