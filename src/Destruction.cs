/*
 * Pushes every Rigidbody under this object with a velocity-change explosion of radius 100, centred
 * ten units behind the given transform.
 */
using UnityEngine;

public class Destruction : MonoBehaviour
{
	public float		powerOfDestruction = 700f;

	public void Destruct(Transform t)
	{
		Rigidbody[] rs = GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody r in rs)
		{
			r.AddExplosionForce(powerOfDestruction, t.position - t.forward * 10f, 100.0f, -1, ForceMode.VelocityChange);
		}
	}
}
