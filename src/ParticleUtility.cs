using UnityEngine;

public static class ParticleUtility
{
	// Finished once the system no longer emits and no particle is left alive.
	public static bool IsFinishedEmitParticles(ParticleSystem particle)
	{
		return !particle.IsAlive(true);
	}
}
