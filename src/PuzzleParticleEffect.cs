/*
 * A pooled particle effect that plays its particle system on spawn, stops it on removal, and
 * despawns itself once the system has no live particles left.
 */
using UnityEngine;

public class PuzzleParticleEffect : PuzzleBaseEffect
{
    protected ParticleSystem _particles;

    protected override void OnInitialize()
    {
        base.OnInitialize();

        this._particles = GetComponent<ParticleSystem>();
        this._particles.Play();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        
        // `IsAlive` is false only after emission has ended and every particle has died.
        if (this._particles.IsAlive() == false)
        {
            this.Despawn();
        }
    }

    protected override void OnRemove()
    {
        base.OnRemove();

        this._particles.Stop();
    }
}
