using UnityEngine;
using System.Collections;

public class ParticleNudger : MonoBehaviour{
	
	// this size (sphere) nudges particles toward meters/second
	public PlayerSpeed nudger;
	public Transform nudgePos;
	public float nudgeRadius;
	public float velocityPerc;
	// how many particles to control at once
	public int particleCount;
	
	ParticleSystem.Particle[] particles; 	// The Particles
	public ParticleSystem    particleSys;  	// ParticleSystem

	
	// Use this for initialization
	public void StartNudging() {
		// Creates a new Particles with particleCount-amount of space in it
		particles = new ParticleSystem.Particle[particleCount]; 
		// Emitts particleCount amount of particles
		particleSys.Emit(particleCount); 
		// Starts the action
		StartCoroutine(DoNudge());
	}
	IEnumerator DoNudge() {
		// Runs until the object is destroyed; calling StartNudging again starts a second loop.
		while(true) {
			int count = particleSys.GetParticles(particles); //gets the particle
			for (int i = 0; i < count; i++) {
				// Only particles inside nudgeRadius get the push. It is added every frame, so
				// their velocity keeps growing while they stay inside.
				if (Vector3.Distance(particles[i].position, nudgePos.position) < nudgeRadius) {
					particles[i].velocity += nudger.velocity * velocityPerc;
				}
			}
			particleSys.SetParticles(particles, count);

			yield return null;
		}
	}
}
