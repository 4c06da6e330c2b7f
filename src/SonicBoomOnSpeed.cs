/*
 * Spawns fx once at fxPos, parented to it, each time trav's speed rises to within speedLessThanMax
 * of BOOST_SPEED. Dropping below resets speeding, so the next rise spawns another.
 */
using UnityEngine;

public class SonicBoomOnSpeed : MonoBehaviour {

	public RoadTraveller trav;
	
	public Transform fxPos;
	public GameObject fx;
	
	public bool speeding = false;
	public float speedLessThanMax = 10;
	
	void Update () {
		if (trav.forward_speed >= RoadTraveller.BOOST_SPEED - speedLessThanMax) {
			if(!speeding){
				GameObject newFx = Instantiate(fx, fxPos.position, fxPos.rotation) as GameObject;
				newFx.transform.parent = fxPos;
				speeding = true;
			}
		} else {
			speeding = false;
		}
	}
}
