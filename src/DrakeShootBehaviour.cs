/*
 * Plays the shoot sequence. Shoot stores aim and look targets, adds listeners and fires the
 * trigger. The DrawGun and HolsterGun animation events swap the holstered and drawn gun objects.
 * FireGun plays the shot and invokes onShoot once. OnStateIK blends right-hand aim and head look
 * by normalized time, the layer weight fades in until firing and out after, and onComplete fires
 * once on state exit. OnDeath holsters the gun.
 */
using UnityEngine;
using Malee.Hive.Animation;
using UnityEngine.Events;

public class DrakeShootBehaviour : DrakeAnimationBehaviour, IDrakeRagdollBehaviour {

    private bool fired;
    private bool isComplete;
    private Vector3 aimTarget, lookTarget;
    
    private AnimationBehaviourEvent onShoot = new AnimationBehaviourEvent();
    private AnimationBehaviourEvent onComplete = new AnimationBehaviourEvent();
    
    public override void Initialize() {
        base.Initialize();
        behaviours.SubscribeEvent("DrawGun", OnDraw);
        behaviours.SubscribeEvent("FireGun", OnShoot);
        behaviours.SubscribeEvent("HolsterGun", OnHolster);
    }

    public void Shoot(Vector3 aimTarget, Vector3 lookTarget, UnityAction onShoot, UnityAction onComplete) {
        this.onShoot.AddListener(onShoot);
        this.onComplete.AddListener(onComplete);
        this.aimTarget = aimTarget;
        this.lookTarget = lookTarget;
        fired = false;
        isComplete = false;
        animator.SetTrigger(settings.shoot);
    }

    public override void OnDeath(PuzzleTileType type) {
        OnHolster();
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if(animator.IsInTransition(layerIndex)) {
            float transitionTime = animator.GetAnimatorTransitionInfo(layerIndex).normalizedTime;
            // In a transition the layer fades in before firing and fades out after it, following
            // transition progress.
            animator.SetLayerWeight(layerIndex, fired ? 1 - transitionTime : transitionTime);
        }
        else if(!fired && !isComplete) {
            animator.SetLayerWeight(layerIndex, 1);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Layer 1 is zeroed whatever layerIndex this state runs on.
        animator.SetLayerWeight(1, 0);
        if(!isComplete) {
            isComplete = true;
            onComplete.Invoke();
        }
    }

    public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        float time = stateInfo.normalizedTime;
        AimAt(time, aimTarget);
        LookAt(time, lookTarget);
    }

    private void LookAt(float t, Vector3 target) {
        // Look weight rises from 0 at 0.19 to 1 at 0.26 and then falls from 0.6 to 0 at 0.9; e.g.
        // t 0.75 gives 0.5.
        float weight = t <= 0.26f ? Mathf.InverseLerp(0.19f, 0.26f, t) : 1 - Mathf.InverseLerp(0.6f, 0.9f, t);
        animator.SetLookAtWeight(weight, 0.8f, 1f, 1f, 0.6f);
        animator.SetLookAtPosition(target);
    }

    private void AimAt(float t, Vector3 target) {
        // Aim weight rises from 0.19 to 0.33 and falls from 0.52 to 0.6; e.g. t 0.56 gives 0.5.
        float weight = t <= 0.33f ? Mathf.InverseLerp(0.19f, 0.33f, t) : 1 - Mathf.InverseLerp(0.52f, 0.6f, t);
        animator.SetIKPositionWeight(AvatarIKGoal.RightHand, weight);
        animator.SetIKPosition(AvatarIKGoal.RightHand, target);
    }
    
    private void OnDraw() {
        context.gunHolstered.SetActive(false);
        context.gunUnholstered.SetActive(true);
    }

    private void OnShoot() {
        // The fired flag makes repeated FireGun events shoot only once per Shoot.
        if(!fired) {
            sounds.gunSound.Play();
            context.PlayMuzzleFlash();
            fired = true;
            onShoot.Invoke();
        }
    }
    
    private void OnHolster() {
        context.gunHolstered.SetActive(true);
        context.gunUnholstered.SetActive(false);
    }
}
