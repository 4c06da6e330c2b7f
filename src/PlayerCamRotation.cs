/*
 * Each frame it derives a roll value from the last horizontal input; full right input (1) gives
 * -15.
 */
using UnityEngine;

public class PlayerCamRotation : MonoBehaviour {

    public PlayerInput playerInput;

    public float rotationZ { get; private set; }
	
	void Update () {
        rotationZ = playerInput.lastInput.x * -15;
	}
}
