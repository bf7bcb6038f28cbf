/*
 * Stores one emitter's attack direction and caches its child Animator; the animator property stays
 * null until Initialize runs.
 */
using UnityEngine;

public class DartTrapAnimatorEmitter : GameBehaviour
{
    public BaseTrap.EnemyAttackDirection direction;

    private Animator _animator;

    public Animator animator
    {
        get { return _animator; }
    }

    public void Initialize()
    {
        _animator = GetComponentInChildren<Animator>();
    }
}
