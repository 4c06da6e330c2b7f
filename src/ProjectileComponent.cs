using UnityEngine;

/**
 * Handy base class for projectile modules that subscribe to the Projectile's
 * component events, based on Projectile.
 */

public abstract class ProjectileComponent : MonoBehaviour
{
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
	protected Projectile projectile
	{
		get
		{
			return _projectile = _projectile ?? GetComponentInChildren<Projectile>();
		}
	}
	
	protected Transform target;

	/// <summary>
	/// Subscribes in Awake so target assignment made right after Instantiate is not missed.
	/// </summary>
	private void Awake()
	{
		projectile.onTargetAssigned.Subscribe(OnTargetAcquired);
		HandleSubscriptions();
	}

	protected virtual void OnTargetAcquired(GameObject targetObject)
	{
		// Target is the "Target" limb, not the root object passed in.
		this.target = targetObject.GetComponentInChildren<LimbLookup>().GetLimb("Target");
	}

	/// <summary>
	/// Override point for extra event subscriptions. It is called once, from Awake.
	/// </summary>
	protected virtual void HandleSubscriptions()
	{

	}
}
