/*
 * Plays the resolve sequence. Resolve resets its flags and listeners and fires the animator
 * trigger. The GrabResolve, ThrowResolve and FireResolve animation events then spawn an orb at the
 * barrel, throw it and shoot it. Shooting spawns particles, plays sounds, despawns the orb and
 * invokes onShoot once. After the throw, OnStateIK aims the right hand and head at the orb, and
 * the layer weight fades in on entry and fades out after the throw. On state exit, onComplete is
 * invoked 1.5 seconds later through DOTween, once per Resolve call.
 */
using UnityEngine;
using Malee.Hive.Animation;
using UnityEngine.Events;
using DG.Tweening;

public class DrakeResolveBehaviour : DrakeAnimationBehaviour {

    private bool thrown;
    private bool fired;
    private bool aiming;
    private bool isComplete;

    private AnimationBehaviourEvent onShoot = new AnimationBehaviourEvent();
    private AnimationBehaviourEvent onComplete = new AnimationBehaviourEvent();
    private ResolveOrb orb;
    private Vector3 aimTarget;

    private float aimStartTime;
    
    public override void Initialize() {
        base.Initialize();
        behaviours.SubscribeEvent("FireResolve", OnShoot);
        behaviours.SubscribeEvent("GrabResolve", OnGrabResolve);
        behaviours.SubscribeEvent("ThrowResolve", OnThrowResolve);
    }

    public void Resolve(UnityAction onShoot, UnityAction onComplete) {
        // Listeners from an earlier call are cleared so only the latest caller is invoked.
        this.onShoot.RemoveAllListeners();
        this.onComplete.RemoveAllListeners();
        this.onShoot.AddListener(onShoot);
        this.onComplete.AddListener(onComplete);
        thrown = false;
        fired = false;
        aiming = false;
        isComplete = false;
        animator.SetTrigger(settings.resolve);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if(animator.IsInTransition(layerIndex)) {
            float transitionTime = animator.GetAnimatorTransitionInfo(layerIndex).normalizedTime;
            // During a transition the weight follows transition progress: before the throw it
            // fades in, after it fades out; at 0.3 through, that gives 0.3 or 0.7.
            animator.SetLayerWeight(layerIndex, thrown ? 1 - transitionTime : transitionTime);
        }
        else if(!thrown && !isComplete) {
            animator.SetLayerWeight(layerIndex, 1);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Layer 1 is zeroed whatever layerIndex this state runs on.
        animator.SetLayerWeight(1, 0);
        if(!isComplete) {
            isComplete = true;
            DOVirtual.DelayedCall(1.5f, onComplete.Invoke);
        }
    }

    public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        float time = stateInfo.normalizedTime;
        if(thrown) {
            if(!aiming) {
                aiming = true;
                // The first IK frame after the throw records its time so the aim weight ramps up
                // from that point.
                aimStartTime = time;
            }
            if(orb) {
                // The target follows the orb while it exists; after the shot clears the orb, the
                // last position is kept.
                aimTarget = orb.transform.position;
            }
            AimAndLook(time, aimStartTime, aimTarget);
        }
    }

    private void AimAndLook(float t, float startTime, Vector3 target) {
        // Weight ramps from 0 at the throw time to 1 at 0.6, holds until 0.68, then falls to 0 by
        // 0.8; e.g. with a start of 0.4, t 0.5 gives 0.5 and t 0.74 gives 0.5.
        float weight = t <= 0.6f ? Mathf.InverseLerp(startTime, 0.6f, t) : 1 - Mathf.InverseLerp(0.68f, 0.8f, t);
        animator.SetLookAtWeight(weight, 0.8f, 1f, 1f, 0.6f);
        animator.SetLookAtPosition(target);
        animator.SetIKPositionWeight(AvatarIKGoal.RightHand, weight);
        animator.SetIKPosition(AvatarIKGoal.RightHand, target);
    }
    
    private void OnShoot() {
        // The fired flag makes repeated FireResolve events shoot only once per Resolve.
        if(!fired) {
            if(orb) {
                var effect = PuzzleManager.instance.pool.prefabPools["ResolveParticles"].prefab.GetComponent<ParticleSystem>();
                PuzzleManager.instance.pool.Spawn(effect, orb.transform.position, Quaternion.LookRotation(Vector3.up));
                sounds.resolveExplosion.Play();
                sounds.resolveMagic.Play();
                PuzzleManager.instance.pool.Despawn(orb.transform);
                orb = null;
            }
            sounds.gunSound.Play();
            context.PlayMuzzleFlash();
            fired = true;
            onShoot.Invoke();
        }
    }

    private void OnGrabResolve() {
        orb = PuzzleManager.instance.pool.Spawn("ResolveOrb").GetComponent<ResolveOrb>();
        orb.transform.SetParent(context.barrelBind, false);
        orb.transform.localPosition = Vector3.zero;
        orb.transform.localRotation = Quaternion.identity;
        orb.transform.localScale = Vector3.one;
    }

    private void OnThrowResolve() {
        if(!thrown) {
            if(orb) {
                ThrowObject(orb);
            }
            thrown = true;
        }
    }

    private void ThrowObject(ResolveOrb orb) {
        // World point at the top center of the viewport, 3 units in front of the game camera,
        // passed as the throw target.
        var size = PuzzleManager.instance.gameCamera.camera.ViewportToWorldPoint(new Vector3(0.5f, 1f, 3f));
        orb.transform.SetParent(transform.parent, true);
        orb.Throw(size);
    }
}
