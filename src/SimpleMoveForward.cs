/*
 * Moves the object along its own forward at speed units per second, scaled by frame time.
 */
using UnityEngine;

public class SimpleMoveForward : MonoBehaviour {
	public float speed;
	private Transform trans;
	
	void Start(){
		trans = transform;
	}
	
	void Update(){
		trans.position +=  speed * trans.forward * Time.deltaTime;
	}
}
