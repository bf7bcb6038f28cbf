/*
 * Plays the switch press. Switch adds listeners, records the floor position of the current tile,
 * computes a facing action toward the trigger and fires the animator trigger. The first update
 * outside a transition match-targets root position and rotation up to normalized time 0.3, once
 * per call. The SwitchPress event invokes onPress once, and state exit invokes onComplete only if
 * the press happened.
 */
using UnityEngine;
using Malee.Hive;
using Malee.Hive.Animation;
using UnityEngine.Events;

public class DrakeSwitchBehaviour : DrakeAnimationBehaviour {

    private bool isComplete, pressed;
    private Vector3? standPoint;
    private DrakeAnimator.FacingAction turnAction;
    
    private AnimationBehaviourEvent onPress = new AnimationBehaviourEvent();
    private AnimationBehaviourEvent onComplete = new AnimationBehaviourEvent();
    
    public override void Initialize() {
        base.Initialize();
        behaviours.SubscribeEvent("SwitchPress", OnPress);
    }

    public void Switch(BaseTrigger trigger, UnityAction onPress, UnityAction onComplete) {
        this.onPress.AddListener(onPress);
        this.onComplete.AddListener(onComplete);
        isComplete = false;
        pressed = false;
        standPoint = context.GetTileFloorPosition();
        turnAction = context.GetFacingAction(trigger.transform.position, true);
        animator.SetTrigger(settings.@switch);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // standPoint is cleared after matching starts, so the match is set up only once per Switch
        // call.
        if (!animator.IsInTransition(layerIndex) && standPoint.HasValue && !animator.isMatchingTarget) {
            context.UnlockAngle(turnAction.angle);
            animator.MatchTarget(standPoint.Value, turnAction.rotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1), stateInfo.normalizedTime, 0.3f);
            standPoint = null;
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        standPoint = null;
        // If the press event never fired, onComplete is not invoked on exit.
        if(!isComplete && pressed) {
            SetAngle(0);
            isComplete = true;
            onComplete.Invoke();
        }
    }

    private void OnPress() {
        if(!pressed) {
            pressed = true;
            onPress.Invoke();
        }
    }
}
