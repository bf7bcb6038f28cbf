/*
 * Plays a looping hint that traces a path of tiles. The whole item is anchored at the first path
 * point and the hand and ring fade in. A coroutine then walks the anchors through each point
 * before fading both images out. SetPath must be called before play, since OnPlayStart reads
 * _path[0].
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PuzzleDragPathGesture : PuzzleGestureItem
{
    public Image ring;

	private Vector2 _handInitialPosition;
    private Vector2 _ringInitialPosition;

    #region PuzzleGestureItem methods

    public override void Initialize()
    {
        base.Initialize();

        _defaultPlayDuration = 4.25f;

        _handInitialPosition = this.hand.rectTransform.anchoredPosition;
        _ringInitialPosition = this.ring.rectTransform.anchoredPosition;
    }

    protected override void OnPlayStart()
    {
        DOTween.Kill(hand);
        DOTween.Kill(hand.rectTransform);

        DOTween.Kill(ring);
        DOTween.Kill(ring.rectTransform);

        float delay = 0;

        // Setting anchorMin and anchorMax to the same viewport point pins the item to that spot on
        // screen.
        this.rectTransform.anchorMin = _path[0];
        this.rectTransform.anchorMax = _path[0];

        hand.SetAlpha(0f);
        ring.SetAlpha(0f);

        ring.rectTransform.localScale = Vector3.one;

        hand.DOFade(1f, 0.25f).SetEase(Ease.OutQuad);

        delay = 0.25f;
        ring.DOFade(1f, 0.25f).SetDelay(delay).SetEase(Ease.OutQuad);

        delay = 0.2f;
        StartCoroutine(MovePoints(delay));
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

    /// <summary>
    /// For five points the timing is a 0.2 s delay, five legs of 0.175 s, then 0.1 s. The fade-out
    /// therefore starts about 1.175 s in and ends by 1.425 s, within the 4.25 s default cycle. The
    /// first leg moves to _path[0], where the item already sits.
    /// </summary>
    private IEnumerator MovePoints(float delay)
    {
        yield return new WaitForSeconds(delay);

        Vector2 minPoint = _path[0];
        Vector2 maxPoint = _path[0];

        foreach (Vector2 point in _path)
        {
			// Each tween starts from whatever the captured variable holds at that moment, so
			// consecutive legs chain on from where the last one stopped. The 0.176 s tween
			// slightly outlasts the 0.175 s wait.
			DOTween.To(() => minPoint, x => minPoint = x, point, 0.176f)
                                .OnUpdate(()=> { this.rectTransform.anchorMin = minPoint; })
                                .SetEase(Ease.Linear);

            DOTween.To(() => maxPoint, x => maxPoint = x, point, 0.176f)
                                .OnUpdate(()=> { this.rectTransform.anchorMax = maxPoint; })
                                .SetEase(Ease.Linear);

            yield return new WaitForSeconds(0.175f);
        }

        yield return new WaitForSeconds(0.1f);

    	hand.DOFade(0f, 0.25f).SetEase(Ease.OutQuad);
		ring.DOFade(0f, 0.25f).SetEase(Ease.OutQuad);
    }
}
