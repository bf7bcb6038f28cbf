/*
 * Overlay that lets the player finish the drop timer at once by paying orbs. Showing it labels the
 * button with the cost and hooks up both the button and the orb store's close event. The button
 * stays disabled until the slide-in finishes. With enough orbs a click pays and zeroes the timer;
 * otherwise it opens the store and tries the payment again when the store closes. OnHide removes
 * both handlers, so repeated shows do not stack them.
 */
using DG.Tweening;
using UnityEngine;

public class SullyDropNowOverlay : BaseScreen
{
    public IconLabelButton dropButton;

    private int _costForDrop = 1;

    public void SetCostForDrop(int newCost)
    {
        _costForDrop = newCost;
        dropButton.label.text = _costForDrop.ToString();
    }

    protected override void OnShow()
    {
        dropButton.label.text = _costForDrop.ToString();
        dropButton.OnButtonClick += OnDropClick;
    	// The button is re-enabled in OnAnimateInComplete, so it cannot be clicked mid-slide.
    	dropButton.DisableClick();
		AnimateIn();
        
        // Analytics are logged only outside the level editor, keyed by the current level's chapter
        // and index.
        if (!ApplicationGlobals.isLevelEditor) {
            ApplicationManager.instance.analyticsManager.LogPuzzleReviveDecision(LevelManager.currentLevel.chapter.index, LevelManager.currentLevel.index);
        }

		ApplicationManager.instance.ui.orbStore.OnOverlayClose += OnStoreClose;
    }

    protected override void OnHide()
    {
        dropButton.OnButtonClick -= OnDropClick;
		ApplicationManager.instance.ui.orbStore.OnOverlayClose -= OnStoreClose;
    }

    private void AnimateIn()
    {
        // Starts below the screen at y -200 and slides up to anchor (0, 470) over 0.25 s.
        _rectTransform.SetY(-200);
        _rectTransform.DOAnchorPos(new Vector2(0, 470), 0.25f)
                      .SetEase(Ease.OutQuad)
                      .OnComplete(OnAnimateInComplete);
    }

    private void OnAnimateInComplete()
    {
    	dropButton.EnableClick();
    }

    private void OnDropClick()
    {
    	// On payment: deduct the orbs, refresh the header, zero the timer, flag the footer to
    	// recheck drops, then hide.
    	if(User.Instance.orbs >= _costForDrop)
    	{
			User.Instance.UseOrbs(_costForDrop);
			ApplicationManager.instance.ui.header.UpdateStats(true);
    		SullyDropBehavior.SpeedUpDrop();
    		ApplicationManager.instance.ui.footer.shouldCheckSullyDrops = true;
    		Hide();
    	} else {
			ApplicationManager.instance.ui.orbStore.Show();

			// The footer stays disabled while the store is open.
			ApplicationManager.instance.ui.footer.Disable();
    	}
    }

    private void OnStoreClose()
    {
    	// If the player is still short after the store, nothing is charged and the overlay stays
    	// open.
    	if(User.Instance.orbs >= _costForDrop)
    	{
			User.Instance.UseOrbs(_costForDrop);
			ApplicationManager.instance.ui.header.UpdateStats(true);
    		SullyDropBehavior.SpeedUpDrop();
    		ApplicationManager.instance.ui.footer.shouldCheckSullyDrops = true;
    		Hide();
    	}
    }
}
