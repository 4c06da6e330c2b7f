/*
 * Base projectile that flies forward at projectileSpeed each frame and impacts on touching a
 * Player-tagged collider or after five seconds. Its events let attached modules react to target
 * assignment and impact, and subclasses override Move and OnLaunch.
 */
using UnityEngine;
using System.Collections;

public class Projectile : MonoBehaviour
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

	/// <summary>
	/// Null until AssignTarget sets it; subclasses steer only while it is set.
	/// </summary>
	protected Transform target;
	protected VelocityTracker targetVelocityTracker;
	
	public float projectileSpeed = 200;

	public EventInfo                 onLaunched         = new EventInfo();
	public EventInfo<GameObject>     onTargetAssigned   = new EventInfo<GameObject>();
	public EventInfo                 onImpacted         = new EventInfo();

	//called by whoever instatiates this, before instantiated object's Start()
	public void AssignTarget(GameObject target)
	{
		// Aims at the "Target" limb and tracks the player's velocity for the intercept; modules
		// subscribed in Awake (during Instantiate) receive the event.
		this.target = target.GetComponentInChildren<LimbLookup>().GetLimb("Target");
		targetVelocityTracker = target.GetComponentInChildren<PlayerSpeed>().velocityTracker;
		onTargetAssigned.Invoke(target);
	}
	
	protected void Start()
	{
		OnLaunch();
		this.StartCoroutine("MoveForward");
		this.StartCoroutine("WaitAndDie");
	}
	
	/// <summary>
	/// Lifetime cap: Impact fires after 5 s even if nothing was hit.
	/// </summary>
	private IEnumerator WaitAndDie()
	{
		Timer timer = new Timer(5f);
		while(timer)
			yield return null;
		
		Impact();
	}
	
	/// <summary>
	/// Calls Move once per frame until the object is destroyed or its coroutines are stopped.
	/// </summary>
	private IEnumerator MoveForward()
	{
		while(true)
		{
			Move();
			yield return null;
		}
	}
	
	protected virtual void Move()
	{
		trans.position += trans.forward*projectileSpeed*Time.deltaTime;
	}
	
	/// <summary>
	/// Raising onImpacted is the whole effect here; destroying or hiding the projectile is left to
	/// subscribers such as MissileExplode or ProjectileExplode.
	/// </summary>
	public virtual void Impact()
	{	
		onImpacted.Invoke();
	}
	
	protected virtual void OnLaunch()
	{

	}
	
	private void OnTriggerEnter(Collider other)
	{
		// Only colliders tagged Player cause an impact; other triggers are ignored.
		if(other.tag == "Player")
		{
			Impact();
		}
	}
}
