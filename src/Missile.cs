using UnityEngine;
using System.Collections;

/// <summary>
/// Projectile that steers toward the predicted intercept point and detonates once the target is
/// facing away from it.
/// </summary>
public class Missile : Projectile
{
	public GameObject missileTrailFX;
	public GameObject missileExplodeFX;
	
	private bool lockedOn = true;
	public float maxRotation = 180f;

	public AudioAsset floatAudio;
	public AudioPlayer	missilePlayer;

	protected override void OnLaunch()
	{
		missilePlayer.PlayAsset(floatAudio);
	}
	
	protected override void Move()
	{
		Vector3 heading = Vector3.zero;
		// Without a target (none assigned, or it is gone) the missile flies straight on.
		if (target != null)
		{
			if (lockedOn)
			{
				// Passes zero shooter velocity, so the intercept assumes the missile flies at
				// projectileSpeed from here.
				Vector3 interceptPoint = Math.FirstOrderIntercept(this.trans.position, Vector3.zero, this.projectileSpeed, this.target.position, this.targetVelocityTracker.velocity);
				heading = interceptPoint - this.trans.position;
				
				Vector3 headingNormalized = heading.normalized;
				
				// Mathf.Deg2Rad converts degrees to radians, so it turns at most maxRotation
				// degrees per second.
				trans.forward = Vector3.RotateTowards(trans.forward, headingNormalized,Mathf.Deg2Rad * maxRotation*Time.deltaTime,0);
			}
			heading = target.position - trans.position;

			//If facing away from target, detonate.
			if (Vector3.Dot(target.forward, heading.normalized) >= 0)
			{
				GameObject.Instantiate(missileExplodeFX, this.trans.position, this.trans.rotation);
				Impact();
			}
		}
		
		base.Move();
	}

	public override void Impact ()
	{
		// Unparented so the trail particles outlive the missile and can fade out after Stop.
		missileTrailFX.transform.parent = null;
		ParticleSystem[] fxs = missileTrailFX.GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem fx in fxs)
			fx.Stop();
		
		base.Impact ();
	}
	
	private IEnumerator FreeFlight()
	{
		Timer timer = new Timer(1f);
		while(timer)
			yield return null;
		
		lockedOn = true;
		
	}
}
