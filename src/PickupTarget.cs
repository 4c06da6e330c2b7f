/*
 * A component that holds one assignable Transform reference and nothing else.
 */
using UnityEngine;

public class PickupTarget : MonoBehaviour {
    public Transform target;
}
