/*
 * Keeps this object's collider switched off until x-ray mode is running and the player is within
 * activationDistance, then switches it on for good. Awake finds the player-tagged RoadTraveller
 * and its x-ray mode and subscribes to the x-ray start and stop events, which only flip xRayBusy.
 * Update measures the distance each frame while xRayBusy is set. Once the collider is on, the
 * handlers are unsubscribed and the component disables itself.
 */
using UnityEngine;

public class EnableTriggerOnXRay : MonoBehaviour
{
    public float activationDistance = 600;

    Transform _trans;
    float sqrDist;

    bool xRayBusy = false;
    Transform playerTrans;
    XRayMode xRayMode;
    Collider _coll;

    Transform trans { get { if (_trans == null) _trans = transform; return _trans; } }
    Collider coll { get { if (_coll == null) _coll = collider; return _coll; } }

    void Awake()
    {
        RoadTraveller traveller = Hierarchy.GetComponentWithTag<RoadTraveller>("Player");
        GameObject playerGameObject = traveller.gameObject;
        playerTrans = playerGameObject.transform;
        xRayMode = traveller.xray;
        // Without x-ray mode on the player, the collider is left as authored and no events are
        // subscribed.
        if (xRayMode == null)
            return;
        
        collider.enabled = false;
         
        // The comparison uses squared lengths to avoid a square root: the default 600 becomes
        // 360000.
        sqrDist = activationDistance * activationDistance;

        GameEvents.instance.XRayActivated.Subscribe(OnXRayActivated);
        GameEvents.instance.XRayDeactivated.Subscribe(OnXRayDeactivated);

        // Woken while x-ray already runs, it checks each frame as if it had seen the event.
        xRayBusy = xRayMode.xraying;
        CheckActivation();
    }

  

    void Update()
    {
        if (!xRayBusy)
            return;

        CheckActivation();
    }

    private void CheckActivation()
    {
        if (!xRayMode.xraying)
            return;

        float sqrMagnitude = (trans.position - playerTrans.position).sqrMagnitude;
        // For example, at 500 units, 250000 <= 360000, so the collider turns on.
        coll.enabled = sqrMagnitude <= sqrDist;

		if(coll.enabled){
			GameEvents.instance.XRayActivated.Unsubscribe(OnXRayActivated);
			GameEvents.instance.XRayDeactivated.Unsubscribe(OnXRayDeactivated);
			enabled = false;
        }
    }

    void OnXRayActivated()
    {
        xRayBusy = true;
    }

    void OnXRayDeactivated()
    {
        xRayBusy = false;
    }
}
