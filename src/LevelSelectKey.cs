/*
 * Flies a key mesh to a UI target along a curved path, growing, spinning and pulsing a light as it
 * goes. Play builds four waypoints. Three are offsets from the key's viewport position turned into
 * world points by the UI camera, and the last is the target mapped onto the main canvas. Path,
 * scale, rotation and light tweens then run over duration. When the path ends the mesh hides and a
 * burst plays, while a separate coroutine calls onComplete after duration seconds.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(MeshRenderer))]
public class LevelSelectKey: MonoBehaviour
{
    public Vector3 curve1Offset;
    public Vector3 curve2Center;
    public Vector3 curve3Offset;
    public AnimationCurve pathCurve;
    public float duration = 3;

    [Space(10)]
    public ParticleSystem burst;
    public ParticleSystem trail;

    MeshRenderer meshRenderer;

    private void Awake()
    {
        meshRenderer = GetComponent<MeshRenderer>();
    }

    public void Play(Transform target, Light keyLight, UnityAction onComplete)
    {
        meshRenderer.enabled = true;
        trail.Play();

        float planeDistance = MainManager.instance.ui.canvas.planeDistance;
        Vector3 viewportKeyPos = ApplicationManager.instance.uiCamera.WorldToViewportPoint(transform.position);
        Vector3 viewportGoalPos = ApplicationManager.instance.WorldToCanvas(target.position, MainManager.instance.mainUI.canvas);

        var path = new System.Collections.Generic.List<Vector3>();
        Vector3 viewportCurve1Offset = curve1Offset;
        // The first point's x is kept at or above 0.1 of the viewport and its y inside 0 to 1.
        viewportCurve1Offset.x = Mathf.Max(viewportKeyPos.x + viewportCurve1Offset.x, 0.1f);
        viewportCurve1Offset.y = Mathf.Clamp(viewportKeyPos.y + viewportCurve1Offset.y, 0, 1);
        // z is the distance from the camera, so a z of 1 with planeDistance 100 puts the point 100
        // units out.
        viewportCurve1Offset.z *= planeDistance;

        Vector3 viewportCurve2Offset = curve2Center;
        // The middle point is a fixed viewport spot and does not depend on the key's position.
        viewportCurve2Offset.z *= planeDistance;

        Vector3 viewportCurve3Offset = curve3Offset;
        // The third point's x is capped at 0.7 of the viewport.
        viewportCurve3Offset.x = Mathf.Min(viewportKeyPos.x + viewportCurve3Offset.x, 0.7f);
        viewportCurve3Offset.y = Mathf.Clamp(viewportKeyPos.y + viewportCurve3Offset.y, 0, 1);
        viewportCurve3Offset.z *= planeDistance;
        
        path.Add(ApplicationManager.instance.uiCamera.ViewportToWorldPoint(viewportCurve1Offset));
        path.Add(ApplicationManager.instance.uiCamera.ViewportToWorldPoint(viewportCurve2Offset));
        path.Add(ApplicationManager.instance.uiCamera.ViewportToWorldPoint(viewportCurve3Offset));
        path.Add(viewportGoalPos);

        transform.DOPath(path.ToArray(), duration, PathType.CatmullRom, PathMode.Full3D).SetEase(pathCurve).OnComplete(PlayEnd);
        transform.localScale = Vector3.zero;
        // Scale goes from 0 to 500 in the first 30% of duration, then from the halfway point grows
        // to 800.
        transform.DOScale(500, duration * 0.3f).SetEase(Ease.InOutQuad);
        transform.DOScale(800, duration * 0.5f).SetEase(Ease.InQuad).SetDelay(duration * 0.5f);
        // Two half-duration spins back to back: a full turn around y, then another that also tilts
        // 47 degrees around z.
        transform.DORotate(new Vector3(0, -360, 0), duration * 0.5f, RotateMode.LocalAxisAdd).SetEase(Ease.InOutCubic);
        transform.DORotate(new Vector3(0, -360, 47), duration * 0.5f, RotateMode.LocalAxisAdd).SetEase(Ease.InCubic).SetDelay(duration * 0.5f);
        keyLight.intensity = 1f;
        // Two yoyo loops raise intensity to 1.5 and bring it back to 1 over the whole duration.
        keyLight.DOIntensity(1.5f, duration * 0.5f).SetEase(Ease.InOutQuad).SetLoops(2, LoopType.Yoyo);

        // The callback is timed apart from the path tween, so it does not depend on PlayEnd.
        StartCoroutine(WaitForEnd(duration, onComplete));
    }
    
    System.Collections.IEnumerator WaitForEnd(float duration, UnityAction onComplete)
    {
        yield return new WaitForSeconds(duration);
        onComplete?.Invoke();
    }

    private void PlayEnd()
    {
        meshRenderer.enabled = false;

        // The burst plays only while this component is active and enabled.
        if (isActiveAndEnabled)
        {
            burst.Play();
        }
    }
}
