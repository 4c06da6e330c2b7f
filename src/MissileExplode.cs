/*
 * On impact, spawns an explosion and detaches the trail so it outlives the missile. It stops the
 * trail's particle systems so they fade out rather than vanish, then destroys the projectile's
 * object.
 */
using UnityEngine;

public class MissileExplode : ProjectileComponent 
{
	public GameObject missileTrailFX;
	public GameObject explosionPrefab;
	
	protected override void HandleSubscriptions ()
	{
		base.HandleSubscriptions();
		projectile.onImpacted.Subscribe(Explode);
	}
	
	private void Explode()
	{
		Instantiate(explosionPrefab, trans.position, trans.rotation);
		missileTrailFX.transform.parent = null;
		ParticleSystem[] fxs = missileTrailFX.GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem fx in fxs)
			fx.Stop();

		Destroy(projectile.gameObject);
	}
}
