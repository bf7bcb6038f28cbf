using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Malee.Hive.Objects;

/// <summary>
/// Moves chunks by hand each frame, without rigidbodies, so the result does not depend on physics
/// settings.
/// </summary>
public class ExplosiveSimple : PuzzleBaseEffect {
	#region Private Variables
	[SerializeField]
	private Chunk[] chunks;
	/// <summary>
	/// Separates the first capture of chunk poses from a reset on pooled reuse.
	/// </summary>
	private bool initialized = false;

	//The start time of this effect
	private float startTime;
	#endregion

	#region Public Fields
	public float yOffset;
	public float radius;
	public float power;
	public float upwardAdditionalForce;
	#endregion

	[System.Serializable]
	private class Chunk
	{
		[Range(0.01f, 10)]
		public float mass = 1;

		public Transform transform;
		
		private Vector3 velocity;
		private Vector3 position;
		private Vector3 axis;
		private Vector3 scale;
		
		private TransformReference orientation;
		
		private float gravity;

		private float rotationSpeed;
		
		public void Initialize()
		{
			//Cache the world gravity
			gravity = Physics.gravity.y;

			//Cache the initial local orientation of the chunk
			orientation = new TransformReference(transform);
		}
		
		public void Explode(float power, float radius, float upwardsModifier, Vector3 pos)
		{
			//Calculate the position and distance of this chunk from the explosion position
			position = transform.position;
			float distance = Vector3.Distance(position, pos);
			
			//Find out how the power of the explosion over ourself (1 = Directly in explosion, 0 = At the edge of the explosion and beyond)
			float powerMod = 1-Mathf.InverseLerp(0, radius, distance);

			//Maintain floor so chunks don't fall
			pos.y -= upwardsModifier;

			//Direction of the force is in center to our position
			Vector3 direction = (position - pos).normalized;

			//Set velocity from arbitrary values
			velocity = (direction * (powerMod * power))/mass;

			//Calculate the rotated point around the center and then use the resulting direction to have a reliable axis
			axis = Vector3.Cross(direction, transform.parent.InverseTransformPoint(position).normalized);
			
			//Ensure scale is maintained
			scale = Vector3.one;

			//Speed of rotation from 0 to 360 degrees
			rotationSpeed = powerMod * 360;
		}

		public void Restore()
		{
			orientation.Restore();
		}

		/// <summary>
		/// This is not a Unity message. OnUpdate calls it with a lifetime that falls from 1 to 0.
		/// </summary>
		public void Update(float dt, float lifetime)
		{
			//Move the transform based off of velocity
			transform.Translate(velocity * dt, Space.World);

			//Rotate the chunk
			transform.Rotate(axis, rotationSpeed * dt);

			//Only scale down during last full second
			if(lifetime < 1)
			{
				scale.x = scale.y = scale.z = Mathf.Lerp(0, 1, lifetime);
				// Scale is written only while shrinking, so a full lifetime leaves the restored
				// scale untouched.
				transform.localScale = scale;
			}

			//Add gravity to the transform
			velocity.y += gravity * dt;
		}
	}

	#region Public Methods
	protected override void OnInitialize ()
	{
		//Call base initialize
		base.OnInitialize();

		//Determine if this is the first time we're animating this explosive
		if(!initialized)
		{
			SetUp();
		}
		else
		{
			// Restores each chunk's pose from its first Initialize.
			Reset();
		}

		//Explode the bits
		Explode();
	}

	private void Reset()
	{
		for (int i=0, m=chunks.Length; i<m; i++)
		{
			//Restore the chunk
			chunks[i].Restore();
		}
	}

	private void SetUp()
	{
		//At the end of this method we are considered initialized
		initialized = true;

		for (int i=0, m=chunks.Length; i<m; i++)
		{
			//Initialize the bit(s)
			chunks[i].Initialize();
		}
	}

	private void Explode()
	{
		//Calculate position from root and have this in the middle of the explosion
		Vector3 position = transform.position;
		position.y += yOffset;

		for (int i=0, m=chunks.Length; i<m; i++)
		{
			//Set a small range explosion for each chunk
			Vector3 local = new Vector3(Random.Range(position.x-0.5f, position.x+0.5f),
			                            position.y,
			                            Random.Range(position.z-0.5f, position.z+0.5f));

			chunks[i].Explode(Random.Range(power-2, power+2), radius, upwardAdditionalForce, local);
		}

		//Cache start time
		startTime = Time.time;

		//Start waiting till destroyed
		StartCoroutine(WaitAndDestroy());
	}
	#endregion

	#region Protected Methods
	protected override void OnUpdate()
	{
		float dt 		= Time.deltaTime;
		// The lifetime is 1 until 1.3 s after the explosion, then falls to 0 at 1.5 s. At 1.4 s it
		// is 0.5, so chunks are half scale.
		float lifetime 	= 1-Mathf.InverseLerp(startTime + 1.3f, startTime + 1.5f, Time.time);

		for (int i=0, m=chunks.Length; i<m; i++)
		{
			//Update the bit
			chunks[i].Update(dt, lifetime);
		}
	}
	#endregion

	private IEnumerator WaitAndDestroy()
	{
		// Waits until after the shrink reaches 0 at 1.5 s.
		yield return new WaitForSeconds(1.75f);

		//If a pool manager exists, despawn the instance
		if(PuzzleManager.instance != null)
		{
			PuzzleManager.instance.pool.Despawn(transform);
		}
	}
}
