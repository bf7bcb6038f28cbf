/*
 * Modal help card for the puzzle. One of the SetData overloads must run before Show, because
 * OnShow reads the cached HelpData for the title, description and image. Showing the card pauses
 * the puzzle and dialogues, blocks new dialogues, dims the background and hides the header key
 * icon; hiding reverses these. The Continue button is what resumes the puzzle, because OnHide does
 * not.
 */
using UnityEngine;
using UnityEngine.UI;

using Calvano.UI;

using DG.Tweening;

public class PuzzleHelpDialogOverlay : BaseOverlay
{
    #region Components

    public Text titleLabel;
    public Text descriptionLabel;
    public ResourceImage image;
    public IconButton continueButton;

    #endregion

    #region Non Editor Assigned

    /// <summary>
    /// Remembers whether the key icon was active before the dialog hid it, so OnHide only
    /// re-enables an icon that was visible.
    /// </summary>
    private bool _showKey = false;

    #region Components
    private HelpData _data;

    #endregion

    #endregion

    #region Setup

    public void SetData()
    {
        _data = TutorialManager.GetLevelHelp();
    }


    public void SetData(Level.TutorialType type)
    {
        _data = TutorialManager.GetHelp(type);
    }


    #endregion

    #region BaseOverlay

    protected override void OnShow()
    {
        // Starts 2200 units below and slides to the anchored origin after 0.2s.
        _rectTransform.SetY(-2200);
        titleLabel.text = _data.title;
        descriptionLabel.text = _data.description;
        image.LoadImage("Help/" + _data.image, ApplicationManager.instance);

        continueButton.OnButtonClick += OnContinueClick;

        PuzzleManager.instance.puzzleUI.overlay.Show();

        PuzzleManager.instance.puzzleUI.overlay.FadeIn(0.35F, 0, 0.9F);
        PuzzleManager.instance.Pause(false);

        DialogueManager.instance.BlockDialogues();
        DialogueManager.instance.Pause();

        _showKey = PuzzleManager.instance.puzzleUI.header.keyIcon.gameObject.activeSelf;
        if (_showKey) PuzzleManager.instance.puzzleUI.header.keyIcon.gameObject.SetActive(false);

        _rectTransform.DOAnchorPos(Vector2.zero, 0.35F).SetEase(Ease.OutCubic).SetDelay(0.2F);
    }

    protected override void OnHide()
    {
        image.UnloadImage();

        continueButton.OnButtonClick -= OnContinueClick;

        PuzzleManager.instance.puzzleUI.overlay.FadeOut(0.15F);

        DialogueManager.instance.UnblockDialogues();
        DialogueManager.instance.Unpause();

        if (_showKey) PuzzleManager.instance.puzzleUI.header.keyIcon.gameObject.SetActive(true);

        // Queued dialogues resume half a second after closing, once they are unblocked.
        DOVirtual.DelayedCall(0.5f, DialogueManager.instance.PopQueue);
    }

    #endregion


    #region Click Callbacks

    public void OnContinueClick()
    {
        Hide();
        PuzzleManager.instance.Resume();
    }


    #endregion
}
