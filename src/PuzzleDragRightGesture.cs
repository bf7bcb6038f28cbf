/*
 * Plays the rightward counterpart of the drag hint. The hand, ring and arrow fade in in turn,
 * slide 100 units right together and fade out, repeating every cycle. Positions captured in
 * Initialize are the reset point for every OnPlayStart, so Initialize has to run first. OnPlayEnd
 * kills the running tweens and hides all three images.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PuzzleDragRightGesture : PuzzleGestureItem
{
    public Image ring;
    public Image arrow;

    private Vector2 _handInitialPosition;
    private Vector2 _ringInitialPosition;
    private Vector2 _arrowInitialPosition;

    private Vector2 _handFinalPosition;
    private Vector2 _ringFinalPosition;
    private Vector2 _arrowFinalPosition;

    #region PuzzleGestureItem methods

    public override void Initialize()
    {
        base.Initialize();

        _defaultPlayDuration = 3f;

        _handInitialPosition = hand.rectTransform.anchoredPosition;
        _ringInitialPosition = ring.rectTransform.anchoredPosition;
        _arrowInitialPosition = arrow.rectTransform.anchoredPosition;

        // End positions are the start plus 100 on x, so (40, 0) becomes (140, 0).
        _handFinalPosition = _handInitialPosition + new Vector2(100, 0);
        _ringFinalPosition = _ringInitialPosition + new Vector2(100, 0);
        _arrowFinalPosition = _arrowInitialPosition + new Vector2(100, 0);
    }

    protected override void OnPlayStart()
    {
        // The Image carries the fade tweens and the RectTransform carries the move tweens. Killing
        // both keeps a half-finished cycle from running alongside the new one.
        DOTween.Kill(hand);
        DOTween.Kill(hand.rectTransform);

        DOTween.Kill(ring);
        DOTween.Kill(ring.rectTransform);

        DOTween.Kill(arrow);
        DOTween.Kill(arrow.rectTransform);

        float delay = 0;

        hand.SetAlpha(0f);
        ring.SetAlpha(0f);
        arrow.SetAlpha(0f);

        // Snapping back is needed because the previous cycle left the images at their final
        // positions.
        hand.rectTransform.anchoredPosition = _handInitialPosition;
        ring.rectTransform.anchoredPosition = _ringInitialPosition;
        arrow.rectTransform.anchoredPosition = _arrowInitialPosition;

        hand.DOFade(1f, 0.25f).SetEase(Ease.OutQuad);

        delay = 0.25f;
        ring.DOFade(1f, 0.25f).SetDelay(delay).SetEase(Ease.OutQuad);

        delay = 0.7f;
        arrow.DOFade(1f, 0.25f).SetDelay(delay).SetEase(Ease.OutQuad);

        // All three slide together from 0.8 s to 1.8 s, after the arrow has started fading in at
        // 0.7 s. They fade out from 2.1 s to 2.35 s, leaving the rest of the 3 s default cycle
        // empty.
        delay = 0.8f;
        hand.rectTransform.DOAnchorPos(_handFinalPosition, 1f).SetDelay(delay).SetEase(Ease.OutQuad);
        ring.rectTransform.DOAnchorPos(_ringFinalPosition, 1f).SetDelay(delay).SetEase(Ease.OutQuad);
        arrow.rectTransform.DOAnchorPos(_arrowFinalPosition, 1f).SetDelay(delay).SetEase(Ease.OutQuad);

        delay = 2.1f;
        hand.DOFade(0f, 0.25f).SetDelay(delay).SetEase(Ease.OutQuad);
        ring.DOFade(0f, 0.25f).SetDelay(delay).SetEase(Ease.OutQuad);
        arrow.DOFade(0f, 0.25f).SetDelay(delay).SetEase(Ease.OutQuad);
    }

    protected override void OnPlayEnd()
    {
        DOTween.Kill(hand);
        DOTween.Kill(hand.rectTransform);
        DOTween.Kill(ring);
        DOTween.Kill(ring.rectTransform);
        DOTween.Kill(arrow);
        DOTween.Kill(arrow.rectTransform);

        hand.SetAlpha(0f);
        ring.SetAlpha(0f);
        arrow.SetAlpha(0f);
    }

    #endregion
}
