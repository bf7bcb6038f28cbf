/*
 * Caches the first Animator on this object or its children; Play needs Initialize first.
 */
using UnityEngine;

public class EntityAnimator : GameBehaviour
{
    protected Animator _animator;

    public virtual void Initialize()
    {
        _animator = GetComponentInChildren<Animator>();
    }

    public void Play(string stateName)
    {
        _animator.Play(stateName);
    }
}
