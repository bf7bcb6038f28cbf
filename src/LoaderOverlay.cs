/*
 * Shared loading overlay with three modes: Loader shows a spinner and fixed text, Message shows a
 * spinner with the caller's text, and Input shows the text with a close button. A message of
 * exactly LOADING NEWS... hides the backdrop and pins the overlay to the news panel's position.
 * Update re-applies that position every frame until the overlay hides.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoaderOverlay : BaseOverlay
{
    #region Actions
    public System.Action OnClose;
    #endregion

    #region Properties
    public enum LoaderType
    {
        Loader,
        Message,
        Input
    }
    private LoaderType _type;
    private bool matchNewsPos = false;
    #endregion

    #region References
    public Image spinner;
    public Text titleLabel;
    public LabelButton closeButton;
    public GameObject background;
    #endregion

    #region Callbacks
    /// <summary>
    /// The spinner and close button are hidden first, so only the chosen mode's parts remain. The
    /// news check compares the raw message before upper-casing, so a lower-case "loading news..."
    /// does not match.
    /// </summary>
    public void SetType(LoaderType type, string message = "")
    {
        _type = type;
        spinner.Hide();
        closeButton.Hide();

        if (_type == LoaderType.Loader)
        {
            spinner.Show();
            titleLabel.text = "LOADING...";
        }
        else if (_type == LoaderType.Message)
        {
            spinner.Show();
            titleLabel.text = message.ToUpper();
        }
        else if (_type == LoaderType.Input)
        {
            titleLabel.text = message.ToUpper();
            closeButton.Show();
        }

        if (message == "LOADING NEWS...")
        {
            matchNewsPos = true;
            background.SetActive(false);
            _rectTransform.position = MainManager.instance.mainUI.news.GetComponent<RectTransform>().position;
        }
        else
        {
            background.SetActive(true);
        }

        Show();
    }
    #endregion

    #region BaseScreen Behaviour
    protected override void OnShow()
    {
        closeButton.OnButtonClick += OnCloseClick;
    }

    /// <summary>
    /// OnClose fires on every hide, not only after a close-button click, and the news pinning is
    /// cleared.
    /// </summary>
    protected override void OnHide()
    {
        titleLabel.text = string.Empty;
        closeButton.OnButtonClick -= OnCloseClick;
        
        if (OnClose != null)
            OnClose();

        matchNewsPos = false;
    }
    #endregion

    #region MonoBehaviour Behaviour
    private void Update()
    {
        if (spinner.IsActive())
        {
            Vector3 rot = spinner.rectTransform.localEulerAngles;
            rot.z += 15f;
            spinner.rectTransform.localEulerAngles = rot;
        }

        // Copies the news panel's world position every frame while matchNewsPos is set.
        if (matchNewsPos)
        {
            _rectTransform.position = MainManager.instance.mainUI.news.GetComponent<RectTransform>().position;
        }
    }
    #endregion

    #region Private Functions
    private void OnCloseClick()
    {
        Hide();
    }
    #endregion
}
