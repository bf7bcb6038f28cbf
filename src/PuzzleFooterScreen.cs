using UnityEngine;
using UnityEngine.UI;

public class PuzzleFooterScreen : BaseScreen
{
    public IconButton hintButton;

    public RectTransform orbsContainer;
    public Text orbsLabel;

    public void EnableButtons()
    {
        hintButton.EnableClick();
    }

    public void DisableButtons()
    {
        hintButton.DisableClick();
    }

    /// <summary>
    /// Shows at most "99+". The container width is the label width plus 40 of padding, never less
    /// than 70: a 50-wide label gives 90.
    /// </summary>
    public void UpdateOrbs()
    {
        orbsLabel.text = User.Instance.orbs > 99 ? "99+" : User.Instance.orbs.ToString();

        // The smallest with for the coints container is its min of 70
        // Otherwise, we want to increase from the width of the text + the padding
        var orbsContainerWidth = Mathf.Max(70.0f, orbsLabel.preferredWidth + 40.0f);
        orbsContainer.SetWidth(orbsContainerWidth);
    }

    #region Refreshers

    public void RefreshHintButton()
    {
        // Tutorial we should not have the ability to cheat
        if(!ApplicationGlobals.isLevelEditor && LevelManager.currentLevel.chapter.IsTutorial || 
           User.Instance.ftue)
        {
            hintButton.Hide();

            orbsContainer.Hide();
        }
        else
        {
            // Can resolve a level
            if (HintManager.isResolve)
            {
                hintButton.Disable();
            }
            // Reveal or resolve
            else
            {
                // Hint of resolve only enabled in easy mode

                var canResolve = !HintManager.isResolve && (ApplicationGlobals.isLevelEditor ? true : LevelManager.currentLevel.easyMode);

                // Hide the symbol reveal hint when no tiles with symbol are left
                var canShowSymbols = !HintManager.isReveal && PuzzleEntitiesManager.instance.HasSymbolsToShow();

                // If we can resolve of show symbols, show them.
                if (!canResolve && !canShowSymbols)
                {
                    hintButton.Disable();
                }
            }
        }
    }

    #endregion

    protected override void OnShow()
    {
        hintButton.OnButtonClick += OnHintClick;

        UpdateOrbs();

        // The orb count is refreshed when the hint overlay closes, because purchases there spend
        // orbs.
        PuzzleManager.instance.puzzleUI.hint.OnOverlayClose += OnHintOverlayClose;
    }

    protected override void OnHide()
    {
        hintButton.OnButtonClick -= OnHintClick;

        PuzzleManager.instance.puzzleUI.hint.OnOverlayClose -= OnHintOverlayClose;
    }

    private void OnHintClick()
    {
        PuzzleManager.instance.puzzleUI.hint.Show();
    }

    private void OnHintOverlayClose()
    {
        UpdateOrbs();
    }
}
