/*
 * Serializable tuning data for the drake's movement, with no behaviour of its own. The curves map
 * speed, input speed or turn angle to look-ahead distances, speed damping and rotation smoothing.
 * The floats set the target speed, easing rates, stopping distances, the rotation cap and the look
 * IK weights.
 */
using System;
using UnityEngine;
using Malee.Hive.Attributes;

[Serializable]
public class DrakeMovement
{
    [Help("Takes the animator speed and returns a distance used for the turn anticipation target")]
    public AnimationCurve turnAnticipationDistance;

    [Help("Speed damping by turn angle. Slows the animator speed the greater the turn")]
    public AnimationCurve turnSpeedDamping;

    [Help("Takes animator speed and returns distance used for finding the direction we're trying to rotate to")]
    public AnimationCurve rotateTargetDistance;

    [Help("Takes input speed and returns smoothing factor between 0-1, lower is less smooth")]
    public AnimationCurve rotationSmoothing;

    [Help("Speed at which drake attempts to reach always")]
    public float targetSpeed = 1;

    [Help("How smooth speed is reached")]
    [Range(0, 1)]
    public float speedEasing = 0.15f;

    [Help("Distance at which drake attempts to look at")]
    public float lookDistance = 3;

    [Help("How smooth looking is reached")]
    [Range(0, 1)]
    public float lookEasing = 0.15f;

    [Help("Distance at which drake will start to consider stopping when he needs to stop at the end of the path")]
    public float stopAtEndDistance = 1.125f;

    [Help("Distance at which drake will start to consider stopping when he needs to keep running at the end of the path")]
    public float stopAtRunDistance = 1.25f * 1.8f;
    
    [Help("Ease time to for current turnAngle to reach desired turnAngle")]
    public float turnAngleEasing = 5;

    [Help("Maximum speed the animator can rotate to reach the move target")]
    public float maxRotationSpeed = 180;

    /// <summary>
    /// Header only groups the following IK fields in the inspector and has no effect at runtime.
    /// </summary>
    [Header("Look IK")]
    public float headRotationEasing = 12;
    [Range(0, 1)]
    public float ikWeightSmoothing = 0.15f;
    [Range(0, 1)]
    public float ikBodyWeight = 0.65f;
    [Range(0, 1)]
    public float ikHeadWeight = 1;
    [Range(0, 1)]
    public float ikClampWeight = 0.35f;
}
