/*
 * Base class for a prize shown on the result screen. Play stores the model's resting transform,
 * pops the model in with an elastic scale, and springs the whole prize up from 100 units below.
 * Each frame, Update optionally lets a touch drag spin the model with decaying momentum. It then
 * adds wobble offsets on top of the stored rest position and rotation.
 */
using Malee.Hive.UI;
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(ContentScaler))]
public class PuzzlePrizeModel : MonoBehaviour
{
	public PrizeType type;
	public Transform model;
	public bool shareable;
	public bool allowRotate;
	public string nameKey;
	public string typeKey;
	public SoundClip sound;

	public int chapter = -1;
	public Color primaryColor = Color.white;
	public Color secondaryColor = Color.white;

	private ContentScaler _scaler;
	private ModelWobble modelWobble;
	private Vector3 modelPosition;
	private Vector3 modelRotation;
	private Vector3 modelScale;
	private Vector2? lastInputPosition;
	private Vector3 rotationVelocity;

	public ContentScaler scaler
	{
		// The component is looked up once and cached. RequireComponent ensures it exists on the
		// object.
		get
		{
			if (_scaler == null)
			{
				_scaler = GetComponent<ContentScaler>();
			}
			return _scaler;
		}
	}

	public virtual void Play(
		ModelWobble modelWobble,
		float tweenDuration,
		float tweenDelay,
		bool playSound = true)
	{
		if (playSound)
		{
			sound.Play();
		}
		if (model)
		{
			// The rest values are captured before the scale is zeroed. Update adds its wobble
			// offsets to these values.
			modelPosition = model.localPosition;
			modelRotation = model.localEulerAngles;
			var scale = model.localScale;
			modelScale = scale;
			model.transform.localScale = Vector3.zero;
			model.transform.DOScale(scale,
				tweenDuration).SetEase(Ease.OutElastic,
				1f,
				tweenDuration * 2.2f)
				.SetDelay(tweenDelay);
		}

		this.modelWobble = modelWobble;
		lastInputPosition = null;
		rotationVelocity = Vector3.zero;
		transform.localPosition = Vector3.down * 100f;
		transform.localRotation = Quaternion.identity;
		// The spring-up lasts three times the model's pop duration, with the same start delay.
		transform.DOLocalMove(
			Vector3.zero,
			tweenDuration * 3f).SetEase(Ease.OutElastic, 4f,
			tweenDuration * 2f)
			.SetDelay(tweenDelay);
	}

	public virtual string GetNameLabel()
	{
		// Returns null when no key is set, not an empty string.
		if (!string.IsNullOrEmpty(nameKey))
		{
			return Lingo.localization.Get(nameKey);
		}
		return null;
	}

	public virtual string GetTypeLabel()
	{
		if (!string.IsNullOrEmpty(typeKey))
		{
			return Lingo.localization.Get(typeKey);
		}
		return null;
	}

	public virtual void Dispose()
	{
	}

	protected virtual void Update()
	{
		if (model)
		{
			if (allowRotate)
			{
				if (Input.touchCount > 0)
				{
					var touch = Input.GetTouch(0);
					if (touch.phase == TouchPhase.Moved)
					{
						RotateModel(touch.position, model);
					}
					else if (touch.phase == TouchPhase.Ended)
					{
						StopRotateModel();
					}
				}

				// The velocity decays toward zero each frame. At 60 fps the factor is about 0.058,
				// so roughly 6% is lost per frame. Rotate takes degrees, and the velocity is not
				// scaled by frame time.
				rotationVelocity = Vector3.LerpUnclamped(rotationVelocity,
					Vector3.zero, Time.deltaTime * 3.5f);
				var rotation = model.localEulerAngles;
				model.Rotate(rotationVelocity, Space.World);
				// The change the spin just made is folded into modelRotation, so the wobble below
				// doesn't overwrite it.
				modelRotation += model.localEulerAngles - rotation;
			}

			if (modelWobble != null)
			{
				model.localPosition = modelPosition + modelWobble.position.Update();
				model.localEulerAngles = modelRotation + modelWobble.rotation.Update();
			}
		}
	}

	private void RotateModel(Vector2 inputPosition, Transform model)
	{
		// On the first moved frame of a drag there is no previous position, so the delta is zero
		// and the model doesn't jump.
		var p = lastInputPosition.HasValue ?
		lastInputPosition.Value : inputPosition;

		var delta = inputPosition - p;
		rotationVelocity.x = Mathf.Clamp(rotationVelocity.x + delta.y *
			0.03f, -20f, 20f);
		// Dragging 100 px to the right changes y velocity by -3. Each axis is clamped to ±20
		// degrees per frame.
		rotationVelocity.y = Mathf.Clamp(rotationVelocity.y - delta.x *
			0.03f, -20f, 20f);

		lastInputPosition = inputPosition;
	}

	private void StopRotateModel()
	{
		lastInputPosition = null;
	}
}
