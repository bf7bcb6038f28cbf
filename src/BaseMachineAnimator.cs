/*
 * Drives the isActive animator boolean through the Animator that EntityAnimator.Initialize caches.
 */
using UnityEngine;

public class BaseMachineAnimator : EntityAnimator
{
    protected const string ANIMATION_ACTIVE = "isActive";

    public virtual void SetActive(bool value)
    {
        _animator.SetBool(ANIMATION_ACTIVE, value);
    }
}
