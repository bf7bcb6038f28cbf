using UnityEngine;

public class RevealSmoke : MonoBehaviour {
	[SerializeField]
	private ParticleSystem spreadSmoke;
	
	//Finish this effect
	public void PlaySpread()
	{
		//Spread smoke effect
		spreadSmoke.Play();

		//Despawn after the longer of the system duration and the particle lifetime
		PuzzleManager.instance.pool.Despawn(transform, Mathf.Max(spreadSmoke.duration, spreadSmoke.startLifetime));
	}
}
