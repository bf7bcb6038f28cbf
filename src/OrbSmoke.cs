/*
 * Moves a particle emitter along a spiral around an orb. `Play` starts three tweens over `time`
 * seconds. The angle turns `loops` full circles. The radius grows to `maxScale` over half the time
 * and shrinks back as a yoyo. The offset along the orb's local x moves from `fromHeight` to
 * `toHeight`. While an orb is set, `Update` recomputes the position every frame. Emission starts
 * at the end of the frame after `Play`.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

[RequireComponent(typeof(ParticleSystem))]
public class OrbSmoke : MonoBehaviour
{
	//References
	private Transform orb;
	private ParticleSystem effect;

	//Settings
	public float time = 3f;
	public float minScale = 0.1f;
	public float maxScale = 2f;
	public float loops = 2f;
	public float fromHeight = 1f;
	public float toHeight = -2f;
	public Ease angleEasing = Ease.InOutQuad;
	public Ease sizeEasing = Ease.InOutQuad;
	public Ease heightEasing = Ease.InOutQuad;

	//Private memory
	private float angle = 0f;
	private float size = 0f;
	private float vert = 0f;
	private Vector3 localTarget;

	private void Awake()
	{
		effect = GetComponent<ParticleSystem>();
	}

	public void Play(Transform orb)
	{
		this.orb = orb;

		angle = 0f;
		size = minScale;
		vert = fromHeight;

		//Start at the destination
		transform.position = GetTargetPosition(angle, size);

		//Angle
		DOTween.To(() => angle, (t) => angle = t, 360f * loops, time).SetEase(angleEasing);

		//Size
		DOTween.To(() => size, (t) => size = t, maxScale, time / 2).SetEase(sizeEasing).SetLoops(2, LoopType.Yoyo);

		//Height
		DOTween.To(() => vert, (t) => vert = t, toHeight, time).SetEase(heightEasing);

		//Start
		StartCoroutine(WaitForPlay());
	}

	IEnumerator WaitForPlay()
	{
		yield return new WaitForEndOfFrame();

		effect.Play();
	}

	void Update()
	{
		//Adjust position
		if (orb)
		{
			transform.position = GetTargetPosition(angle, size);
		}
	}

	/// <summary>
	/// Uses the height in the `vert` field, not a parameter. At angle 90 with size 2, the local
	/// offset is y = 2 and z = 0 plus `vert` on x. The offset is rotated into the orb's
	/// orientation.
	/// </summary>
	Vector3 GetTargetPosition(float angle, float size)
	{
		//Convert degrees to radians
		float rad = angle * Mathf.Deg2Rad;

		//Set position
		localTarget.y = Mathf.Sin(rad) * size;
		localTarget.x = vert;
		localTarget.z = Mathf.Cos(rad) * size;
		return orb.position + orb.TransformDirection(localTarget);
	}
}
