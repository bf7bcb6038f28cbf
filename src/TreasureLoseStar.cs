using UnityEngine;

/// <summary>
/// Restarts the main particle system and thins two other systems each time a star is lost. `Update`
/// deactivates the object once the main system has stopped.
/// </summary>
public class TreasureLoseStar : MonoBehaviour
{
	public ParticleSystem particleSystem;
    public ParticleSystem glowParticles;
    public ParticleSystem smallParticles;

	public void PlayEffect()
	{
		// Stopping first makes `Play` restart the system from the beginning even if it is still
		// running.
		this.particleSystem.Stop();
		this.particleSystem.Play();
        loseStar();
	}

	private void Update()
	{
        if (particleSystem.isStopped)
        {
            this.gameObject.SetActive(false);
        }
	}

    /// <summary>
    /// Each call lowers the glow emission rate by 1 and the small-particle rate by 2, only while
    /// each rate is positive.
    /// </summary>
    public void loseStar()
    {
        if (glowParticles.emissionRate > 0)
        {
            glowParticles.emissionRate--;
        }

        if (smallParticles.emissionRate > 0)
        {
            smallParticles.emissionRate -= 2;
        }
    }
}
