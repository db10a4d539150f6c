/*
 * Inspector aid that shows the live status of every particle system on this object and its
 * descendants. Start walks the hierarchy depth-first, collecting each system and wrapping it in a
 * Data entry, which replaces any inspector value of particlesData. Every frame, each entry then
 * copies its system's play state, particle count and alive flags into public fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleTest : MonoBehaviour {

	private List<ParticleSystem> _particles = new List<ParticleSystem>();
	public Data[] particlesData;

	[System.Serializable]
	public class Data {
		public string name;
		public State state;
		public int count;

        public bool isAlive;
        public bool isAliveWithChildren;

		private ParticleSystem _particle;
		
		public Data(ParticleSystem particle) {
			_particle = particle;
			name = particle.name;
		}

		public void Update() {
			// The first matching check wins, so a playing system is reported as Playing even if
			// another flag is also set.
			if (_particle.isPlaying) {
				state = State.Playing;
			} else if (_particle.isPaused) {
				state = State.Paused;
			} else if (_particle.isStopped) {
				state = State.Stopped;
			} else {
				state = State.Unknown;
			}

			count = _particle.particleCount;
            // IsAlive(false) checks this system alone, while IsAlive(true) also counts its child
            // systems.
            isAlive = _particle.IsAlive(false);
            isAliveWithChildren = _particle.IsAlive(true);
		}
	}
	public enum State {
		Unknown,
		Playing,
		Paused,
		Stopped,
	}

	private void Start() {
		CheckParticle(transform);

		particlesData = new Data[_particles.Count];
		for (int i = 0; i < particlesData.Length; i++) {
			particlesData[i] = new Data(_particles[i]);
		}
	}

	private void CheckParticle(Transform t) {
		if (t.particleSystem != null) {
			_particles.Add(t.particleSystem);
		}

		foreach (Transform child in t) {
			CheckParticle(child);
		}
	}

	private void Update() {
		foreach (var item in particlesData) {
			item.Update();
		}
	}
}
