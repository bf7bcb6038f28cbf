/*
 * Sets the isActive animator boolean; Initialize must run first so _animator is assigned.
 */
using UnityEngine;

public class BaseTriggerAnimator : EntityAnimator {
	
    protected const string ANIMATION_ACTIVE = "isActive";
    
    public virtual void SetActive(bool value)
    {
        _animator.SetBool(ANIMATION_ACTIVE, value);
    }
}
