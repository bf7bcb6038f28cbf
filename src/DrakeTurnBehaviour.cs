/*
 * Plays a turn in place. Turn replaces the listeners, locks the context angle, stores the target
 * rotation and fires the trigger. The first update outside a transition starts a rotation-only
 * match target up to matchEndTime, sets turning and invokes onStart. State exit clears turning,
 * unlocks the angle and invokes onComplete.
 */
using UnityEngine;
using Malee.Hive.Animation;
using UnityEngine.Events;

public class DrakeTurnBehaviour : DrakeAnimationBehaviour {
    
    public bool turning { get; private set; }
    /// <summary>
    /// True when layer 0's next state has the short name hash of "Turn".
    /// </summary>
    public bool aboutToTurn { get { return animator.GetNextAnimatorStateInfo(0).shortNameHash == turnHash; } }
    
    private int turnHash;
    private Quaternion lookRotation;
    private AnimationBehaviourEvent onComplete = new AnimationBehaviourEvent();
    private AnimationBehaviourEvent onStart = new AnimationBehaviourEvent();

    [SerializeField]
    private float matchEndTime = 1f;
    
    public override void Initialize() {
        base.Initialize();
        turning = false;
        turnHash = Animator.StringToHash("Turn");
    }
    
    public void Turn(Quaternion rotation, float angle, UnityAction onStart, UnityAction onComplete) {
        this.onStart.RemoveAllListeners();
        this.onComplete.RemoveAllListeners();
        this.onStart.AddListener(onStart);
        this.onComplete.AddListener(onComplete);
        animator.SetTrigger(settings.turn);
        context.LockAngle(angle);
        lookRotation = rotation;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        turning = false;
        context.UnlockAngle(0);
        onComplete.Invoke();
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // The turning flag limits the match to once per state entry until exit clears it.
        if(!animator.isMatchingTarget && !animator.IsInTransition(layerIndex) && !turning) {
            turning = true;
            // A zero position weight means only rotation is matched, so the target position passed
            // here has no effect.
            animator.MatchTarget(Vector3.zero, lookRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.zero, 1), stateInfo.normalizedTime, matchEndTime);
            onStart.Invoke();
        }
    }

    public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        context.LookIk.Apply(0);
    }
}
