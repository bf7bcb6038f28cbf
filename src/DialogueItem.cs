/*
 * Animates one dialogue bubble. Initialize must run before any animation: it caches the
 * CanvasGroup and records the start position plus an end point 100 units lower. Showing resets the
 * position and fades alpha from 0 to 1 over 0.5 s. AnimateOut moves down and fades out together,
 * then hides the bubble and runs the optional callback.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DialogueItem : BaseComponent {
  #region Public Attributes

  public Text descriptionLabel;

  #endregion

  #region Private Attributes

  private CanvasGroup _group;

  private Vector2 _initialPosition;
  private Vector2 _finalPosition;

  #endregion

  #region Public Methods

  public void Initialize() {
    _group = GetComponent<CanvasGroup>();

    _initialPosition = rectTransform.anchoredPosition;
    // For example, a start of (0, 200) gives an end of (0, 100).
    _finalPosition = _initialPosition + new Vector2(0f, -100f);
  }

  public void AnimateIn(string description) {
    descriptionLabel.text = description;

    Show();
  }

  public void AnimateOut(UnityAction onComplete) {
    // The move and the fade both last 0.5 s. Only the fade carries the completion callback.
    rectTransform.DOAnchorPos(_finalPosition, 0.5f).SetEase(Ease.OutQuad);
    _group.DOFade(0f, 0.5f).SetEase(Ease.OutQuad).OnComplete(() => {
      Hide();

      if (onComplete != null) {
        onComplete();
      }
    });
  }

  public void ShowItem() {
    rectTransform.Show();
  }

  public void HideItem() {
    rectTransform.Hide();
  }

  #endregion

  #region Protected Methods

  protected override void OnShow() {
    // The position is reset because a previous AnimateOut left the bubble at the lower point.
    rectTransform.anchoredPosition = _initialPosition;

    // While dialogue is paused, the rect is hidden but the fade still runs, so ShowItem later
    // reveals the bubble at its faded-in alpha.
    if (DialogueManager.instance.isPaused) {
      HideItem();
    }

    _group.alpha = 0f;
    _group.DOFade(1f, 0.5f).SetEase(Ease.OutQuad);
  }

  protected override void OnHide() {}

  #endregion
}
