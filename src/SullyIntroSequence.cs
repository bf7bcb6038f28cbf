/*
 * Holds the intro's sound clips; PlayRadio(0) plays the first squawk at once, and any other value
 * plays the second after 2.5 seconds.
 */
using DG.Tweening;
using UnityEngine;

public class SullyIntroSequence : MonoBehaviour
{
	public SoundClip introMusic;
	public SoundClip radioSquawk1;
	public SoundClip radioSquawk2;
	
	void Start()
	{
	}

	void Update()
	{
	}
	
	public void PlayRadio(int r)
	{
		if(r == 0)
		{
			radioSquawk1.Play();
		}
		else
		{
			DOVirtual.DelayedCall(2.5f, () => { radioSquawk2.Play(); });
		}
	}
}
