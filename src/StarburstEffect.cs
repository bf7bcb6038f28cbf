/*
 * Creates the effect instance once, at world position (0, 2.5, 0), on FadeIn and hands it out
 * through GetEffect.
 */
using UnityEngine;

public class StarburstEffect : GameBehaviour 
{
	public Transform effect;
	public Transform effectInstance;

	public void Initialize()
	{
	}

	public void FadeIn()
	{
		if(effectInstance == null)
		{
			effectInstance = (Transform)Instantiate(effect, new Vector3(0, 2.5f, 0), Quaternion.identity);
		}
	}

	public Transform GetEffect()
	{
		return effectInstance;
	}
}
