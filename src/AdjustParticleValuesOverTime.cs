/*
 * Drives a particle system's start speed, size, lifetime and emission rate from start to end
 * values over adjustmentTime seconds. A coroutine started in Start updates them once per frame.
 * Speed, size and lifetime get a fresh random spread every frame, but emission rate does not.
 */
using System.Collections;
using UnityEngine;

public class AdjustParticleValuesOverTime : MonoBehaviour
{
	public float	adjustmentTime;

	public float	startSpeed;
	public float	endSpeed;
	public float	speedVariance;

	public float	startSize;
	public float	endSize;
	public float	sizeVariance;
	
	public float	startEmission;
	public float	endEmission;
	
	public float	startLife;
	public float	endLife;
	public float	lifeVariance;
	
	private ParticleSystem	sys;

	void Start()
	{
		sys = particleSystem;
		StartCoroutine(AdjustSpeed());
	}

	IEnumerator AdjustSpeed()
	{
		Timer t =  new Timer(adjustmentTime);
		while(t)
		{
			// speed
			float sp = Mathf.Lerp(startSpeed, endSpeed, t.progress);
			// Range(0, v) minus v/2 centres the spread on the lerped value: with sp 10 and
			// speedVariance 4 the result lies in 8..12.
			float spv = Random.Range(0,speedVariance);
			sys.startSpeed = sp - speedVariance/2 + spv;
			
			// size
			float sz = Mathf.Lerp(startSize, endSize, t.progress);
			float szv = Random.Range(0,sizeVariance);
			sys.startSize = sz - sizeVariance/2 + szv;
			
			// life
			float sl = Mathf.Lerp(startLife, endLife, t.progress);
			float slv = Random.Range(0,lifeVariance);
			sys.startLifetime = sl - lifeVariance/2 + slv;

			// emission rate
			sys.emissionRate = Mathf.Lerp(startEmission, endEmission, t.progress);
			
			yield return null;
		}
	}
}
