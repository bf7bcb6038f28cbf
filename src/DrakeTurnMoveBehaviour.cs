/*
 * Handles a turn that leads into a move, as a state machine behaviour. On entering the sub-state
 * machine, it takes the current yaw plus the Angle parameter as the target rotation and chooses a
 * MatchTarget window from angle and speed. Once the first transition ends, the match is issued a
 * single time and Angle is unlocked to 0. Every move step applies the clip's root motion and,
 * while following a path, places the drake on the path. The IK weight is held at 0 so the head
 * look fades out during the turn.
 */
using UnityEngine;
using DG.Tweening;

public class DrakeTurnMoveBehaviour : DrakeAnimationBehaviour
{
    bool turned;
    Quaternion rotation;
    Vector3 position;

    float matchStart;
    float matchEnd;

    bool doMatchRotation;

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        turned = false;

        Vector3 euler = this.transform.eulerAngles;
        euler.y += animator.GetFloat(settings.angle);
        rotation = Quaternion.Euler(euler);
        // Position is a placeholder. The match mask gives position zero weight, so only rotation
        // is matched.
        position = Vector3.zero;

        doMatchRotation = CanMatch(animator.GetFloat(settings.angle), animator.GetFloat(settings.speed), out matchStart, out matchEnd);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!animator.IsInTransition(layerIndex))
        {
            if (!turned)
            {
                if (doMatchRotation)
                    animator.MatchTarget(position, rotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.zero, 1f), Mathf.Max(stateInfo.normalizedTime, matchStart), matchEnd);

                // Set even when no match is done, so the angle unlock happens only once per entry.
                turned = true;
                context.UnlockAngle(0f);
            }
        }
    }

    public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        context.LookIk.Apply(0f);
    }

    public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.ApplyBuiltinRootMotion();

        if (settings.Path.HasValidPath)
        {
            bool inTransition = animator.IsInTransition(layerIndex);
            bool followPath = animator.GetBool(settings.followPath);

            if (!inTransition && followPath)
            {
                // After root motion is applied, the position is replaced with the path point for
                // the root position, keeping the drake on the path.
                SetPosition(settings.Path.GetPathPoint(animator.rootPosition));
            }
        }
    }

    bool CanMatch(float angle, float speed, out float matchStart, out float matchEnd)
    {
        matchStart = matchEnd = 0f;

        // When moving at speed, any turn over 135 degrees skips matching, and other turns match
        // between 0.32 and 0.94 of the state. When slow, a turn over 135 degrees matches between
        // 0.2 and 0.7, and a smaller turn between 0.5 and 0.9. For example, 90 degrees at speed
        // 0.4 uses 0.5 to 0.9.
        if (speed > 0.5f)
        {
            if (Mathf.Abs(angle) > 135f)
                return false;

            matchStart = 0.32f;
            matchEnd = 0.94f;
            return true;
        }

        if (Mathf.Abs(angle) > 135f)
        {
            matchStart = 0.2f;
            matchEnd = 0.7f;
        }
        else
        {
            matchStart = 0.5f;
            matchEnd = 0.9f;
        }

        return true;
    }
}
