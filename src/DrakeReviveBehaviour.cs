/*
 * Plays the revive sequence. Revive clears carrying parameters, stores a target position and fires
 * the trigger. On state enter the character moves from its current tile to the target, rotates to
 * the nearest 90 degrees and then fires the enter trigger. Distances of 1.125 or more arc through
 * a point 2 units above the midpoint, and shorter ones take a 0.2-second move. Smoke is attached
 * under the hips and ended by the ReviveDrop event, and onComplete fires once on state machine
 * exit.
 */
using UnityEngine;
using Malee.Hive;
using Malee.Hive.Animation;
using DG.Tweening;
using UnityEngine.Events;

public class DrakeReviveBehaviour : DrakeAnimationBehaviour {

    [SerializeField]
    private AnimationCurve pathEasingCurve;
    
    private Vector3? position;
    private bool moving;
    private bool isComplete;

    private AnimationBehaviourEvent onComplete = new AnimationBehaviourEvent();
    private ReviveSmoke smoke;
    
    public override void Initialize() {
        base.Initialize();
        behaviours.SubscribeEvent("ReviveDrop", OnDrop);
    }

    public void Revive(Vector3 position, UnityAction onComplete) {
        this.onComplete.AddListener(onComplete);
        this.position = position;
        moving = false;
        isComplete = false;
        animator.SetBool(settings.holding, false);
        animator.SetBool(settings.grabbing, false);
        animator.SetBool(settings.followPath, false);
        animator.SetLayerWeight(1, 0);
        animator.SetFloat(settings.carryType, 0);
        animator.SetTrigger(settings.revive);
    }
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // moving and the clearing of position at the end of this block limit this to one move per
        // Revive call.
        if(!moving && position.HasValue) {
            sounds.reviveStart.Play();
            moving = true;
            
            var current = context.GetTilePosition();
            var next = position.Value;
            float distance = Vector3.Distance(current, next);
            // Yaw snapped to the nearest multiple of 90; e.g. 137 degrees gives round(1.52) = 2,
            // so 180.
            float rotation = Mathf.Round(transform.eulerAngles.y / 90)*90;

            float duration = 0;
            // Targets at least 1.125 units away take the arced path; closer ones take a short
            // direct move.
            if(distance >= 1.125f) {
                Vector3[] path = new Vector3[] {
                    (current + next) / 2 + Vector3.up * 2,
                    next
                };
                // Duration is a quarter of the distance clamped to 1.8 to 3.2 seconds; e.g. 8
                // units gives 2 and 4 units gives 1.8.
                duration = Mathf.Clamp(Vector3.Distance(current, next) / 4, 1.8f, 3.2f);
                transform.DOPath(path, duration, PathType.CatmullRom, PathMode.Ignore)
                         .SetEase(pathEasingCurve)
                         .SetDelay(0.2f);
                transform.DOLocalRotate(Vector3.up * rotation, duration)
                         .SetEase(Ease.InOutCubic)
                         .SetDelay(0.2f);
                // Fires the enter trigger duration seconds after this call; the path and rotation
                // tweens begin after their 0.2-second delay.
                DOVirtual.DelayedCall(duration, () => {
                    animator.SetTrigger(settings.enter);
                });
            }
            else {
                duration = 0.2f;
                transform.DOMove(next, duration)
                         .SetEase(Ease.InOutCubic);
                transform.DOLocalRotate(Vector3.up * rotation, duration)
                         .SetEase(Ease.InOutCubic)
                         .OnComplete(() => {
                             animator.SetTrigger(settings.enter);
                         });
            }
            if(!smoke) {
                // The smoke rise lasts at least 2 seconds, even for the 0.2-second short move.
                duration = Mathf.Max(duration, 2f);
                smoke = PuzzleManager.instance.pool.Spawn("Revive Smoke").GetComponent<ReviveSmoke>();
                smoke.transform.SetParent(animator.GetBoneTransform(HumanBodyBones.Hips), false);
                // Smoke starts 0.5 units below the hips and rises to local height 1.5 over the
                // duration.
                smoke.transform.localPosition = Vector3.down * 0.5f;
                smoke.transform.localScale = Vector3.one;
                smoke.transform.DOLocalMoveY(1.5f, duration).SetEase(Ease.InOutCubic);
                smoke.PlayStart(duration);
            }
            
            position = null;
        }
    }

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash) {
        position = null;
        if(!isComplete) {
            isComplete = true;
            onComplete.Invoke();
        }
    }


    /// <summary>
    /// Ends the smoke at the hips' current position once; later ReviveDrop events do nothing until
    /// new smoke is spawned.
    /// </summary>
    private void OnDrop() {
        if(smoke) {
            smoke.PlayEnd(animator.GetBoneTransform(HumanBodyBones.Hips).position);
            smoke = null;
            sounds.reviveEnd.Play();
        }
    }
}
