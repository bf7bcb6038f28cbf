/*
 * Legal screen that slides in from the right. Its privacy and terms buttons open the leave screen
 * with the matching address, and back slides the panel out again. Input is re-enabled only when
 * the slide-in tween completes, and it is disabled before the slide-out. Both tweens use
 * independent update, so they run even when the time scale is zero.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class LegalOverlay : BaseOverlay
{
    #region Properties
    private HeaderType formerHeaderType;
    private string privacyURL = "https://www.playstation.com/legal/terms-of-use/op-privacy-policy/";
    private string endUserURL = "https://www.playstation.com/legal/terms-of-use/op/";
    #endregion

    #region References
    public Text titleLabel;
    public Text descriptionLabel;
    public LabelButton privacyButton;
    public LabelButton termsButton;
    public IconButton backButton;
    #endregion

    #region Monobehaviour Functions

    /// <summary>
    /// When the application pauses, the main menu's close handler runs.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            ApplicationManager.instance.ui.mainMenu.OnCloseClick();
        }
    } 

    #endregion

    #region Base Classes
    protected override void OnInitialize()
    {
    }

    protected override void OnShow()
    {
        privacyButton.OnButtonClick += OnPrivacyClick;
        termsButton.OnButtonClick += OnTermsClick;
        backButton.OnButtonClick += OnBackClick;

        // Places the panel at x 2800 and then tweens its anchoredPosition to zero over 0.35 s.
        _rectTransform.SetX(2800f);
        _rectTransform.DOAnchorPos(Vector2.zero, 0.35f).SetUpdate(UpdateType.Normal, true).OnComplete(EnableInput);
    }

    protected override void OnHide()
    {
        privacyButton.OnButtonClick -= OnPrivacyClick;
        termsButton.OnButtonClick -= OnTermsClick;
        backButton.OnButtonClick -= OnBackClick;        
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Keeps the current y and moves x back to 2800. Hide runs only when the tween completes, so
    /// the panel stays up until it has left.
    /// </summary>
    private void AnimateOut()
    {
        DisableInput();
        Vector2 targetPos = new Vector2(2800f, _rectTransform.anchoredPosition.y);
        _rectTransform.DOAnchorPos(targetPos, 0.35f).SetUpdate(UpdateType.Normal, true).OnComplete(Hide);
    }

    private void DisableInput()
    {
        backButton.DisableClick();
        privacyButton.DisableClick();
        termsButton.DisableClick();
    }

    private void EnableInput()
    {
        backButton.EnableClick();
        privacyButton.EnableClick();
        termsButton.EnableClick();
    }

    private void OnPrivacyClick()
    {
        ApplicationManager.instance.ui.leave.SetURL(privacyURL);
        ApplicationManager.instance.ui.leave.Show();
    }

    private void OnTermsClick()
    {
        ApplicationManager.instance.ui.leave.SetURL(endUserURL);
        ApplicationManager.instance.ui.leave.Show();
    }

    /// <summary>
    /// Starts the main menu's return animation and this panel's slide-out at the same time.
    /// </summary>
    public void OnBackClick()
    {
        ApplicationManager.instance.ui.mainMenu.AnimateInFromHelp();
        AnimateOut();
    }
    #endregion
}
