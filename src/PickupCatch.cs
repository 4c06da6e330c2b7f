/*
 * Handles a pickup that a RoadTraveller tries to take through TryPickup. If the pickup lies in
 * front of the picker's PickupTarget, it is marked caught and flies into that target over 0.2
 * seconds while shrinking to zero. It then runs the PickupEffect under it on the picker, plays
 * pickupSound and destroys itself. Awake moves it and its children onto the PowerUp layer and
 * enlarges it in the GameCanyon stage. The caught flag means only the first accepted touch counts.
 */
using System.Collections;
using UnityEngine;

public class PickupCatch : MonoBehaviour
{
    SphereCollider _sc;

    bool caught = false;
    Transform followTransform;
    float _dist;

    Vector3 _angle;
    Vector3 _fromScale;

    RoadTraveller picker;

	public AudioAsset pickupSound;

    Transform _trans;
    Transform trans { get { if (_trans == null) _trans = transform; return _trans; } }
    RoadTraveller _rt;
    void Awake()
    {
        _sc = collider as SphereCollider;

        gameObject.layer = LayerMask.NameToLayer("PowerUp");
        AssignLayerToChildren(LayerMask.NameToLayer("PowerUp"));

        if (GameStages.IsCurrentlyPlaying("GameCanyon")){
            // This sets an absolute scale of 2 on each axis, not a doubling of the authored scale.
            gameObject.transform.localScale = new Vector3(2f,2f,2f);
        }
    }
    void AssignLayerToChildren(int layer)
    {
        // This goes only two levels deep, so deeper descendants keep their own layer.
        foreach (Transform child in transform)
        {
            child.gameObject.layer = layer;
            foreach (Transform childinchild in child.transform)
            {
                childinchild.gameObject.layer = layer;
            }
        }
    }
	
	public void TryPickup(RoadTraveller picker){
        if (caught)
			return;
	
        this.picker = picker;

        // The picker must have a PickupTarget somewhere under it.
        followTransform = picker.GetComponentInChildren<PickupTarget>().target;

        Vector3 followDir = followTransform.forward;
        Vector3 myDir = (trans.position - followTransform.position).normalized;
		
        float dot = Vector3.Dot(followDir, myDir);

        // Only pickups within 60 degrees of the target's forward are caught; a dot of 0.5 is cos
        // 60. Otherwise it stays free, to be taken on a later touch.
        if (dot >= 0.5f)
        {
            caught = true;
            StartCoroutine("HomeIn");
        }
	}

    IEnumerator HomeIn()
    {
        // The distance and direction are taken once at the start, so they do not follow the target
        // as it moves.
        float dist = (followTransform.position - trans.position).magnitude;
        Vector3 angle = (followTransform.position - trans.position).normalized;

        float followTime = 0.2f;
        Timer timer = new Timer(followTime);

        Vector3 fromScale = trans.localScale;
       
        while (timer)
        {
            // The remaining distance shrinks linearly as the timer progresses, for example from
            // dist 10 to 7.5 at progress 0.25. That remaining part of the picker's forward is
            // projected onto the starting direction and added to a point 3 units ahead of the
            // target.
            float remaining = (1f - timer.progress) * dist;
            trans.position = followTransform.position + followTransform.forward * 3f + Vector3.Project((picker.transform.forward * remaining), angle);
            trans.localScale = Vector3.Lerp(fromScale, Vector3.zero, timer.progress);
            yield return null;
        }
        // This snaps to the exact end pose, because the last loop frame can stop short of full
        // progress.
        trans.position = followTransform.position + followTransform.forward * 3f;
        trans.localScale = Vector3.zero;

        // The effect and sound are done before Destroy, which takes effect at the end of the
        // frame.
        GetComponentInChildren<PickupEffect>().OnPickup(picker);
        AudioPlayer.Blast(pickupSound, transform.position); 
        Destroy(gameObject);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 0, 1, .25f);
        if (_sc)
        {
            Gizmos.DrawWireSphere(transform.position, _sc.radius);
        }
        if (followTransform)
        {
        }
    }
}
