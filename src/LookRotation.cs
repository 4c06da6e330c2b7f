using UnityEngine;

// rotate toward rotation 
public class LookRotation : MonoBehaviour {
    public Transform lookAtTrans;
    Transform trans;

	// Use this for initialization
	void Start () {
        trans = transform;
	}
	
	// Update is called once per frame
    void Update()
    {
        // Aims one unit ahead of the target along its forward, so this object takes the target's
        // facing.
        trans.LookAt(lookAtTrans.position+lookAtTrans.forward, Vector3.up);
	}
}
