using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Touch area of the Sully chest screen: a tap spins the target (the chest screen's reward model
/// container) one full turn around its vertical axis.
/// </summary>
public class RewardsTouch : MonoBehaviour, IPointerClickHandler
{
	public const float SPIN_TIME = 0.8f;

	public Transform target;

	public void OnPointerClick(PointerEventData eventData)
	{
		// A tap during a spin is ignored, so the model always comes back to its pose.
		if (!DOTween.IsTweening(target))
		{
			target.DOLocalRotate(target.localEulerAngles + Vector3.up * 360f, SPIN_TIME, RotateMode.FastBeyond360).SetEase(Ease.OutCubic);
		}
	}
}
