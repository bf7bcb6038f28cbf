/*
 * Plays the put-down of a carried object: Drop stores the entity, target points and listeners and
 * fires the drop trigger, the "PreDropObject" and "DropObject" animation events relay to the
 * listeners, and on state exit the drake is snapped to the stand point and the carry parameters
 * are reset. Place is a Drop without a drop point or pre-drop listener that also sets carry type
 * 3.
 */
using Malee.Hive.Animation;
using UnityEngine;
using UnityEngine.Events;

public class DrakeDropBehaviour : DrakeAnimationBehaviour {

	[SerializeField] 
	private float dropStartTime = 0.14f;
	
	[SerializeField]
	private float dropEndTime = 0.2f;

	[SerializeField]
	private float dropStandTime = 0.85f;


	private ICarryableEntity entity;
	

	private Vector3? dropPoint;
	
	private Vector3? standPoint;


	private AnimationBehaviourEvent onDrop = new AnimationBehaviourEvent();
	
	private AnimationBehaviourEvent onPreDrop = new AnimationBehaviourEvent();
	
	private AnimationBehaviourEvent onComplete = new AnimationBehaviourEvent();


	public override void Initialize() {
		base.Initialize();

		
		behaviours.SubscribeEvent("DropObject", OnDrop);
		
		behaviours.SubscribeEvent("PreDropObject", OnPreDrop);
	}
	
	public void Drop(ICarryableEntity entity, Vector3 standPoint, Vector3? dropPoint, UnityAction onPreDrop, UnityAction onDrop, UnityAction onComplete) {
		this.onDrop.AddListener(onDrop);
		
		this.onPreDrop.AddListener(onPreDrop);
		
		this.onComplete.AddListener(onComplete);
		

		this.entity = entity;
		

        this.dropPoint = dropPoint;
		
		this.standPoint = standPoint;
		
		
		animator.SetTrigger(settings.drop);
	}

	public void Place(ICarryableEntity entity, Vector3 standPoint, UnityAction onPlace, UnityAction onComplete) {
		Drop(entity, standPoint, null, null, onPlace, onComplete);


		animator.SetFloat(settings.carryType, 3f);
	}


	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// Listeners run before the snap to the stand point, so they see the position left by root
		// motion.
		onComplete.Invoke();

		

		if (standPoint != null) {
			transform.position = standPoint.Value;

			// Cleared so OnStateMove stops pulling toward it.
			standPoint = null;
		}


		animator.SetBool(settings.holding, false);

		animator.SetFloat(settings.carryType, 0f);
	}

	public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		animator.ApplyBuiltinRootMotion();
		
		
		if (standPoint != null) {
			transform.position = Vector3.Lerp(transform.position, standPoint.Value, Time.deltaTime * 10f);
		}
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (!animator.IsInTransition(layerIndex)) {
			// Layer 1 fades from full at dropStartTime to zero at dropEndTime, e.g. normalized
			// time 0.17 with the defaults gives 0.5.
			float weight = 1f - Mathf.InverseLerp(dropStartTime, dropEndTime, stateInfo.normalizedTime);

			animator.SetLayerWeight(1, weight);
		}
	}

	

	private void OnPreDrop() {
		onPreDrop.Invoke();
	}

	private void OnDrop() {
		if (entity != null) {
			PuzzleTileType type = entity.carryableType;

			if (type == PuzzleTileType.Stone) {
				sounds.placeStone.Play();
			} else {
				// Any type other than Stone plays the explosive sound.
				sounds.placeExplosive.Play();
			}


			sounds.exertionItemDrop.Play();
			
			behaviours.GetBehaviour<DrakeHoldBehaviour>().Release(entity, dropPoint);

			// Cleared so a repeated DropObject event only fires the listeners and does not release
			// again.
			entity = null;
		}
		

		onDrop.Invoke();
	}

}
