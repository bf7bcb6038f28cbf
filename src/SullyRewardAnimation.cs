/*
 * Plays a reward reveal. The chest shrinks away while the reward model is moved under this object
 * and tweened from the 'from' marker to the 'to' marker. Each axis has its own curve, duration and
 * delay, and rotation has its own too. While a model is set, Update wobbles its first child every
 * frame until Stop clears it. The optional onReveal callback fires partway through the movement.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class SullyRewardAnimation : MonoBehaviour
{
    [SerializeField]
    private Transform from;

    [SerializeField]
    private Transform to;

    [SerializeField]
    private float chestTime = 0.4f;

    [SerializeField]
    private float scaleTime = 1.2f;

    [SerializeField]
    private Vector3 moveTime = new Vector3(4f, 2f, 4f);

    [SerializeField]
    private Vector3 moveDelay = new Vector3(0.5f, 0f, 0.5f);

    [SerializeField]
    private float rotationTime = 4f;

    [SerializeField]
    private float rotationDelay = 2f;

    [SerializeField]
    private AnimationCurve scaleCurve;

    [SerializeField]
    private AnimationCurve rewardXCurve;

    [SerializeField]
    private AnimationCurve rewardYCurve;

    [SerializeField]
    private AnimationCurve rewardZCurve;
    [SerializeField]
    private AnimationCurve rewardRotationCurve;

    [SerializeField]
    private Wobble wobblePosition;

    [SerializeField]
    private Wobble wobbleRotation;

    private Transform model;
    private Vector3 initialRotation;

    public void Play(RewardData rewardItem, SullyRewardChestItem chest, UnityAction onReveal)
    {		
        wobblePosition.Reset();
        wobbleRotation.Reset();

        // Wobble acts on the first child, so it offsets from the parent's tweened position instead
        // of fighting it.
        model = rewardItem.rewardModel.transform.GetChild(0);
        initialRotation = rewardItem.rewardModel.initialRotation;

		Vector3 scaleMultiplier = Vector3.one;
		// Screens wider than the iPad aspect ratio get the reward at 0.7 scale.
		if (Device.IsAspectRatioBigger(Device.ASPECT_RATIO_IPAD))
		{
			scaleMultiplier *= 0.7f;
		}

		// The chest is forced to scale 800, then tweened to zero over chestTime with InCirc
		// easing.
		chest.transform.localScale = Vector3.one * 800f;
        chest.transform.DOKill();
        chest.transform.DOScale(Vector3.zero, chestTime)
            .SetEase(Ease.InCirc);
        
        Transform rewardItemTransform = rewardItem.rewardModel.transform;
        rewardItemTransform.SetParent(transform);

        // Starts at a quarter of its final size; the scale tween grows it to the aspect
        // multiplier.
        rewardItemTransform.localScale = scaleMultiplier * 0.25f;
        rewardItemTransform.localPosition = from.localPosition;
        rewardItemTransform.localRotation = from.localRotation;

        Vector3 toPosition = to.localPosition;
        // Killing earlier tweens keeps a replay from competing with leftover scale, move or rotate
        // tweens.
        rewardItemTransform.DOKill();
        rewardItemTransform.DOScale(scaleMultiplier, scaleTime)
            .SetEase(scaleCurve);

		// With the defaults, X moves over 4 s after 0.5 s, Y over 2 s at once, and Z over 4 s
		// after 0.5 s.
		rewardItemTransform.DOLocalMoveX(toPosition.x, moveTime.x)
            .SetEase(rewardXCurve)
            .SetDelay(moveDelay.x);
        rewardItemTransform.DOLocalMoveY(toPosition.y, moveTime.y)
            .SetEase(rewardYCurve)
            .SetDelay(moveDelay.y);
        rewardItemTransform.DOLocalMoveZ(toPosition.z, moveTime.z)
            .SetEase(rewardZCurve)
            .SetDelay(moveDelay.z);
        // This targets the world-space euler angles of 'to', starting after rotationDelay.
        rewardItemTransform.DORotate(to.rotation.eulerAngles, rotationTime)
            .SetEase(rewardRotationCurve)
            .SetDelay(rotationDelay);

        if (onReveal != null)
        {
			// The latest end of the axis moves is halved. With the defaults, max(4.5, 2, 4.5) =
			// 4.5, so onReveal runs at 2.25 s.
			float moreDelayThanTheLongerMovementDelay = Mathf.Max(new[] { moveDelay.x + moveTime.x, moveDelay.y + moveTime.y, moveDelay.z + moveTime.z });
			DOVirtual.DelayedCall(moreDelayThanTheLongerMovementDelay * 0.5f, () => { onReveal.Invoke(); });
        }
    }

    public void Stop()
    {
        // Clearing the model only stops the wobble in Update; running tweens keep going.
        model = null;
    }

    private void Update()
    {
        // Unity's object test is false for both null and destroyed models.
        if (model)
        {
            model.localPosition = wobblePosition.Update();
            // The rotation wobble is an offset added to the model's initial rotation.
            model.localEulerAngles = initialRotation + wobbleRotation.Update();
        }
    }
}
