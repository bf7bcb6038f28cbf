/*
 * Chest that falls in and then unlocks. Show must run first, because it fetches the Animator that
 * Unlock uses. Unlock starts the shake and plays a rattle at 0.5 s and the open sound at 1.5 s.
 * OnCrateOpen raises OnChestUnlocked only while an unlock is in progress.
 */
using System;
using System.Collections;
using UnityEngine;

public class SullyRewardChestItem : BaseComponent
{
    public Action OnChestUnlocked;

    public SoundClip audioDrop;
    public SoundClip audioRattle;
    public SoundClip audioOpen;

    public bool unlocked;

    private Animator _animator;
    private bool _unlocking;

    public void Remove()
    {
    }

    public void Show()
    {
        _animator = GetComponent<Animator>();
        _animator.SetBool("fall", true);

        audioDrop.Play();
    }

    public void Unlock()
    {
        _unlocking = true;
        _animator.SetBool("shake", true);
        unlocked = true;
        StartCoroutine(PlayAudioSequence());
    }

    private void OnCrateOpen()
    {
        if (_unlocking)
        {
            // The flag is cleared before the callback, so each Unlock raises OnChestUnlocked at
            // most once.
            _unlocking = false;
            if (OnChestUnlocked != null)
            {
                OnChestUnlocked();
            }
        }
    }

    private IEnumerator PlayAudioSequence()
    {
        yield return new WaitForSeconds(0.5f);
        audioRattle.Play();
        yield return new WaitForSeconds(1f);
        audioOpen.Play();
    }

    protected override void OnShow()
    {
    }

    protected override void OnHide()
    {

    }
}
