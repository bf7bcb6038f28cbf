/*
 * Startup loading overlay. SetMessage sets an upper-cased title and shows the overlay. OnShow
 * loads a randomly chosen background image and fades it in once it has loaded. OnHide unloads the
 * image and clears the title.
 */
using DG.Tweening;
using Calvano.UI;
using UnityEngine;
using UnityEngine.UI;

public class InitialLoaderOverlay : BaseOverlay
{
    public ResourceImage image;
    public Image spinner;
    public Text titleLabel;

    public void SetMessage(string message = "")
    {
        titleLabel.text = message.ToUpper();
        Show();
    }

    #region BaseScreen Behaviour
    protected override void OnShow()
    {
        image.OnImageLoaded += OnImageLoaded;
        LoadImage();
    }

    protected override void OnHide()
    {
        image.OnImageLoaded -= OnImageLoaded;
        image.UnloadImage();

        titleLabel.text = string.Empty;
    }
    #endregion

    #region MonoBehaviour Behaviour
    /// <summary>
    /// Turns the spinner 15 degrees per frame, so its speed follows the frame rate.
    /// </summary>
    private void Update()
    {
        if (spinner.IsActive())
        {
            Vector3 rot = spinner.rectTransform.localEulerAngles;
            rot.z += 15f;
            spinner.rectTransform.localEulerAngles = rot;
        }
    }
    #endregion

    #region Private Methods

    private void LoadImage()
    {
        // Random.Range with int arguments excludes the upper bound, so the suffix is 1 to 4.
        string imagePath = "Initial Loader/loading-start-0" + Random.Range(1, 5);

        image.LoadImage(imagePath, null);
    }

    private void OnImageLoaded()
    {
        // Alpha is zeroed before the 0.75 s fade so the image never appears at full opacity at
        // once.
        image.content.SetAlpha(0);

        image.content.DOFade(1, 0.75f);
    }
    #endregion
}
