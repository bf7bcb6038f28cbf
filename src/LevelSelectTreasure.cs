/*
 * Flies a treasure mesh from where it sits to the canvas position of a target over duration
 * seconds, growing, curving and spinning on the way. At the end it hides the mesh and fires a
 * burst. The caller's onComplete is run by a separate coroutine after the same duration, not by
 * the tween chain.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.Events;

using DG.Tweening;

public class LevelSelectTreasure : MonoBehaviour {

    public ParticleSystem trail;
    public ParticleSystem burst;

    [SerializeField]
    private MeshRenderer meshRenderer;

    [Range(0f, 1f)]
    public float scaleUpTime = 0.2f;
    [Range(0f, 1f)]
    public float scaleEndTime = 0.8f;

    public float duration = 3f;

    public float toScale = 800f;
    public float endScale = 300f;
    public float zDistance = 5f;

    public void Play (Transform target, UnityAction onComplete) {
        meshRenderer.enabled = true;

        trail.Play ();

        Vector3 pos = ApplicationManager.instance.WorldToCanvas (target.position, MainManager.instance.mainUI.canvas);

        transform.localScale = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        // The phases are fractions of duration. With the defaults, 3 × 0.2 = 0.6 s grows the mesh
        // to toScale and 3 × 0.8 = 2.4 s shrinks it to endScale, leaving a 0 s hold between them.
        float upTime = duration * this.scaleUpTime;
        float endTime = duration * scaleEndTime;
        Vector3 addScale = new Vector3 (toScale, toScale * 1.35f, toScale);
        Vector3 endScale = new Vector3 (this.endScale, this.endScale * 1.35f, this.endScale);

        Sequence seq = DOTween.Sequence ();
        seq.Append (transform.DOScale (addScale, upTime).SetEase (Ease.OutQuad));
        seq.AppendInterval (duration - (upTime + endTime));
        seq.Append (transform.DOScale (endScale, endTime).SetEase (Ease.InCubic));
        seq.Play ();

        Vector3[] path = new Vector3[2];
        // The single control point is the midpoint of start and target, pushed zDistance along
        // negative z, so the Catmull-Rom path bends out of the canvas plane.
        path[0] = ((pos + transform.position) / 2) + (Vector3.back * zDistance);
        path[1] = pos;

        transform.DOPath (path, duration, PathType.CatmullRom, PathMode.Ignore, 10, null).SetEase (Ease.OutCubic).OnComplete (PlayEnd);
        transform.DOLocalRotate (Vector3.up * (360f * 3), duration, RotateMode.LocalAxisAdd).SetEase (Ease.InOutCubic);

        StartCoroutine (WaitForEnd (this.duration, onComplete));
    }

    private IEnumerator WaitForEnd (float duration, UnityAction onComplete) {
        yield return new WaitForSeconds (duration);

        onComplete?.Invoke ();
    }

    private void PlayEnd () {
        if (isActiveAndEnabled)
            burst.Play ();

        meshRenderer.enabled = false;
    }
}
