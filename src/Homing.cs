/*
 * Steers a projectile toward the player after a delay. When its Projectile gets a target, it finds
 * the target limb and the player's velocity tracker, waits activateAfter seconds, then each frame
 * turns forward toward a first-order intercept point by at most maxRotation degrees per second. It
 * only rotates; Projectile does the moving.
 */
using UnityEngine;
using System.Collections;

public class Homing : MonoBehaviour 
{
	public float activateAfter = 1;

	private Transform _trans;
	protected Transform trans
	{
		get
		{
			if (_trans == null)
			{
				_trans = transform;
			}
			return _trans;
		}
	}

	private Projectile _projectile;
	private Projectile projectile
	{
		get
		{
			return _projectile = _projectile ?? GetComponentInChildren<Projectile>();
		}
	}

	private bool lockedOn;

	private Transform target;
	private VelocityTracker targetVelocityTracker;

	public float maxRotation = 40f;

	private void Awake()
	{
		// Subscribed in Awake because AssignTarget is called straight after Instantiate, before
		// Start would run.
		projectile.onTargetAssigned.Subscribe(OnTargetAssigned);
	}

	private void OnTargetAssigned(GameObject targetObject)
	{
		this.target = targetObject.GetComponentInChildren<LimbLookup>().GetLimb("Target");
		this.targetVelocityTracker = targetObject.GetComponentInChildren<PlayerSpeed>().velocityTracker;
		StartCoroutine("WaitAndActivate");
	}

	private	IEnumerator WaitAndActivate()
	{
		yield return new WaitForSeconds(this.activateAfter);
		lockedOn = true;
	}
	
	private void Update()
	{
		if (!lockedOn) return;


		Vector3 heading = Vector3.zero;
		if (target != null)
		{
			if (lockedOn)
			{
				// Passes zero as the projectile's own velocity and projectileSpeed as its speed,
				// aiming where the moving target will be met.
				Vector3 interceptPoint = Math.FirstOrderIntercept(transform.position, Vector3.zero, projectile.projectileSpeed, this.target.position, this.targetVelocityTracker.velocity);
				heading = interceptPoint - trans.position;

				Vector3 headingNormalized = heading.normalized;
				
				// Mathf.Deg2Rad converts degrees to radians: at most maxRotation degrees of turn
				// per second.
				trans.forward = Vector3.RotateTowards(trans.forward, headingNormalized,Mathf.Deg2Rad * maxRotation*Time.deltaTime,0);
			}
		}
	}
}
