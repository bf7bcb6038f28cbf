/// <summary>
/// Spike trap animator with three mutually exclusive state booleans plus hasObject and kill. Each
/// SetState call first clears all three states and kill, so exactly one state is true afterwards.
/// Kill must therefore be set again after a state change, while hasObject is untouched by the
/// reset.
/// </summary>
public class SpikeTrapAnimator : BaseMachineAnimator
{
    private const string ANIMATION_STATE_1 = "state1";
    private const string ANIMATION_STATE_2 = "state2";
    private const string ANIMATION_STATE_3 = "state3";

    private const string HAS_OBJECT = "hasObject";

    private const string KILL = "kill";

    public void SetState1()
    {
        ClearStates();
        _animator.SetBool(ANIMATION_STATE_1, true);
    }

    public void SetState2()
    {
        ClearStates();
        _animator.SetBool(ANIMATION_STATE_2, true);
    }

    public void SetState3()
    {
        ClearStates();
        _animator.SetBool(ANIMATION_STATE_3, true);
    }

    public void HasObject(bool value)
    {
        _animator.SetBool(HAS_OBJECT, value);
    }

    public void SetKill()
    {
        _animator.SetBool(KILL, true);
    }

    private void ClearStates()
    {
        _animator.SetBool(ANIMATION_STATE_1, false);
        _animator.SetBool(ANIMATION_STATE_2, false);
        _animator.SetBool(ANIMATION_STATE_3, false);
        _animator.SetBool(KILL, false);
    }
}
