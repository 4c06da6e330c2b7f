// Stand-in for the Unity 4 engine (UnityEngine): Shuriken ParticleSystem. Plain state: playing or
// not, the start values, and the emitted particles (they are not simulated).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
		}

		List<Particle> particles = new List<Particle>();

		public bool isPlaying { get; private set; }
		public float startSpeed { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public float startLifetime { get; set; } = 5f;
		public float emissionRate { get; set; } = 10f;
		public Color startColor { get; set; } = Color.white;

		// Play and Stop take the child systems along, as Unity's do by default.
		public void Play()
		{
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) { p.isPlaying = true; }
		}

		public void Stop()
		{
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) { p.isPlaying = false; }
		}

		// New particles start at the system's position, moving forward at startSpeed.
		public void Emit(int count)
		{
			var list = new List<Particle>(particles);	// a new list, so a copied system keeps its own
			for (int i = 0; i < count; i++) {
				list.Add(new Particle { position = transform.position, velocity = transform.forward * startSpeed });
			}
			particles = list;
		}

		public int GetParticles(Particle[] buffer)
		{
			int n = Math.Min(buffer.Length, particles.Count);
			particles.CopyTo(0, buffer, 0, n);
			return n;
		}

		public void SetParticles(Particle[] buffer, int size)
		{
			particles = new List<Particle>(buffer).GetRange(0, size);
		}
	}
}
