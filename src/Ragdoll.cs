/*
 * Switches a character from animation to physics. Awake gathers every child rigidbody, including
 * inactive ones, then disables their colliders and makes them kinematic. ActivateRagdoll reverses
 * this and pushes the body that holds the BoxCollider.
 */
using System.Collections.Generic;
using UnityEngine;

public class Ragdoll : MonoBehaviour {

    public Animator drakeAnimator;

    private Rigidbody[] ragdollBodies;
    private Collider[] ragdollColliders;

    private BoxCollider ragdollRoot;
    private Rigidbody ragdollRigidbody;

    private float debug_Force = 100;
    
	// Use this for initialization
	void Awake ()
    {
        InitializeRagdoll();
	}

    void Update()
    {
    }

    private void InitializeRagdoll()
    {
        ragdollBodies = GetComponentsInChildren<Rigidbody>(true);

        List<Collider> colliders = new List<Collider>();

        for (int i = 0; i < ragdollBodies.Length; i++)
        {
            Collider collider = ragdollBodies[i].GetComponent<Collider>();

            if(collider != null)
            {
                // The BoxCollider body is kept apart as the root; if several bodies have one, the
                // last found wins, and ActivateRagdoll needs at least one.
                if(collider is BoxCollider)
                {
                    ragdollRoot = collider as BoxCollider;
                    ragdollRigidbody = ragdollBodies[i];
                }
                else
                {
                    colliders.Add(collider);
                }

                collider.enabled = false;
            }

            ragdollBodies[i].isKinematic = true;
        }

        ragdollColliders = colliders.ToArray();
    }

    public void ActivateRagdoll(Vector3 force)
    {
        // Disabling the Animator first stops it from posing the bones while physics takes over.
        drakeAnimator.enabled = false;
        
        for(int i = 0; i < ragdollBodies.Length; i++)
        {
            ragdollBodies[i].isKinematic = false;
        }

        for(int j = 0; j < ragdollColliders.Length; j++)
        {
            ragdollColliders[j].enabled = true;
        }

        ragdollRoot.enabled = true;
        
        // Impulse changes velocity by force divided by mass; for example, 100 applied to a 10 kg
        // root adds 10 m/s.
        ragdollRigidbody.AddForce(force, ForceMode.Impulse);
    }
}
