/*
 * Each LateUpdate resets trans to the identity rotation, facing world forward with world up.
 */
using UnityEngine;

public class SetRotationToDefault : MonoBehaviour
{
    public Transform trans;
    
    void LateUpdate()
    {
        trans.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.up);
    }
}
