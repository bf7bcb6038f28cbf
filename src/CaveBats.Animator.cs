/*
 * Plays one bat emitter's sound, then stops its animation one second before the clip ends and asks
 * the group for the next emitter when it ends.
 */
using UnityEngine;
using DG.Tweening;

public class CaveBats : MonoBehaviour
{
    public CaveBatsGroup caveBatsGroup;
	public SoundClip batSound;

	private Animator animator;
	
	void Awake()
	{
		animator = GetComponentInChildren<Animator>();
	}
	
	public void Emit()
	{
		batSound.Play();
		
		DOVirtual.DelayedCall(batSound.AudioItem.Clip.length-1.0f, StopEmit);
		DOVirtual.DelayedCall(batSound.AudioItem.Clip.length, caveBatsGroup.NextBats);
	}
	
	public void StopEmit()
	{
		animator.SetTrigger("StopEmit");
	}
	
	public void MuteBats()
	{
		batSound.FadeOut(1.2f);
	}
}
