/*
 * Finishes a grab. Release stores a stand point, a lost-entity flag and a completion event, then
 * clears the grabbing parameter. While the state runs, OnStateUpdate match-targets the root
 * position to the stand point. On state exit the character is snapped there, and the completion
 * event receives the flag once before it is cleared.
 */
using UnityEngine;
using System;
using Malee.Hive.Animation;

public class DrakeReleaseBehaviour : DrakeAnimationBehaviour {
    [NonSerialized]
    public Vector3? standPoint;
    private AnimationBehaviourEvent<bool> onComplete;
    private bool lostEntity;

    [SerializeField]
    private float
        matchStartTime = 0.3f,
        matchEndTime = 0.6f;

    public void Release(Vector3? standPoint, bool lostEntity, AnimationBehaviourEvent<bool> onComplete) {
        this.standPoint = standPoint;
        this.onComplete = onComplete;
        this.lostEntity = lostEntity;
        animator.SetBool(settings.grabbing, false);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if(standPoint.HasValue) {
            transform.position = standPoint.Value;
            standPoint = null;
        }
        if(onComplete != null) {
            onComplete.Invoke(lostEntity);
            onComplete = null;
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (standPoint.HasValue && !animator.IsInTransition(layerIndex) && !animator.isMatchingTarget) {
            // Matching never starts before the current normalized time; e.g. at 0.45 it runs from
            // 0.45 to 0.6. The rotation weight is 0, so only position is matched.
            float startTime = Mathf.Max(stateInfo.normalizedTime, matchStartTime);
            float endTime = matchEndTime;
            animator.MatchTarget(
                standPoint.Value, Quaternion.identity, AvatarTarget.Root,
                new MatchTargetWeightMask(Vector3.one, 0), startTime, endTime
            );
        }
    }
}
