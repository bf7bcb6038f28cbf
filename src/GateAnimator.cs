/*
 * Gate animator with isActiveSpecial and kill booleans that are set independently of isActive.
 */
using UnityEngine;

public class GateAnimator : BaseMachineAnimator
{
    private const string ANIMATION_ACTIVE_ITEM = "isActiveSpecial";
    private const string ANIMATION_ACTIVE_PLAYER = "kill";

    public override void SetActive(bool value)
    {
        base.SetActive(value);

        // Deactivation also clears both extra booleans, while activation leaves them as they were.
        if(!value)
        {
            _animator.SetBool(ANIMATION_ACTIVE_ITEM, value);
            _animator.SetBool(ANIMATION_ACTIVE_PLAYER, value);
        }
    }

    public void SetActiveItem(bool value)
    {
        _animator.SetBool(ANIMATION_ACTIVE_ITEM, value);
    }

    public void SetActivePlayer(bool value)
    {
        _animator.SetBool(ANIMATION_ACTIVE_PLAYER, value);
    }
    
}
