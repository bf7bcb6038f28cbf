/*
 * Animates a dart trap's main body together with its per-direction emitters, and activates only
 * the emitters whose direction overlaps a stored mask. Initialize must run before SetActive or
 * ResetEmitters. SetDirection should come before SetActive, because the mask starts at the enum's
 * zero value.
 */
using UnityEngine;

public class DartTrapAnimator : BaseMachineAnimator
{
    private DartTrapAnimatorEmitter[] _animators;
    
    public override void Initialize()
    {
        // Overrides the base lookup: the main Animator comes from a descendant named DartTrap, not
        // the first Animator found in the children.
        _animator = transform.FindDeepChild("DartTrap").GetComponent<Animator>();
        _animators = GetComponentsInChildren<DartTrapAnimatorEmitter>();

        foreach(DartTrapAnimatorEmitter animator in _animators)
        {
            animator.Initialize();
        }
    }

    private BaseTrap.EnemyAttackDirection _direction;

    public override void SetActive(bool value)
    {
        _animator.SetBool(ANIMATION_ACTIVE, value);

        foreach (DartTrapAnimatorEmitter animator in _animators)
        {
            // Bitwise overlap test: if _direction holds two flags, each emitter carrying either
            // flag is toggled, and a zero mask toggles none.
            if((_direction & animator.direction) != 0)
            {
                animator.animator.SetBool(ANIMATION_ACTIVE, value);
            }
        }
    }

    public void SetDirection(BaseTrap.EnemyAttackDirection direction)
    {
        _direction = direction;
    }

    public void ResetEmitters()
    {
        foreach (DartTrapAnimatorEmitter animator in _animators)
        {
            animator.animator.SetBool(ANIMATION_ACTIVE, false);
        }
    }
}
