/*
 * On impact, spawns an explosion, hides child renderers and disables colliders at once, then
 * destroys this object one second later.
 */
using UnityEngine;
using System.Collections;

public class ProjectileExplode : ProjectileComponent 
{
	public GameObject explosionPrefab;
	
	protected override void HandleSubscriptions ()
	{
		base.HandleSubscriptions ();
		projectile.onImpacted.Subscribe(Explode);
	}
	
	private void Explode()
	{
		Instantiate(explosionPrefab, trans.position, trans.rotation);
		this.StartCoroutine("LameWaitAndThenDestroy");
	}
	
	private IEnumerator LameWaitAndThenDestroy()
	{
		Timer timer = new Timer(1f);
		Renderer[] renderers = this.GetComponentsInChildren<Renderer>();
		Collider[] colliders = this.GetComponentsInChildren<Collider>();
		
		foreach(Renderer rend in renderers)
		{
			rend.enabled = false;
		}
		
		// Colliders are disabled so the hidden projectile cannot trigger another impact during the
		// wait.
		foreach(Collider col in colliders)
		{
			col.enabled = false;
		}

		while(timer)
			yield return null;
			
		Destroy(this.gameObject);
		
	}
}
