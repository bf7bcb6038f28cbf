/*
 * Plays a pickup. Pickup replaces the callbacks, stores the entity and stand point, fires the
 * pickup trigger and sets the carry type. While the state runs, root motion is applied and the
 * position eases toward the stand point, and layer 1's weight ramps from 0 to 1. The PickupObject
 * event hands the entity to the hold behaviour and fires onPickup. State exit fires onComplete,
 * snaps the character to the stand point and forces full layer weight.
 */
using Malee.Hive.Animation;
using UnityEngine;
using UnityEngine.Events;

public class DrakePickupBehaviour : DrakeAnimationBehaviour
{
	private ICarryableEntity entity;
	private Vector3? standPoint;
	private AnimationBehaviourEvent onPickup = new AnimationBehaviourEvent();
	private AnimationBehaviourEvent onComplete = new AnimationBehaviourEvent();

	[SerializeField] private float pickupStartTime = .5f;
	[SerializeField] private float pickupEndTime = .8f;
	[SerializeField] private float standEndTime = .85f;

	public override void Initialize ()
	{
		base.Initialize();
		behaviours.SubscribeEvent("PickupObject", OnPickup);
	}

	public void Pickup(Vector3 standPoint, ICarryableEntity entity, UnityAction onPickup, UnityAction onComplete)
	{
		// Listeners from an earlier pickup are removed so only this call's callbacks fire.
		this.onPickup.RemoveAllListeners();
		this.onComplete.RemoveAllListeners();
		this.onPickup.AddListener(onPickup);
		this.onComplete.AddListener(onComplete);

		this.entity = entity;
		this.standPoint = standPoint;

		animator.SetTrigger(settings.pickup);
		animator.SetFloat(settings.carryType, context.GetCarryType(entity.data.type));
	}

	public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetBool(settings.holding, true);
	}

	public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Completion runs on every exit, including interruptions, and listeners are replaced on each pickup.
		onComplete.Invoke();

		if (standPoint.HasValue)
		{
			transform.position = standPoint.Value;
			standPoint = null;
		}

		animator.SetLayerWeight(1, 1f);
	}

	public override void OnStateMove (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.ApplyBuiltinRootMotion();

		if (standPoint.HasValue)
		{
			// A factor of deltaTime times 10 closes about a sixth of the remaining gap per frame
			// at 60 fps, so the character settles on the stand point within the clip.
			transform.position = Vector3.Lerp(transform.position, standPoint.Value, Time.deltaTime * 10f);
		}
	}

	public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (!animator.IsInTransition(layerIndex))
		{
			// With the defaults 0.5 and 0.8, normalized time 0.65 gives weight 0.5; the weight is
			// 0 before 0.5 and 1 after 0.8.
			float value = Mathf.InverseLerp(pickupStartTime, pickupEndTime, stateInfo.normalizedTime);
			animator.SetLayerWeight(1, value);
		}
	}

	private void OnPickup()
	{
		if (entity != null)
		{
			sounds.exertionItemLift.Play();
			behaviours.GetBehaviour<DrakeHoldBehaviour>().Hold(entity, false, true);
			// Clearing the entity stops a repeated PickupObject event from holding it twice, while
			// onPickup still fires each time.
			entity = null;
		}

		onPickup.Invoke();
	}
}
