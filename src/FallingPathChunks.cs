/*
 * The physics chunks of a falling path. Initialize records each chunk's transform once and then
 * calls Reset. Reset cancels pending tweens, hides the particles, makes the chunks kinematic and
 * restores their recorded transforms. The first Crack sets the animator's crack flag, and the
 * second calls Fall. Fall frees the rigidbodies with a random centre of mass, random drag and a
 * downward impulse, shrinks the chunks after 0.25 s and hides the object after 1.25 s.
 */
using DG.Tweening;
using Malee.Hive.Objects;
using UnityEngine;

public class FallingPathChunks : MonoBehaviour 
{

	public Rigidbody[] chunks;
	public GameObject dustParticles;
	public GameObject smokeParticles;
	public Animator animator;

	protected bool isCracked;
	protected bool hasFallen;
	protected TransformReference[] originalTransforms;

	Tween _destroyChunksCall, _disableTransformCall;

	public void Initialize()
	{

		isCracked = false;
		hasFallen = false;

		// The snapshot is taken only on the first Initialize. Later resets therefore restore the
		// original layout, not a fallen one.
		if (this.originalTransforms == null)
		{
			this.originalTransforms = new TransformReference[ chunks.Length ];

			for(int idx = 0; idx < chunks.Length; idx++)
			{
				this.originalTransforms[idx] = new TransformReference(chunks[idx].transform);
			}
		}

		Reset();
	}

	public void Reset()
	{
		// Cancels scheduled calls so a pending deactivation cannot hide the tile after it is
		// restored.
		if(_destroyChunksCall != null) _destroyChunksCall.Kill();
		if(_disableTransformCall != null) _disableTransformCall.Kill();

		this.dustParticles.SetActive(false);
		this.smokeParticles.SetActive(false);
		this.transform.gameObject.SetActive(true);

		for(int idx=0; idx < this.originalTransforms.Length; idx++)
		{
			chunks[idx].isKinematic = true;
			chunks[idx].drag = 0;
			chunks[idx].velocity = Vector3.zero;
			originalTransforms[idx].Restore();
		}

		this.hasFallen = false;
		this.isCracked = false;
        this.animator.SetBool("crack", false);
	}
	public void Crack()
	{
		if(!isCracked)
		{
			isCracked = true;
			//play crack animation
            this.animator.SetBool("crack", true);
		}
		else 
		{
			hasFallen = true;
			Fall();
		}
	}

	public void Fall()
	{
		foreach (Rigidbody r in this.chunks) 
		{
			// Random.value is between 0 and 1, so the centre of mass lands on the diagonal between
			// 0 and 0.5 on each axis.
			r.centerOfMass = Vector3.one * Random.value * 0.5f;
			r.isKinematic = false;
			r.drag = Random.Range(0f, 1f);
			r.AddForceAtPosition(Vector3.down * 4.5f,
				this.transform.position, ForceMode.Impulse);
		}
		
		this.dustParticles.SetActive(true);
		this.smokeParticles.SetActive(true);

		// Shrinking starts at 0.25 s and lasts 1 s. Hiding the object at 1.25 s happens as the
		// shrink ends.
		_destroyChunksCall = DOVirtual.DelayedCall(0.25f, DestroyChunks);
		_disableTransformCall = DOVirtual.DelayedCall(1.25f, DisableTransform);
	}

	void DestroyChunks()
	{
		for (int idx = 0; idx < chunks.Length; idx++) 
		{
			chunks[idx].transform.DOScale(0, 1);
		}
	}

	void DisableTransform()
	{
		transform.gameObject.SetActive(false);
	}
}
