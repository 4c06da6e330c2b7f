using UnityEngine;


public class KeepFollowing : MonoBehaviour {

    /// <summary>
    /// This is the only field; Start and Update do nothing.
    /// </summary>
    public ParticleBeam particleBeam; 	// The Particle Beam the missile follows

	void Start () {
	}

    void Update () {
	}


}
