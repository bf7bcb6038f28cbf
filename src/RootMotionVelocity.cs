/*
 * Applies the built-in root motion itself and logs each move's displacement with the running
 * average.
 */
using UnityEngine;

public class RootMotionVelocity : MonoBehaviour {

    Animator animator;

    float ticks;
    float velocity;


	// Use this for initialization
	void Awake () {
        animator = GetComponent<Animator>();

        ticks = 0;
        velocity = 0;
	}

    void OnAnimatorMove()
    {
        animator.ApplyBuiltinRootMotion();

        ticks += 1;
        // Averages displacement per call, not per second; for example, moves of 0.02 and 0.04 log
        // 0.03.
        velocity += animator.deltaPosition.magnitude;

        Debug.Log(ticks + " " + animator.deltaPosition.magnitude + " " + (velocity / ticks));
    }

    void OnStep(int foot)
    {

    }
}
