/*
 * Calls Impact once the target lies behind the projectile, that is when the heading to it dots
 * negatively with its forward.
 */
using UnityEngine;

public class DetonateWhenPastTarget : ProjectileComponent
{
	void Update()
	{
		if(target == null)
			return;
		
		Vector3 heading = (target.position - trans.position).normalized;
		
		float forwardDot = Vector3.Dot(heading, trans.forward);
		
		if(forwardDot < 0)
		{
			this.projectile.Impact();
		}
	}
}
