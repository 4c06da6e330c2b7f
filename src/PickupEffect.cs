/*
 * Base type for what a pickup does to the RoadTraveller that caught it.
 */
using UnityEngine;

public abstract class PickupEffect : MonoBehaviour
{
    public abstract void OnPickup(RoadTraveller picker);
}
