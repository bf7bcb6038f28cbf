/*
 * Tweens a random child's local Z rotation with DOTween, repeating for as long as the coroutine
 * runs. Each pass waits a random interval, then picks a child, an offset and a duration from the
 * inspector ranges.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class RandomChildMotion : MonoBehaviour {

    public Vector2 range_MotionInterval;
    public Vector2 range_MotionDuration;
    public Vector2 range_MotionAmount;

    public int loops;

    public Ease easeType;

    // Use this for initialization
    void Start () {
        StartCoroutine(HandleMotion());
    }

    IEnumerator HandleMotion()
    {
        while(true)
        {
            float wait = Random.Range(range_MotionInterval.x, range_MotionInterval.y);

            yield return new WaitForSeconds(wait);

            // The integer Random.Range excludes its max, so index runs from 0 to childCount-1;
            // with no children, GetChild throws.
            int index = Random.Range(0, transform.childCount);

            Transform t = transform.GetChild(index);

            float motionAmount = Random.Range(range_MotionAmount.x, range_MotionAmount.y);
            float duration = Random.Range(range_MotionDuration.x, range_MotionDuration.y);

            Vector3 localRotation = t.localRotation.eulerAngles + new Vector3(0, 0, motionAmount);

            // Yoyo loops swing the child to the offset and back, and a loops value of -1 repeats
            // forever.
            t.DOLocalRotate(localRotation, duration).SetEase(easeType).SetLoops(loops, LoopType.Yoyo).Play();
        }
    }
}
