/*
 * Holds the drake's animator parameter IDs plus references to a movement config and a shared move
 * path, as an asset made from the editor's Create menu. Other code reads the hashed IDs from here
 * rather than hashing names itself, and calls Reset to put an animator's parameters back to a
 * neutral state.
 */
using UnityEngine;

[CreateAssetMenu]
public class DrakeAnimationSettings : ScriptableObject
{
    // Core Stuff
    [SerializeField] DrakeMovement movement;
    [SerializeField] PlayerMovePath path;

    // Animator Keys

    public readonly int speed = Animator.StringToHash("Speed");
    public readonly int angle = Animator.StringToHash("Angle");
    public readonly int carryType = Animator.StringToHash("CarryType");

    public readonly int idleType = Animator.StringToHash("IdleType");
    public readonly int idleMain = Animator.StringToHash("IdleMain");
    public readonly int idleFlourish = Animator.StringToHash("IdleFlourish");

    public readonly int grabbing = Animator.StringToHash("Grabbing");
    public readonly int holding = Animator.StringToHash("Holding");
    public readonly int followPath = Animator.StringToHash("FollowPath");

    public readonly int enter = Animator.StringToHash("Enter");
    public readonly int jump = Animator.StringToHash("Jump");
    public readonly int turn = Animator.StringToHash("Turn");
    public readonly int pickup = Animator.StringToHash("Pickup");
    public readonly int shoot = Animator.StringToHash("Shoot");
    public readonly int resolve = Animator.StringToHash("Resolve");
    public readonly int drop = Animator.StringToHash("Drop");
    public readonly int @switch = Animator.StringToHash("Switch");
    public readonly int exit = Animator.StringToHash("Exit");
    public readonly int death = Animator.StringToHash("Death");
    public readonly int read = Animator.StringToHash("Read");
    public readonly int revive = Animator.StringToHash("Revive");
    public readonly int runChange = Animator.StringToHash("RunChange");
    public readonly int reveal = Animator.StringToHash("Reveal");

    public readonly int enterType = Animator.StringToHash("EnterType");
    public readonly int deathType = Animator.StringToHash("DeathType");
    public readonly int runType = Animator.StringToHash("RunType");
    public readonly int exitType = Animator.StringToHash("ExitType");

    public DrakeMovement Movement
    {
        get { return movement; }
    }

    public PlayerMovePath Path
    {
        get { return path; }
    }

    /// <summary>
    /// Sets the idle type, angle and speed floats to zero and the grabbing, holding and follow-path
    /// bools to false. It then clears every trigger listed above, so a trigger set but not yet
    /// consumed cannot fire after the reset. The carry, idle main, idle flourish and the integer
    /// type parameters (enter, death, run, exit) are not touched and keep their current values.
    /// </summary>
    public void Reset(Animator animator)
    {
        animator.SetFloat(idleType, 0f);
        animator.SetFloat(angle, 0f);
        animator.SetFloat(speed, 0f);
        animator.SetBool(grabbing, false);
        animator.SetBool(holding, false);
        animator.SetBool(followPath, false);
        animator.ResetTrigger(enter);
        animator.ResetTrigger(jump);
        animator.ResetTrigger(turn);
        animator.ResetTrigger(pickup);
        animator.ResetTrigger(shoot);
        animator.ResetTrigger(resolve);
        animator.ResetTrigger(drop);
        animator.ResetTrigger(@switch);
        animator.ResetTrigger(exit);
        animator.ResetTrigger(death);
        animator.ResetTrigger(read);
        animator.ResetTrigger(revive);
        animator.ResetTrigger(reveal);
        animator.ResetTrigger(runChange);
    }
}
