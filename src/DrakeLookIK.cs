/*
 * Drives the drake's head look-at IK. LookAt or LookAtUserPath picks a target each frame and eases
 * the current point toward it, while Apply smooths the IK weight toward its target and sends
 * weight and point to the Animator. Apply calls SetLookAtWeight and SetLookAtPosition, which Unity
 * honours only during an IK pass, so it belongs in IK callbacks such as OnStateIK.
 */
using UnityEngine;

public class DrakeLookIK
{
    public Transform head
    {
        get; private set;
    }

    public Vector3 DefaultTarget
    {
        // A point 3 units ahead of the head, along the body's forward direction.
        get { return head.position + parent.forward * 3f; }
    }

    Player player;
    Transform parent;
    DrakeMovement movement;
    Animator animator;

    public Vector3 desired;
    public Vector3 current;

    public float weightTarget;
    float weight;
    float weightVelocity;

    public DrakeLookIK(DrakeAnimator drakeAnimator, Player player)
    {
        this.player = player;
        animator = drakeAnimator.animator;
        movement = drakeAnimator.Settings.Movement;

        parent = drakeAnimator.transform;

        head = drakeAnimator.animator.GetBoneTransform(HumanBodyBones.Head);

        weight = 0f;
        weightTarget = 0;
        weightVelocity = 0f;
    }

    public void Reset()
    {
        weight = weightTarget = weightVelocity = 0f;
    }

    public void Apply(float weightTarget)
    {
        this.weightTarget = weightTarget;
        Apply();
    }

    public void Apply()
    {
        // Uses the smoothing time from the movement settings. weightVelocity has to persist
        // between calls for SmoothDamp to ease correctly, which is why Reset zeroes it.
        weight = Mathf.SmoothDamp(weight, weightTarget, ref weightVelocity, movement.ikWeightSmoothing);

        animator.SetLookAtWeight(weight, movement.ikBodyWeight, movement.ikHeadWeight, 1.0f, movement.ikClampWeight);
        animator.SetLookAtPosition(current);
    }

    /// <summary>
    /// Looks at the last tile of the user's path while one exists and looking is allowed. Otherwise
    /// it drops the weight target to 0 and eases the look point back to straight ahead.
    /// </summary>
    public bool LookAtUserPath(PuzzleTilesEvent events, bool allowLook, bool allowBehind, float easing)
    {
        bool looking;

        if (events.hasPath && allowLook)
        {
            LookAt(events.GetCoordinate(events.pathCount - 1), allowBehind, easing);
            looking = true;
        }
        else
        {
            desired = DefaultTarget;
            looking = false;
            weightTarget = 0f;

            // Go to default target
            current = Vector3.Lerp(current, desired, Time.deltaTime * easing);
        }

        return looking;
    }

    public void LookAt(PuzzleCoordinate coordinate, bool allowBehind, float easing)
    {
        Vector3 position;

        if (coordinate != player.coordinate)
        {
            // Raises the tile position by the head's local height so the look stays roughly level.
            position = PuzzleTilesManager.instance.GetPositionFromCoordinate(coordinate) + head.localPosition.y * Vector3.up;

            if (!allowBehind)
            {
                Vector3 delta = (position - head.position).normalized;
                float dot = Vector3.Dot(delta, parent.forward);

                // A point straight to the side gives a dot of 0 and is still allowed. Only points
                // slightly behind the facing direction fall back to the default target.
                if (dot < -0.05f)
                    position = DefaultTarget;
            }
        }
        else
        {
            position = DefaultTarget;
        }


        // When the drake was not already fully looking, the look point restarts from straight
        // ahead, so it eases out from the face instead of from a stale point.
        if (weightTarget < 1f)
            current = DefaultTarget;

        weightTarget = 1f;
        desired = position;

        // Slowly interpolate
        current = Vector3.Lerp(current, desired, Time.deltaTime * easing);
    }
}
