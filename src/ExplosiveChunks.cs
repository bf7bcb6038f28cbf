using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Malee.Hive.Objects;
using DG.Tweening;

public class ExplosiveChunks : PuzzleBaseEffect {
	#region Serializable Fields
	public Transform[] chunks;
		
	public float yOffset;
	public float radius;
	public float power;
	public float upwardAdditionalForce;
	#endregion

	#region Private Variables
	private Rigidbody[] bodies;
	private TransformReference[] initialOrientations;
	#endregion

	#region Public Methods
	/// <summary>
	/// A null bodies array means the first use, so the rest poses are captured. A pooled reuse
	/// restores those poses instead.
	/// </summary>
	protected override void OnInitialize ()
	{
		//First time setup
		if(bodies == null)
		{
			SetUp();
		}
		//Animating a new instance. Make sure to reset
		else
		{
			Reset();
		}

		//Start the exploding
		StartCoroutine(HandleExplode());
	}

	private IEnumerator HandleExplode()
	{
		//Wait till the next phsyics setp
		yield return new WaitForSeconds(0);

		//Explode the body pieces
		Explode();
	}
	#endregion

	#region Private Methods
	private void Reset()
	{
		for (int i=0; i<bodies.Length; i++)
		{
			//Reset body velocity and enable kinematics
			bodies[i].velocity = Vector3.zero;
			// Kinematic chunks stay put until Explode releases them.
			bodies[i].isKinematic = true;

			//Restore orientations
			initialOrientations[i].Restore();
		}
	}

	private void SetUp()
	{
		bodies = new Rigidbody[chunks.Length];
		initialOrientations = new TransformReference[bodies.Length];

		for (int i=0; i<chunks.Length; i++)
		{
			Rigidbody body = chunks[i].GetComponent<Rigidbody>();

			body.velocity = Vector2.zero;
			body.isKinematic = true;

			bodies[i] = body;
			initialOrientations[i] = new TransformReference(body.transform);
		}
	}

	private void Explode()
	{
		//Find the position we will explode from
		Vector3 position = transform.position;
		position.y += yOffset;

		//Iterate through the body pieces and add explosion force from this object's position
		foreach(Rigidbody body in bodies)
		{
			//Enable gravity on the object
			body.isKinematic = false;

			if(body != null)
			{
				//Randomize the position a bit so pieces are more varied in direction
				Vector3 randomizedPosition = new Vector3(Random.Range(position.x-0.5f, position.x+0.5f),
														 Random.Range(position.y-0.5f, position.y+0.5f),
														 position.z);

				//Add exploding force to the piece
				body.AddExplosionForce(Random.Range(power-2, power+2), randomizedPosition, radius, upwardAdditionalForce, ForceMode.Impulse);
			}
		}

		//Start the wait and destroy coroutine
		StartCoroutine(WaitAndDestroy());
	}

	private IEnumerator WaitAndDestroy()
	{
		// The timeline runs 1.5 s of flight, then a 0.2 s shrink, then a 0.25 s wait so the shrink
		// ends before the despawn, 1.75 s in all.
		yield return new WaitForSeconds(1.5f);

		for (int i=0; i<bodies.Length; i++)
		{
			//Sacle each body piece to appear as though they're poohfing away
			bodies[i].transform.DOScale(0, 0.2f);
		}

		yield return new WaitForSeconds(0.25f);

		//If a pool manager exists, despawn the instance
		if(PuzzleManager.instance != null)
		{
			// Without a PuzzleManager the instance stays in the scene.
			PuzzleManager.instance.pool.Despawn(transform);
		}
	}
	#endregion
}
