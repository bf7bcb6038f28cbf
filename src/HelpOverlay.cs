/*
 * Help menu overlay whose buttons open the puzzle help or FAQ screens or close the overlay.
 * Handlers are added in OnShow and removed in OnHide, so each show-hide pair leaves the buttons
 * unsubscribed again.
 */
using UnityEngine;

public class HelpOverlay : BaseOverlay
{
    #region References
    public LabelButton gameButton;
    public LabelButton cardButton;
    public LabelButton faqButton;
    public IconLabelButton backButton;
    #endregion

    #region BaseScreen Behaviour
    protected override void OnShow()
    {
        gameButton.OnButtonClick += OnGameClick;
        faqButton.OnButtonClick += OnFaqClick;
        backButton.OnButtonClick += OnBackClick;
    }

    protected override void OnHide()
    {
        gameButton.OnButtonClick -= OnGameClick;
        faqButton.OnButtonClick -= OnFaqClick;
        backButton.OnButtonClick -= OnBackClick;
    }
    #endregion

    #region Private Methods
    private void OnGameClick()
    {
        ApplicationManager.instance.ui.puzzleHelp.Show();
    }

    private void OnFaqClick()
    {
        ApplicationManager.instance.ui.faq.Show();
    }

    private void OnBackClick()
    {
        Hide();
    }
    #endregion
}
