/*
 * Hint shop overlay that offers reveal and resolve hints paid for with orbs. OnShow pauses the
 * puzzle and dialogues and shows the orbs header; outside the editor it also shows only the hints
 * still available. OnHide reverses this and pops the dialogue queue. A click spends orbs through
 * User.UseOrbs and applies the hint on success. Otherwise the overlay hides without its event and
 * opens the orb store; when the store closes, the same purchase is retried, and the overlay
 * reopens if it still fails.
 */
using UnityEngine;
using UnityEngine.UI;

using Calvano.UI;

using DG.Tweening;

public class PuzzleHintOverlay : BaseOverlay
{
    #region Components

    public CommonButton revealButton;
    public CommonButton resolveButton;
    public IconButton closeButton;

    #endregion

    #region Non Editor Assigned

    #region Booleans

    /// <summary>
    /// True when the store trip came from resolve and false for reveal, so OnStoreClose knows which
    /// hint to retry; reset on each show.
    /// </summary>
    private bool _buyingResolve = false;

    #endregion

    #endregion

    #region BaseOverlay

    protected override void OnShow()
    {
        _buyingResolve = false;

        _rectTransform.SetY(-2200);
        _rectTransform.DOAnchorPos(Vector2.zero, 0.35F).SetEase(Ease.OutCubic).SetDelay(0.2F);

        // Click Events
        revealButton.OnButtonClick += OnRevealClick;
        resolveButton.OnButtonClick += OnResolveClick;
        closeButton.OnButtonClick += OnCloseClick;

        // Footer
        PuzzleManager.instance.puzzleUI.overlay.Show();
        PuzzleManager.instance.puzzleUI.overlay.FadeIn(0.35F, 0, 0.9F);

        // Pause
        PuzzleManager.instance.Pause(false);
        DialogueManager.instance.Pause();

        ApplicationManager.instance.ui.header.SetHeader(HeaderType.Orbs, true, false);

        if(!ApplicationGlobals.isLevelEditor)
        {
            AdjustLayout();
            // The matching exit log later passes 0 for close, 1 for reveal and 2 for resolve.
            ApplicationManager.instance.analyticsManager.LogPuzzleCheatStore(LevelManager.currentLevel.chapter.index, LevelManager.currentLevel.index);
        }
    }

    protected override void OnHide()
    {
        revealButton.OnButtonClick -= OnRevealClick;
        resolveButton.OnButtonClick -= OnResolveClick;
        closeButton.OnButtonClick -= OnCloseClick;

        // Footer
        PuzzleManager.instance.puzzleUI.overlay.FadeOut(0.15F);

        PuzzleManager.instance.Resume();
        DialogueManager.instance.Unpause();
        ApplicationManager.instance.ui.header.SetHeader(HeaderType.None, false, false);

        DOVirtual.DelayedCall(0.5f, DialogueManager.instance.PopQueue);
    }

    #endregion

    #region Hints Behaviour

    private void ActivateReveal()
    {
        if (!ApplicationGlobals.isLevelEditor)
        {
            ApplicationManager.instance.analyticsManager.LogPuzzleCheatStoreExit(LevelManager.currentLevel.chapter.index, 
                                                                                 LevelManager.currentLevel.index, 1);
        }

        HintManager.SetReveal(true);

        // The reveal is applied through the player, then the footer is refreshed so its hint
        // button reflects the spent hint.
        PuzzleEntitiesManager.instance.player.Reveal();

        // After activating a reveal lets refresh the footer hind button
        PuzzleManager.instance.puzzleUI.footer.RefreshHintButton();


        // Close the overlay
        Hide();
    }

    /// <summary>
    /// Unlike reveal, resolve restarts the level instead of calling Hide.
    /// </summary>
    private void ActivateResolve()
    {
        if (!ApplicationGlobals.isLevelEditor)
        {
            ApplicationManager.instance.analyticsManager.LogPuzzleCheatStoreExit(LevelManager.currentLevel.chapter.index, 
                                                                                 LevelManager.currentLevel.index, 2);
        }

        HintManager.SetResolve(true);

        // After activating a resolve lets refresh the footer hind button
        PuzzleManager.instance.puzzleUI.footer.RefreshHintButton();

        PuzzleManager.instance.RestartLevel();
    }

    private void AdjustLayout()
    {
        // Same availability rules as the footer's RefreshHintButton: reveal only while symbols
        // remain to show, resolve only in easy mode, and neither once used.
        revealButton.SetVisible(!HintManager.isReveal && PuzzleEntitiesManager.instance.HasSymbolsToShow());
        resolveButton.SetVisible(!HintManager.isResolve && LevelManager.currentLevel.easyMode);
    }

    #endregion

    #region Click Callbacks

    private void OnRevealClick()
    {
        if (User.Instance.UseOrbs(ApplicationGlobals.HINT_REVEAL_COST))
        {
            ActivateReveal();
        }
        else
        {
            // Not enough orbs: the overlay leaves without its hide event and the store takes over;
            // OnStoreClose then retries the reveal.
            _buyingResolve = false;

            HideWithoutEvent();

            ApplicationManager.instance.ui.orbStore.OnOverlayClose += OnStoreClose;
            ApplicationManager.instance.ui.orbStore.Show();
        }
    }

    private void OnResolveClick()
    {
        if (User.Instance.UseOrbs(ApplicationGlobals.HINT_RESOLVE_COST))
        {
            ActivateResolve();
        }
        else
        {
            _buyingResolve = true;

            HideWithoutEvent();

            ApplicationManager.instance.ui.orbStore.OnOverlayClose += OnStoreClose;
            ApplicationManager.instance.ui.orbStore.Show();
        }
    }

    public void OnCloseClick()
    {
        if (!ApplicationGlobals.isLevelEditor)
        {
            ApplicationManager.instance.analyticsManager.LogPuzzleCheatStoreExit(LevelManager.currentLevel.chapter.index,
                                                                             LevelManager.currentLevel.index, 0);
        }

        Hide();
        PuzzleManager.instance.Resume();
    }

    #endregion

    #region Callbacks

    private void OnStoreClose()
    {
        // Unsubscribed first, so each store trip triggers a single retry.
        ApplicationManager.instance.ui.orbStore.OnOverlayClose -= OnStoreClose;

        // Retries the hint chosen before the trip; if orbs are still short, the overlay is shown
        // again rather than reopening the store.
        if (_buyingResolve)
        {
            if (User.Instance.UseOrbs(ApplicationGlobals.HINT_RESOLVE_COST))
                ActivateResolve();
            else
                Show();
        }
        else
        {
            if (User.Instance.UseOrbs(ApplicationGlobals.HINT_REVEAL_COST))
                ActivateReveal();
            else
                Show();
        }
    }

    #endregion
}
