/*
 * Breaks the parent object when a collider on a layer in msk enters this trigger. It spawns the
 * replacement prefab at the parent's position, rotation and scale, makes that copy's Destruction
 * blow apart away from the entering transform, and hides every renderer under the parent.
 * DestroyAgressively does the same and also destroys the parent.
 */
using UnityEngine;

public class ReplaceWithBrokenPrefabOnTriggerEnter : MonoBehaviour {
	public LayerMask msk;
	public GameObject replacement;
	
	/// <summary>
	/// This power is given to every replacement copy's Destruction before Destruct runs.
	/// </summary>
	float destructionPower = 15000;
	void BreakAndHide(Transform triggerTransform){
		
		Transform parent = transform.parent;
		
		// The copy is placed from the parent, not from this trigger object.
		GameObject go = Instantiate(replacement, parent.position, parent.rotation) as GameObject;
		go.transform.localScale = parent.localScale;
		
		Destruction destruction = go.GetComponent<Destruction>();
		destruction.powerOfDestruction = destructionPower;
		destruction.Destruct(triggerTransform.transform);
		
		Renderer[] renderers = parent.gameObject.GetComponentsInChildren<Renderer>(); 
		
		foreach(Renderer r in renderers){
			r.enabled = false;	
		}
	}
	
	/// <summary>
	/// Unlike the trigger path, this neither checks nor clears enabled.
	/// </summary>
	public void DestroyAgressively(Transform triggerTransform){
		BreakAndHide(triggerTransform);
        Destroy(transform.parent.gameObject);
	}
	
	void OnTriggerEnter(Collider c){
		// Only layers set in msk break the prop, and only once: a later entry spawns no other
		// broken copy.
		if(enabled && (msk.value & (1 << c.gameObject.layer)) > 0){
            // The layer test works like this: layer 8 gives bit 256, and the test passes only if
            // msk has that bit set.
            BreakAndHide(c.transform);
            enabled = false;
		}
	}
}
