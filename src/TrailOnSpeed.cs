/*
 * Turns trail on while trav's forward speed is within speedLessThanMax of BOOST_SPEED, and off
 * otherwise.
 */
using UnityEngine;

public class TrailOnSpeed : MonoBehaviour {

	public RoadTraveller trav;
	public TrailRenderer trail;
	
	public bool speeding = false;
	public float speedLessThanMax = 10; 
	
	void Update () {
		if (trav.forward_speed >= RoadTraveller.BOOST_SPEED - speedLessThanMax) {
			// The trail is switched on only on the rise, but switched off on every slow frame.
			if(!speeding){
				trail.enabled = true;
				speeding = true;
			}
		} else {
			trail.enabled = false;
			speeding = false;
		}
	}
}
