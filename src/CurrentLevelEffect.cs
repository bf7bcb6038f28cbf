/*
 * Animates every child Image as a ring of sparks that fly outward on endlessly repeating tweens.
 * Play places each child at an evenly spaced angle, 75 units from the centre, then loops a move
 * outward along that angle while squashing it and stepping through sprites. Stop kills those
 * tweens by their transform targets.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CurrentLevelEffect : MonoBehaviour
{
    [SerializeField] Sprite[] sprites;
    Image[] children;

    void Awake()
    {
        children = GetComponentsInChildren<Image>();
    }
    
    public void Play()
    {
        if (children == null)
        {
            children = GetComponentsInChildren<Image>();
        }

        for (int i = 0; i < children.Length; i++)
        {
            // This gives i / Length, so the last child stops short of a full turn: with 8 children
            // the angles are 0, 45, ... 315.
            float pct = Mathf.InverseLerp(0, children.Length, i);

            Tweener tween = null;
            Vector3 scale = Vector3.one;

            Image child = children[i];
            
            child.transform.localScale = scale;
            child.transform.localRotation = Quaternion.Euler(0, 0, pct * 360f);
            child.transform.localPosition = child.transform.localRotation * Vector3.right * 75;

            // A random distance, duration and delay per child keeps the sparks out of step.
            Vector3 end = child.transform.localRotation * Vector3.right * UnityEngine.Random.Range(140, 150);
            float duration = Random.Range(0.5f, 0.9f);
            float delay = Random.Range(0.25f, 1f);

            tween =
            child.transform.DOLocalMove(end, duration)
            .SetDelay(delay)
            .SetLoops(-1, LoopType.Restart).SetEase(Ease.OutQuad)
            .OnUpdate(() =>
            {
                float elapsedPct = tween.ElapsedPercentage(false);
                
                // The lambda captures scale, so only x shrinks from 1 to 0.42 over each loop.
                scale.x = Mathf.Lerp(1f, 0.42f, elapsedPct);
                // With 5 sprites, 0.6 elapsed gives round(2.4) = index 2.
                child.sprite = sprites[Mathf.RoundToInt(elapsedPct * (sprites.Length - 1))];
                child.transform.localScale = scale;
            })
            .OnStepComplete(() =>
            {
                // Each repeat picks a new distance and duration.
                end = child.transform.localRotation * Vector3.right * UnityEngine.Random.Range(140, 150);
                tween.ChangeEndValue(end, UnityEngine.Random.Range(0.5f, 0.9f));
            });
        }
    }

    public void Stop()
    {
        for (int i = 0; i < children.Length; ++i)
        {
            // This works because DOLocalMove uses the transform as its tween target.
            DOTween.Kill(children[i].transform);
        }
    }
}
