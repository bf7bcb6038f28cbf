/*
 * Plays the reveal sequence. Reveal adds listeners, resets its flags and fires the animator
 * trigger. The GrabReveal event spawns an orb at the barrel. ThrowReveal unparents the orb, throws
 * it toward a point 20 units below and invokes onThrow. The first collision callback invokes
 * onComplete, spawns spreading smoke where the orb landed, despawns the orb and plays a smash
 * sound.
 */
using UnityEngine;
using Malee.Hive.Animation;
using UnityEngine.Events;

public class DrakeRevealBehaviour : DrakeAnimationBehaviour {

    private ResolveOrb orb;
    private bool thrown;
    private bool collided;
    
    private AnimationBehaviourEvent onThrow = new AnimationBehaviourEvent();
    private AnimationBehaviourEvent onComplete = new AnimationBehaviourEvent();

    public override void Initialize() {
        base.Initialize();
        behaviours.SubscribeEvent("GrabReveal", OnGrabReveal);
        behaviours.SubscribeEvent("ThrowReveal", OnThrowReveal);
    }

    public void Reveal(UnityAction onThrow, UnityAction onComplete) {
        this.onThrow.AddListener(onThrow);
        this.onComplete.AddListener(onComplete);
        thrown = false;
        collided = false;
        animator.SetTrigger(settings.reveal);
    }

    private void OnGrabReveal() {
        orb = PuzzleManager.instance.pool.Spawn("ResolveOrb").GetComponent<ResolveOrb>();
        orb.transform.SetParent(context.barrelBind, false);
        orb.transform.localPosition = Vector3.zero;
        orb.transform.localRotation = Quaternion.identity;
        orb.transform.localScale = Vector3.one;
    }

    private void OnThrowReveal() {
        if(!thrown) {
            thrown = true;
            // Unparenting keeps the world position, so the throw starts from the barrel.
            orb.transform.SetParent(transform.parent, true);
            orb.Throw(orb.transform.position - Vector3.up * 20f, OnThrowCollide);
            // The field is cleared once thrown; the collision callback receives the orb as its
            // argument instead.
            orb = null;
            onThrow.Invoke();
        }
    }

    private void OnThrowCollide(ResolveOrb orb) {
        // The collided flag limits completion and smoke to the first collision after each Reveal.
        if(!collided) {
            collided = true;
            onComplete.Invoke();
            var revealSmoke = PuzzleManager.instance.pool.Spawn("Reveal Smoke").GetComponent<RevealSmoke>();
            revealSmoke.transform.position = orb.transform.position;
            revealSmoke.PlaySpread();
            PuzzleManager.instance.pool.Despawn(orb.transform);
            sounds.smashOrb.Play();
        }
    }
}
