/*
 * Moves the object of any collider entering this trigger to teleportPosition, with no layer or tag
 * check.
 */
using UnityEngine;

public class TeleportCarOnTriggerEnter : MonoBehaviour {

	public Transform teleportPosition;
	
	void OnTriggerEnter(Collider other){
		other.gameObject.transform.position = teleportPosition.position;
	}
}
