/*
 * Plays a one-shot "drag down" hint with hand, ring and arrow images: they fade in one after
 * another, slide 100 units down together, then fade out. Initialize must run first, because it
 * records each image's starting anchored position and derives its end position. OnPlayStart stops
 * any running tweens, resets alpha and position, and then schedules every fade and move up front,
 * each with its own delay. OnPlayEnd stops those tweens and hides all three images.
 */
using UnityEngine;
using UnityEngine.UI;


using DG.Tweening;

public class PuzzleDragDownGesture : PuzzleGestureItem
{
    //--------------------------------------------------
    // Attributes
    //--------------------------------------------------
    public Image ring;
    public Image arrow;

    /// <summary>
    /// Starting positions are read from the layout in Initialize. Every play snaps back to them, so
    /// repeated plays do not drift.
    /// </summary>
    Vector2 _handInitialPosition;
    Vector2 _ringInitialPosition;
    Vector2 _arrowInitialPosition;

    /// <summary>
    /// Each end position is its start shifted by -100 on y in anchored units. For example, a start
    /// of (40, 0) ends at (40, -100).
    /// </summary>
    Vector2 _handFinalPosition;
    Vector2 _ringFinalPosition;
    Vector2 _arrowFinalPosition;

    //--------------------------------------------------
    // Methods
    //--------------------------------------------------
    public override void Initialize()
    {
        base.Initialize();
        // The last tween in OnPlayStart ends at 2.1 + 0.25 = 2.35 s, which fits within this
        // 3-second value.
        _defaultPlayDuration = 3.0f;

        _handInitialPosition = hand.rectTransform.anchoredPosition;
        _ringInitialPosition = ring.rectTransform.anchoredPosition;
        _arrowInitialPosition = arrow.rectTransform.anchoredPosition;

        _handFinalPosition = _handInitialPosition + new Vector2( 0.0f, -100.0f );
        _ringFinalPosition = _ringInitialPosition + new Vector2( 0.0f, -100.0f );
        _arrowFinalPosition = _arrowInitialPosition + new Vector2( 0.0f, -100.0f );
    }

    //--------------------------------------------------
    // Commands
    //--------------------------------------------------
    protected override void OnPlayStart() 
    {
        // Fades target the Image and moves target its RectTransform, so both must be killed.
        // Otherwise a replay would leave an earlier delayed tween fighting the new one.
        DOTween.Kill( hand );
        DOTween.Kill( hand.rectTransform );
        DOTween.Kill( ring );
        DOTween.Kill( ring.rectTransform );
        DOTween.Kill( arrow );
        DOTween.Kill( arrow.rectTransform );

        float delay = 0.0f;
        hand.SetAlpha( 0.0f );
        ring.SetAlpha( 0.0f );
        arrow.SetAlpha( 0.0f );

        hand.rectTransform.anchoredPosition = _handInitialPosition;
        ring.rectTransform.anchoredPosition = _ringInitialPosition;
        arrow.rectTransform.anchoredPosition = _arrowInitialPosition;

        // show
        hand.DOFade( 1.0f, 0.25f ).SetEase( Ease.OutQuad );
        // Timeline: the hand fades in 0–0.25 s, the ring 0.25–0.5 s and the arrow 0.7–0.95 s. All
        // three move 0.8–1.8 s and fade out 2.1–2.35 s.
        delay = 0.25f;
        ring.DOFade( 1.0f, 0.25f ).SetDelay( delay ).SetEase( Ease.OutQuad );
        delay = 0.7f;
        arrow.DOFade( 1.0f, 0.25f ).SetDelay( delay ).SetEase( Ease.OutQuad );

        // drag down
        delay = 0.8f;
        // Same delay, duration and ease for all three, so they slide as one group.
        hand.rectTransform.DOAnchorPos( _handFinalPosition, 1.0f ).SetDelay( delay ).SetEase( Ease.OutQuad );
        ring.rectTransform.DOAnchorPos( _ringFinalPosition, 1.0f ).SetDelay( delay ).SetEase( Ease.OutQuad );
        arrow.rectTransform.DOAnchorPos( _arrowFinalPosition, 1.0f ).SetDelay( delay ).SetEase( Ease.OutQuad );

        // hide
        delay = 2.1f;
        hand.DOFade( 0.0f, 0.25f ).SetDelay( delay ).SetEase( Ease.OutQuad );
        ring.DOFade( 0.0f, 0.25f ).SetDelay( delay ).SetEase( Ease.OutQuad );
        arrow.DOFade( 0.0f, 0.25f ).SetDelay( delay ).SetEase( Ease.OutQuad );
    }

	protected override void OnPlayEnd() 
    {
        // Ending mid-play still has delayed fades pending. Killing them here stops them from
        // fading the images back in after they are hidden.
        DOTween.Kill( hand );
        DOTween.Kill( hand.rectTransform );
        DOTween.Kill( ring );
        DOTween.Kill( ring.rectTransform );
        DOTween.Kill( arrow );
        DOTween.Kill( arrow.rectTransform );

        hand.SetAlpha( 0.0f );
        ring.SetAlpha( 0.0f );
        arrow.SetAlpha( 0.0f );
    }
}
