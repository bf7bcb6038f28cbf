using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Rigidbody))]
public class ResolveOrb : MonoBehaviour {
	private class OrbEvent : UnityEvent<ResolveOrb>
	{
		//Event subclass
	}

	#region Private Variables
	private Rigidbody body;
	private bool collideWithGround;

	//Events
	[SerializeField]
	private OrbEvent onHit = new OrbEvent();
	#endregion

	#region Serialized Variables
	[SerializeField]
	private float gravityScale = 2;
	[SerializeField]
	private float force = 2.5f;

	[SerializeField]
	private Vector3 torque = new Vector3(-30, 30, 10);

	[SerializeField]
	private float groundPosition = 0.45f;
	#endregion

	#region Built in Methods
	void Awake () {
		//Store a reference to the rigidbody attached
		body = GetComponent<Rigidbody>();
	}

	/// <summary>
	/// Each spawn starts held and motionless, with no pending hit.
	/// </summary>
	void OnSpawned()
	{
		body.isKinematic = true;
		body.velocity = Vector3.zero;
		body.angularVelocity = Vector3.zero;

		collideWithGround = false;
	}

	void FixedUpdate () {	
		//Only when not flying through the air
		if(!body.isKinematic)
		{
			//Use a fixed gravity to bump the speed down overall
			body.AddForce(Physics.gravity * gravityScale);

			//Get the position of the object
			Vector3 position = body.position;

			//Hit ground, stop throwing, disable kinematics and snap to position
			if(position.y <= groundPosition)
			{
				//Stop the motion and hold the orb in place
				body.velocity = Vector3.zero;
				body.angularVelocity = Vector3.zero;
				body.isKinematic = true;

				//Construct a new position so we can snap onto the ground
				Vector3 newPosition = transform.position;
				newPosition.y = groundPosition;

				//Assign the new position to the object and it's rigidbody
				transform.position = body.position = newPosition;

				//Notify we've hit the ground if we're suppose too
				if(collideWithGround)
				{
					//unflag collision
					collideWithGround = false;

					onHit.Invoke(this);

					//Deregister our delegate
					onHit.RemoveAllListeners();
				}
			}
		}
	}
	#endregion

	#region Public Methods
	public void Throw(Vector3 target)
	{
		Throw(target, null);
	}

	public void Throw(Vector3 target, UnityAction<ResolveOrb> onHit)
	{
		//Enable kinematics for now, will snap to ground when close
		body.isKinematic = false;
		// VelocityChange ignores mass. A target 2 units away with force 2.5 adds 5 units per
		// second toward it.
		body.AddForce((target - transform.position) * force, ForceMode.VelocityChange);

		//Punch a bit for fun
		body.AddRelativeTorque(torque, ForceMode.Impulse);

		//Always clear the event first!
		this.onHit.RemoveAllListeners();
		
		if(onHit != null)
		{
			collideWithGround = true;
			this.onHit.AddListener(onHit);
		}
		else
		{
			// A null callback means no hit event is raised.
			collideWithGround = false;
		}
	}
	#endregion
}
