/*
 * Offers a one-orb revive after a failed puzzle, with a 1.5-second countdown. OnShow resets the
 * countdown, hooks the button and slides the panel in. When the slide finishes, the button is
 * enabled and the countdown coroutine starts. If the countdown reaches zero, the level restarts
 * behind a fading overlay. A click stops the countdown and then revives for free in the level
 * editor, spends one orb, or opens the orb store, whose close retries the purchase or restarts.
 * OnHide unhooks both handlers.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

using DG.Tweening;

public class PuzzleReviveScreen : BaseScreen
{
	//--------------------------------------------------
	// Attributes
	//--------------------------------------------------
	public Image circle;
    public Text countdownLabel;
	public IconLabelButton reviveButton;
    
	/// <summary>
	/// Kept so OnReviveClick can stop the running countdown. It is set only in OnAnimateInComplete.
	/// </summary>
	private Coroutine _timerRoutine;
    private Tweener _circleTween;

	//--------------------------------------------------
	// Events
	//--------------------------------------------------
	protected override void OnShow() 
	{
		// The countdown starts at 3, and the button label shows the cost of one orb.
		circle.fillAmount = 0.0f;
        countdownLabel.text = 3.ToString();
        reviveButton.label.text = 1.ToString();
		// Subscribed on every show and removed in OnHide, so the handler is never attached twice.
		reviveButton.OnButtonClick += OnReviveClick;

		// Click stays off until the slide-in completes. This guarantees _timerRoutine exists
		// before OnReviveClick can call StopCoroutine on it.
		reviveButton.DisableClick();
		AnimateIn();

        ApplicationManager.instance.ui.header.SetHeader( HeaderType.Orbs, true 
            , false );

        if (!ApplicationGlobals.isLevelEditor)
        {
            ApplicationManager.instance.analyticsManager.LogPuzzleReviveDecision( LevelManager.currentLevel.chapter.index
                , LevelManager.currentLevel.index );
        }
	}

	protected override void OnHide() 
	{
		reviveButton.OnButtonClick -= OnReviveClick;
        ApplicationManager.instance.ui.header.SetHeader( HeaderType.None, false, false );
        ApplicationManager.instance.ui.orbStore.OnOverlayClose -= OnStoreClose;
	}

	//--------------------------------------------------
	// AnimateIn
	//--------------------------------------------------
	private void AnimateIn()
	{
		// The panel starts at y -200 and rises to y 200 over 0.25 s.
		_rectTransform.SetY( -200.0f );
		_rectTransform.DOAnchorPos( new Vector2( 0.0f, 200.0f ), 0.25f ).SetEase( Ease.OutQuad ).OnComplete( OnAnimateInComplete );
	}

	//--------------------------------------------------
	// ExecuteTimer
	//--------------------------------------------------
	private IEnumerator ExecuteTimer()
	{
		// The 1.5 s fill matches three 0.5 s waits, so the label steps 3, 2, 1, 0 as the ring
		// completes.
		circle.DOFillAmount( 1.0f, 1.5f ).SetEase( Ease.Linear );
		
		yield return new WaitForSeconds( 0.5f );
		countdownLabel.text = 2.ToString();

		yield return new WaitForSeconds( 0.5f );
		countdownLabel.text = 1.ToString();

		yield return new WaitForSeconds( 0.5f );
		countdownLabel.text = 0.ToString();
		// Disabled at zero so a late click cannot revive while the restart is underway.
		reviveButton.DisableClick();
        ApplicationManager.instance.ui.header.SetHeader( HeaderType.None, false, false );

        PuzzleManager.instance.puzzleUI.overlay.Show();
        PuzzleManager.instance.puzzleUI.overlay.FadeIn( 1.0f );
		// Waits out the 1 s fade so the level reset happens behind the overlay.
		yield return new WaitForSeconds( 1.0f );
		DOTween.Kill( circle, false );
        PuzzleManager.instance.RestartLevel();
        Hide();
	}

    //--------------------------------------------------
    // RestartLevel
    //--------------------------------------------------
    private IEnumerator RestartLevel()
    {
        PuzzleManager.instance.puzzleUI.overlay.Show();
        PuzzleManager.instance.puzzleUI.overlay.FadeIn( 1.0f );

        yield return new WaitForSeconds( 1.0f );

        PuzzleManager.instance.RestartLevel();
        Hide();
    }

    //--------------------------------------------------
    // ActivateRevive
    //--------------------------------------------------
    private void ActivateRevive()
    {
        // Reached only after UseOrbs(1) has succeeded, so the header stats are refreshed before
        // reviving.
        ApplicationManager.instance.ui.header.UpdateStats( false );
        PuzzleManager.instance.Revive();
        Hide();

        if (!ApplicationGlobals.isLevelEditor)
        {
            ApplicationManager.instance.analyticsManager.LogPuzzleRevivePurchase( LevelManager.currentLevel.chapter.index
                , LevelManager.currentLevel.index );
        }
    }

	//--------------------------------------------------
	// OnReviveClick
	//--------------------------------------------------
	private void OnReviveClick() 
	{
		// The fill and countdown stop first, so the timer cannot restart the level while a
		// purchase or the store is in progress.
		DOTween.Kill( circle, false );
		StopCoroutine( _timerRoutine );

		// In the level editor the revive is free and no analytics event is sent.
		if ( ApplicationGlobals.isLevelEditor )
		{
			PuzzleManager.instance.Revive();
			Hide();
		}

        else if (User.Instance.UseOrbs(1))
		{
            ActivateRevive();
		}

		else 
		{
			// Added only on this path. OnStoreClose removes it itself, and OnHide also removes it
			// in case the screen hides first.
			ApplicationManager.instance.ui.orbStore.OnOverlayClose += OnStoreClose;
			ApplicationManager.instance.ui.orbStore.Show(); 
		}
	}

	//--------------------------------------------------
	// OnAnimateInComplete
	//--------------------------------------------------
	private void OnAnimateInComplete() 
	{
		reviveButton.EnableClick();
		_timerRoutine = StartCoroutine( ExecuteTimer() );
	}

	private void OnStoreClose() 
	{
		ApplicationManager.instance.ui.orbStore.OnOverlayClose -= OnStoreClose;

        // Tries the one-orb purchase again after the store closes. If there are still too few
        // orbs, the level restarts and a decline is logged.
        if (User.Instance.UseOrbs(1))
        {
            ActivateRevive();
        }

        else 
		{
			StartCoroutine( RestartLevel() );

            if ( !ApplicationGlobals.isLevelEditor )
            {
                ApplicationManager.instance.analyticsManager.LogPuzzleReviveDecline( LevelManager.currentLevel.chapter.index
                    , LevelManager.currentLevel.index );
            }
		}
	}
}
