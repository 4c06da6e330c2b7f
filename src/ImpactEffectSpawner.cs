/*
 * Spawns effects for impacts, building passes, explosions and exits at impactEffectLocation. The
 * four impact methods share prevTime, so at most one of them spawns per minInterval. Moving
 * effects get a SimpleMoveForward speed scaled from the traveller's forward speed so they keep
 * pace, and a building impact starts a loop of random explosions that runs until an exit method
 * stops it.
 */
using UnityEngine;
using System.Collections;

public class ImpactEffectSpawner : MonoBehaviour {

	public GameObject effect;
	public GameObject impactExplosionFX;
	public GameObject exitBuildingFX;
	public GameObject impactBuildingFX;
	public GameObject impactSteel;
	public GameObject insideEffect;
	public GameObject explosionFX;
	public GameObject buildingExplosion;
	public GameObject smokeTrail;

	public RoadTraveller traveller;
	public Transform impactEffectLocation;

	/// <summary>
	/// Interior particle effect spawned once and parented, played on impacts and stopped on exits.
	/// </summary>
	ParticleSystem insideFX;
	float prevTime;
	/// <summary>
	/// Cooldown in seconds shared by all four impact methods.
	/// </summary>
	float minInterval = 1f;

	void Start() {
		insideFX = SpawnParentedEffect(insideEffect).GetComponentInChildren<ParticleSystem>();
		insideFX.Stop();
	}

	GameObject SpawnParentedEffect(GameObject fx) {
		GameObject go = Instantiate(fx, impactEffectLocation.position, impactEffectLocation.rotation) as GameObject;
		go.transform.parent = impactEffectLocation;
		return go;
	}

	/// <summary>
	/// Left unparented and carried only by its SimpleMoveForward, which the prefab must have;
	/// speedPercentage 0.75 at forward speed 20 gives speed 15.
	/// </summary>
	GameObject SpawnMovingEffect(GameObject fx, float speedPercentage) {
		GameObject go = Instantiate(fx, impactEffectLocation.position, impactEffectLocation.rotation) as GameObject;
		go.GetComponent<SimpleMoveForward>().speed = traveller.forward_speed * speedPercentage;
		return go;
	}

	public void SpawnImpact(Transform buildingCenter) {
		// An impact at 10.0 s followed by one at 10.6 s spawns only the first, since 0.6 is below
		// minInterval; prevTime starts at 0, so calls before Time.time reaches 1 are skipped.
		if (Time.time - prevTime >= minInterval) {
			insideFX.Play();
			SpawnParentedEffect(effect);
			prevTime = Time.time;
		}
	}

	public void SpawnSteelImpact(Transform buildingCenter) {
		if (Time.time - prevTime >= minInterval) {
			SpawnParentedEffect(impactSteel);
			prevTime = Time.time;
		}
	}

	public void SpawnBuildingImpact(Transform buildingCenter) {
		if (Time.time - prevTime >= minInterval) {
			SpawnParentedEffect(impactBuildingFX);
			insideFX.Play();
			// Stopping first makes a repeated building impact restart the explosion loop instead
			// of running a second one.
			StopCoroutine("DoRandomExplosions");
			StartCoroutine("DoRandomExplosions");
			prevTime = Time.time;
		}
	}

	public void SpawnImpactExplosion(Transform buildingCenter) {
		if (Time.time - prevTime >= minInterval) {
			SpawnMovingEffect(impactExplosionFX, 0.75f);
			insideFX.Play();
			prevTime = Time.time;
		}
	}

	private IEnumerator DoRandomExplosions() {
		while (true) {
			// Waits a random 0.05 to 0.5 s, then places an explosion 2 units ahead within a unit
			// sphere, moving at two thirds of the traveller speed.
			yield return new WaitForSeconds(Random.Range(0.05f, 0.5f));
			GameObject go = Instantiate(buildingExplosion, 
				impactEffectLocation.position + impactEffectLocation.forward * 2f + Random.insideUnitSphere, 
				transform.rotation) as GameObject;
			go.GetComponent<SimpleMoveForward>().speed = traveller.forward_speed / 1.5f;
		}
	}

	public void SpawnExplosion(Transform missilePos) {
		GameObject explosion = Instantiate(explosionFX, 
			impactEffectLocation.position + impactEffectLocation.forward * 5f, 
			transform.rotation) as GameObject;
		// Explosions ignore the shared cooldown and are spawned on every call.
		explosion.GetComponent<SimpleMoveForward>().speed = traveller.forward_speed * 0.85f;

		GameObject smoke = Instantiate(smokeTrail, 
			transform.position + impactEffectLocation.forward * 1f + Vector3.up / 2f, 
			Quaternion.LookRotation(-impactEffectLocation.forward)) as GameObject;
		// The smoke trail faces backward and stays attached to this object.
		smoke.transform.parent = transform;
	}

	public void SpawnExit(Transform buildingCenter) {
		// Exits stop the interior effect and the explosion loop, leave a moving effect behind, and
		// neither check nor update prevTime.
		insideFX.Stop();
		StopCoroutine("DoRandomExplosions");
		SpawnMovingEffect(effect, 1f);
	}

	public void SpawnBuildingExit(Transform buildingCenter) {
		insideFX.Stop();
		StopCoroutine("DoRandomExplosions");
		SpawnMovingEffect(exitBuildingFX, 0.75f);
	}
}
