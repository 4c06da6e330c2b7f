/*
 * Builds a VelocityTracker on the target point in Start and passes its velocity on, so velocity
 * can only be read once Start has run.
 */
using UnityEngine;

public class PlayerSpeed : MonoBehaviour {

    public Transform targetPoint;

    public VelocityTracker velocityTracker { get; private set; }

    public Vector3 velocity {
        get {
            return velocityTracker.velocity;
        }
    }

    void Start() {
        velocityTracker = new VelocityTracker(targetPoint);
    }
}
