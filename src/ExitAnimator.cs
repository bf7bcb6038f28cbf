/*
 * Adds a one-shot Wobble trigger to the inherited isActive toggle.
 */
using UnityEngine;

public class ExitAnimator : BaseMachineAnimator
{
    public void Wobble()
    {
        _animator.SetTrigger("Wobble");
    }
}
