/*
 * On every initialize, the armor pieces in _bodies are put back to the local pose recorded the
 * first time, then thrown with random impulses plus a push along the player's animator movement.
 * They shrink to nothing and the effect despawns. The first initialize records each body's local
 * position and rotation into _bodiesInfo by list index. After that, _bodies must keep the same
 * order and count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PlayerArmorEffect : PuzzleBaseEffect {
	private bool _initialized = false;
	
	public List<Rigidbody> 				_bodies;
	private List<BodyInfo>				_bodiesInfo;
	#region Private Instance Data
	private class BodyInfo
	{
		public Vector3 position;
		public Quaternion rotation;
	}
	#endregion

	#region AnimateArmorOff()
	public void AnimateArmorOff()
	{
		Vector3 position 			= transform.position;
		position.y 				   += 0.25f;
		Vector3 animate				= PuzzleEntitiesManager.instance.player.animator.animator.deltaPosition.normalized;

		float speed					= PuzzleEntitiesManager.instance.player.animator.animator.GetFloat("Speed");
		Vector3 force;
		float torque				= 5;
		foreach(Rigidbody body in _bodies)
		{
			force					= new Vector3(Random.Range(-1f, 1f), Random.Range(2f, 3f), Random.Range(-1f, 1f));

			// The push is scaled by animator speed. For example, a Speed of 1.5 adds 3 units along
			// the normalized deltaPosition direction.
			force					+= animate * (speed * 2.0f);
			body.isKinematic		= false;
			body.AddForce(force, ForceMode.Impulse);
			
			body.AddTorque(new Vector3(Random.value * torque, Random.value * torque, Random.value * torque), ForceMode.Impulse);
		}
		
		//Start the wait and destroy coroutine
		StartCoroutine(WaitAndDestroy());
	}
	#endregion

	protected override void OnInitialize ()
	{
		//First time setup
		if (!_initialized)
		{
			_bodiesInfo 		= new List<BodyInfo>();
		}

		int count 				= _bodies.Count;
		Rigidbody body;
		for (int i=0; i<count; i++)
		{
			body		= _bodies[i];
			if (!_initialized)
			{
				BodyInfo b 			= new BodyInfo();
				b.position			= body.transform.localPosition;
				b.rotation			= body.transform.localRotation;
				
				_bodiesInfo.Add(b);
			}	
			
			// Pieces stay kinematic while their pose is restored. Only AnimateArmorOff releases
			// them to physics.
			body.isKinematic 		= true;
			body.gameObject.SetActive(true);
			// This restore is matched by index to the info recorded on the first pass.
			body.transform.localRotation	= _bodiesInfo[i].rotation;
			body.transform.localPosition	= _bodiesInfo[i].position;
			// Scale must be reset because WaitAndDestroy tweens every piece down to zero.
			body.transform.localScale		= Vector3.one;
		}
		
		_initialized = true;
		
		//Animating a new instance. Make sure to reset
		AnimateArmorOff();
	}
	
	private IEnumerator WaitAndDestroy()
	{
		// The pieces fly for 0.5s, then start a 0.5s shrink, and Despawn runs 0.25s after that.
		yield return new WaitForSeconds(0.5f);
		
		foreach(Rigidbody body in _bodies)
		{
			//Sacle each body piece to appear as though they're poohfing away
			body.transform.DOScale(0, 0.5f);
		}
		
		yield return new WaitForSeconds(0.25f);
		Despawn();
	}
}
