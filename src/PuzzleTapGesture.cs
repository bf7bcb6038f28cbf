/*
 * Plays a looping tap hint. The hand fades in, the ring appears and grows to 1.3 times its size
 * while fading, and the hand fades out at 1 s, all within a 2 s default cycle.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PuzzleTapGesture : PuzzleGestureItem
{
    public Image ring;

    #region PuzzleGestureItem methods

    public override void Initialize()
    {
        base.Initialize();

        _defaultPlayDuration = 2f;
    }

    protected override void OnPlayStart()
    {
        DOTween.Kill(hand);
        DOTween.Kill(ring);
        DOTween.Kill(ring.rectTransform);

        float delay = 0;

        hand.SetAlpha(0f);
        ring.SetAlpha(0f);

        // The previous cycle leaves the ring scaled to 1.3, so its scale is reset before it grows
        // again.
        ring.rectTransform.localScale = Vector3.one;

        hand.DOFade(1f, 0.25f).SetEase(Ease.OutQuad);

        delay = 0.25f;
        ring.DOFade(1f, 0.25f).SetDelay(delay).SetEase(Ease.OutQuad);
        ring.rectTransform.DOScale(1.3f, 0.5f).SetDelay(delay).SetEase(Ease.OutQuad);

        delay = 0.4f;
        ring.DOFade(0f, 0.15f).SetDelay(delay).SetEase(Ease.OutQuad);

        delay = 1f;
        hand.DOFade(0f, 0.25f).SetDelay(delay).SetEase(Ease.OutQuad);
    }

    protected override void OnPlayEnd()
    {
        DOTween.Kill(hand);
        DOTween.Kill(ring);
        DOTween.Kill(ring.rectTransform);

        hand.SetAlpha(0f);
        ring.SetAlpha(0f);
    }

    #endregion
}
