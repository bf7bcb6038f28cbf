using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CaveBats : MonoBehaviour {
	#region Private Variables
	ParticleSystem bats;
	#endregion

	#region Public Variables
	[Header("Sound Stuff")]
	public SoundClip batsSound;

	[Header("Emission Stuff")]
	public CaveBatsGroup caveBatsGroup;

	public int minEmit = 20;
	public int maxEmit = 30;

	public int secondEmitMin = 4;
	public int secondEmitMax = 8;

	public int minLoopTime = 20;
	public int maxLoopTime = 30;
	#endregion

	#region Built in Methods
	void Awake()
	{
		//Cache bats
		bats = gameObject.GetComponent<ParticleSystem>();
	}
	#endregion

	#region Public Methods
	public void Emit()
	{
		// Started by name so that StopCoroutine("EmitBats") in StopEmit can stop this same
		// coroutine.
		StartCoroutine("EmitBats");
	}

	IEnumerator EmitBats()
	{
		//Clear them bats for when we're changing decks
		bats.Stop();
		bats.Clear();

		//Emit first bats
		bats.Emit(Random.Range(minEmit, maxEmit));

		//Play bats sound if assigned
		if(batsSound != null)
		{
			batsSound.Play();
		}

		//Wait
		yield return new WaitForSeconds(1);

		//Emit second bats
		bats.Emit(Random.Range(secondEmitMin, secondEmitMax));

		//Wait before calling next set of bats
		yield return new WaitForSeconds(Random.Range(minLoopTime, maxLoopTime));
		
		//Start next set of bats
		caveBatsGroup.NextBats();
	}
	#endregion

	public void StopEmit()
	{
		StopCoroutine("EmitBats");

		if(bats != null)
		{
			bats.Stop();
			bats.Clear();
		}

		MuteBats();
	}

	public void MuteBats()
	{
		if(batsSound != null && batsSound.IsPlaying)
		{
			batsSound.Stop();
		}
	}
}
