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
	
	/// <summary>
	/// Hides and disables collision at once, then keeps the object alive for 1 s before destroying
	/// it, so coroutines and effects on it can finish.
	/// </summary>
	private IEnumerator LameWaitAndThenDestroy()
	{
		Timer timer = new Timer(1f);
		Renderer[] rennies = this.GetComponentsInChildren<Renderer>();
		Collider[] collies = this.GetComponentsInChildren<Collider>();
		
		foreach(Renderer rennie in rennies)
		{
			rennie.enabled = false;
		}
		
		foreach(Collider collie in collies)
		{
			collie.enabled = false;
		}

		while(timer)
			yield return null;
			
		// Destroys only this component's own object, not necessarily the Projectile's.
		Destroy(this.gameObject);
		
	}
}
