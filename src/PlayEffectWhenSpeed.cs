/*
 * Plays this object's particle system only while trav's forward speed is within speedLessThanMax
 * of BOOST_SPEED.
 */
using UnityEngine;

public class PlayEffectWhenSpeed : MonoBehaviour {

	public RoadTraveller trav;
	public float speedLessThanMax = 10;
	

	void Start () {
		particleSystem.Stop ();
	}
	
	// Update is called once per frame
	void Update () {
		// With the default of 10, any speed from BOOST_SPEED minus 10 upward counts.
		if (trav.forward_speed >= RoadTraveller.BOOST_SPEED - speedLessThanMax) {
			particleSystem.Play();
		} else {
			particleSystem.Stop ();
		}
	}
}
