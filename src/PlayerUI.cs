/*
 * Drives a character Animator found among the children. Screen changes set animator parameters,
 * and Update pins the animator root to its starting position each frame. The game-complete screen
 * starts an endless coroutine that picks random idle indices and answers debug keys.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class PlayerUI : GameBehaviour
{
    public const string PARAM_SCREEN = "Screen";
    public const string PARAM_HOME_EXIT = "Look Up";
	public const string PARAM_CELERBATION_TYPE = "Celebration_Type";
	public const string INT_IDLE_TYPE = "Idle_Index";

    public const float IDLE_RANDOMIZATION_INTERVAL = 0f;
	
	private Animator _animator;
	/// <summary>
	/// Captured once in SetProperties and written back every frame by Update.
	/// </summary>
	Vector3 rootPosition;

    void Awake()
    {
        SetProperties();
    }

	public void ShowEffects()
	{
        // Searched by name through the whole hierarchy on each call; a missing effect is ignored.
        Transform fx = transform.FindDeepChild("Home Cold Breath Effect");
        if (fx != null) fx.gameObject.SetActive(true);
	}
	
	public void HideEffects()
	{
        Transform fx = transform.FindDeepChild("Home Cold Breath Effect");
        if (fx != null) fx.gameObject.SetActive(false);
	}

	public void AnimateHome()
	{
		// Clearing the Look Up flag first keeps an earlier home exit from carrying into the new
		// state.
		ClearStates ();

		_animator.SetInteger(PARAM_SCREEN, 1);
	}

    public void AnimateHomeExit()
    {
		ClearStates ();

        _animator.SetBool(PARAM_HOME_EXIT, true);
    }
	
	public void AnimateGameComplete()
	{
        ClearStates();

		if (_animator != null) {
			_animator.SetInteger (PARAM_SCREEN, 2);
		}

		StartCoroutine(HandleIdleRandomization());
	}
	
    public void ClearStates()
    {
		if (_animator != null) {
			_animator.SetBool (PARAM_HOME_EXIT, false);
		}
    }

    private void SetProperties()
    {
		_animator = GetComponentInChildren<Animator>();

		if (_animator != null) {
			rootPosition = _animator.rootPosition;
		}
    }

    void Update()
    {
		if(_animator == null) {
			return;
		}

        _animator.rootPosition = rootPosition;
    }

	IEnumerator HandleIdleRandomization()
	{
		Animator CachedAnimator = _animator;

		// Loops until the object is disabled or destroyed; each call to AnimateGameComplete starts
		// another copy.
		while (true)
		{
            if (Input.GetKeyDown(KeyCode.J))
            {
				Transform t = CachedAnimator.GetBoneTransform(HumanBodyBones.Head);
				// Two yoyo loops scale the bone to 3 over 0.25 s and back over 0.25 s.
				if(t != null) t.DOScale(3, 0.25f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.InOutQuad).Play();
            }

            if (Input.GetKeyDown(KeyCode.K))
            {
                Transform t = CachedAnimator.GetBoneTransform(HumanBodyBones.LeftHand);
				if(t != null) t.DOScale(3, 0.25f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.InOutQuad).Play();
                
				t = CachedAnimator.GetBoneTransform(HumanBodyBones.RightHand);
				if(t != null) t.DOScale(3, 0.25f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.InOutQuad).SetUpdate(UpdateType.Late).Play();
            }

			yield return new WaitForSeconds(IDLE_RANDOMIZATION_INTERVAL);

			// Unity's int Range excludes the maximum, so values run from 0 to 100.
			int idleValue = UnityEngine.Random.Range(0, 101);

            if (CachedAnimator != null)
            {
                CachedAnimator.SetInteger(PlayerUI.INT_IDLE_TYPE, idleValue);
            }
		}
	}
}
