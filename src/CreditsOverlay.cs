/*
 * Builds and shows a scrollable credits panel. OnInitialize caches the ScrollRect, sizes and
 * places the scroll view, and fills the text with styled headings. OnShow subscribes the back
 * handler and slides the panel in from the right, and the back button is enabled only when that
 * slide finishes. A back click disables the button, asks the main menu to animate in, and slides
 * the panel back out to the right, calling Hide at the end.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CreditsOverlay : BaseOverlay {
  #region Public Attributes

  public IconButton backButton;

  public Text creditsText;

  public RectTransform scrollView;
  public RectTransform content;

  #endregion

  #region Private Attributes

  private ScrollRect _scrollRect;

  #endregion

  #region Protected Methods

  protected override void OnInitialize() {
    // Must be cached before ScaleScrollView, which reaches the vertical scrollbar through this
    // reference.
    _scrollRect = scrollView.GetComponent<ScrollRect>();

    ScaleScrollView();

    InitializeCredits();
  }

  protected override void OnShow() {
    backButton.OnButtonClick += OnBackClick;

    // Animate in
    _rectTransform.SetX(2800f);
    // The panel jumps to x 2800 and tweens to the anchored origin over 0.35 s. SetUpdate(true)
    // runs the tween on unscaled time, so it still plays when Time.timeScale is 0. Input comes
    // back only in the completion callback.
    _rectTransform.DOAnchorPos(Vector2.zero, 0.35f).SetUpdate(isIndependentUpdate: true).OnComplete(EnableInput);
  }

  protected override void OnHide() {
    // Undoes the subscription from OnShow, so showing the panel again does not attach the handler
    // a second time.
    backButton.OnButtonClick -= OnBackClick;
  }

  #endregion

  #region Private Methods

  private void InitializeCredits() {
    creditsText.text =
      "A very special thanks to all\n" +
      "those at Bluefin Works\n" +
      "\n\n\n" +
      "RENVATIA\n" +
      "\n" +
      "Alan Porter\n" +
      "Ben Carlow\n" +
      "Carl Denning\n" +
      "Dana Frey\n" +
      "Eli Grant\n" +
      "Finn Hollis\n" +
      "Gary Ivers\n" +
      "Hank Jessup\n" +
      "Ian Keller\n" +
      "Jon Lasker\n" +
      "Kyle Morrow\n" +
      "Liam Nash\n" +
      "Mark Orton\n" +
      "Ned Pike\n" +
      "Owen Quill\n" +
      "\n\n\n" +
      "SONY INTERACTIVE ENTERTAINMENT\n" +
      "\n" +
      "Paul Reyes\n" +
      "Quinn Sadler\n" +
      "Ray Tobin\n" +
      "Sean Upton\n" +
      "Tom Vance\n" +
      "\n\n\n" +
      "SPECIAL THANKS\n" +
      "\n" +
      "Uma Walsh\n" +
      "Vera Young\n" +
      "Will Zeller\n" +
      "Abe Norris\n" +
      "Bea Collins\n" +
      "Cody Marsh\n" +
      "Drew Fenton\n" +
      "Evan Lowe\n" +
      "Faye Dorsey\n" +
      "Glen Hart\n" +
      "Hugo Bell\n" +
      "\n\n\n" +
      "The entire team at Jalvivo\n" +
      "\n\n\n\n\n\n\n" +
      "This software was made with Unity.";

    // String.Replace swaps every occurrence, so the search text must match the literal above
    // exactly. Any other line containing the same text would get the size-60 coloured markup too.
    creditsText.text = creditsText.text.Replace("RENVATIA", "<size=60>" + UIUtil.GetColorText("RENVATIA", ApplicationGlobals.COLOR_UI_BROWN_LIGHT_HEX) + "</size>");
    creditsText.text = creditsText.text.Replace("SONY INTERACTIVE ENTERTAINMENT", "<size=60>" + UIUtil.GetColorText("SONY INTERACTIVE ENTERTAINMENT", ApplicationGlobals.COLOR_UI_BROWN_LIGHT_HEX) + "</size>");
    creditsText.text = creditsText.text.Replace("SPECIAL THANKS", "<size=60>" + UIUtil.GetColorText("SPECIAL THANKS", ApplicationGlobals.COLOR_UI_BROWN_LIGHT_HEX) + "</size>");
    creditsText.text = creditsText.text.Replace("This software was made with Unity.", "<size=60>" + UIUtil.GetColorText("This software was made with Unity.", ApplicationGlobals.COLOR_UI_BROWN_LIGHT_HEX) + "</size>");
  }

  private void ScaleScrollView() {
    Vector2 sizeDelta = scrollView.sizeDelta;
    // The height is fixed at 1320 whatever the screen size. The y below is -Device.height/2 +
    // 1320/2 + 50, so a Device.height of 1920 gives -960 + 660 + 50 = -250.
    sizeDelta.y = 1320f;
    scrollView.sizeDelta = sizeDelta;

    scrollView.SetY(-Device.height / 2f + scrollView.GetHeight() / 2f + 50f);

    Vector2 sizeDeltaDelta = _scrollRect.verticalScrollbar.GetComponent<RectTransform>().sizeDelta;
    // The scrollbar is kept 82 shorter than the view, for example 1320 - 82 = 1238.
    sizeDeltaDelta.y = sizeDelta.y - 82f;
    _scrollRect.verticalScrollbar.GetComponent<RectTransform>().sizeDelta = sizeDeltaDelta;
  }

  private void AnimateOut() {
    // The button is disabled before the slide starts, so a second click cannot start another tween
    // while this one runs.
    DisableInput();

    // Only x changes. The current y is kept, so the panel leaves horizontally.
    Vector2 finalPos = new Vector2(2800f, _rectTransform.anchoredPosition.y);

    // Hide is deferred until the panel reaches x 2800, again on unscaled time.
    _rectTransform.DOAnchorPos(finalPos, 0.35f).SetUpdate(isIndependentUpdate: true).OnComplete(Hide);
  }

  private void DisableInput() {
    backButton.DisableClick();
  }

  private void EnableInput() {
    backButton.EnableClick();
  }

  #endregion

  #region Event Handling

  public void OnBackClick() {
    // The main menu animation starts in the same frame as this panel's slide-out, so the two run
    // together.
    ApplicationManager.instance.ui.mainMenu.AnimateInFromHelp();
    AnimateOut();
  }

  #endregion
}
