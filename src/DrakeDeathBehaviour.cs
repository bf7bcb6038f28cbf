/*
 * Plays the drake's death: Die picks a death variant from the tile type, sets the animator's death
 * parameters, cancels target matching, clears pending jump and read triggers and queues a
 * completion listener. On state entry it plays the matching sounds and tells ragdoll behaviours of
 * the death; while the state runs it slides the body toward the tile for elevator and spike-trap
 * deaths and, for the default variant over a pressure pad, bends the chest and lowers the hands.
 * The "DeathComplete" animation event fires the queued listeners.
 */
using Malee.Hive.Animation;
using Malee.Hive.Linq;
using UnityEngine;
using UnityEngine.Events;

public class DrakeDeathBehaviour : DrakeAnimationBehaviour {

	private PuzzleTileType type;

	private int deathType;

	private AnimationBehaviourEvent onComplete = new AnimationBehaviourEvent();


	public override void Initialize() {
		base.Initialize();


		behaviours.SubscribeEvent("DeathComplete", OnDeathComplete);
	}

	public void Die(PuzzleTileType type, UnityAction onComplete) {
		this.type = type;

		deathType = GetDeathType(type);
		
		
		animator.SetInteger(settings.deathType, deathType);

		animator.SetTrigger(settings.death);

		animator.InterruptMatchTarget(false);
		

		animator.ResetTrigger(settings.jump);

		animator.ResetTrigger(settings.read);


		this.onComplete.AddListener(onComplete);
	}

	private int GetDeathType(PuzzleTileType type) {
		switch (type) {
			case PuzzleTileType.Elevator: {
				// Elevator deaths split on the current speed parameter, e.g. 0.25 gives 3 and 0.3
				// or more gives 4.
				bool fastSpeed = animator.GetFloat(settings.speed) >= 0.3f;


				return fastSpeed ? 4 : 3;
			}
			case PuzzleTileType.Gate:
				return 2;

			case PuzzleTileType.SpikeTrap:
				return 5;

			default:
				return 1;
		}
	}

	public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		animator.ApplyBuiltinRootMotion();


		// After root motion, x and z are eased toward the tile at six times the frame time (about
		// 0.1 per frame at 60 fps) while the height is kept.
		if (type == PuzzleTileType.Elevator || type == PuzzleTileType.SpikeTrap) {
			Vector3 tilePosition = context.GetTilePosition();

			Vector3 currentPosition = transform.position;


			tilePosition.y = currentPosition.y;


			transform.position = Vector3.Lerp(currentPosition, tilePosition, Time.deltaTime * 6f);
		}
	}

	public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// Also true before Die is called, since deathType starts at 0.
		if (deathType <= 1 && !animator.IsInTransition(layerIndex)) {
			Transform head = context.GetBone(HumanBodyBones.Head);


			Vector3 position = head.position;

			PuzzleTile tile = context.GetTile(position);

			if (tile && tile.data.type == PuzzleTileType.PressurePad) {
				Transform hips = context.GetBone(HumanBodyBones.Hips);

				Transform chest = context.GetBone(HumanBodyBones.Chest);

				Transform neck = context.GetBone(HumanBodyBones.Neck);


				if (hips && chest && neck) {
					Vector3 tilePosition = tile.transform.position;
					
					Vector3 playerPosition = tilePosition + (Vector3.up * 0.3f);


					Vector3 headPosition = hips.position;

					headPosition.y = playerPosition.y;


					Vector3 headDirection = neck.InverseTransformPoint(headPosition);

					Quaternion headRotation = Quaternion.LookRotation(headDirection);


					// The chest bend blends in from 0 at normalized time 0.1 to 1 at 0.2, e.g.
					// 0.15 gives half.
					float bonesWeight = Mathf.InverseLerp(0.1f, 0.2f, stateInfo.normalizedTime);


					animator.SetBoneLocalRotation(HumanBodyBones.Chest, Quaternion.Slerp(Quaternion.identity, headRotation, bonesWeight));
				}


				// Hands follow later, from 0 at 0.4 up to 1 at 0.9.
				float handWeight = Mathf.InverseLerp(0.4f, 0.9f, stateInfo.normalizedTime);


				SetHandIK(AvatarIKGoal.LeftHand, handWeight);

				SetHandIK(AvatarIKGoal.RightHand, handWeight);
			}
		}
	}

	private void SetHandIK(AvatarIKGoal ikGoal, float weight) {
		Vector3 position = animator.GetIKPosition(ikGoal);

		// Keeps the animated x and z and pins the hand 0.16 above the player's origin.
		position.y = transform.position.y + 0.16f;


		animator.SetIKPosition(ikGoal, position);

		animator.SetIKPositionWeight(ikGoal, weight);
	}

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		switch (type) {
			case PuzzleTileType.Explosive:
				sounds.deathSoundExplosion.Play();
				break;

			case PuzzleTileType.Elevator:
			case PuzzleTileType.FallingPath:
				sounds.deathSoundMisc.Play();
				break;

			case PuzzleTileType.Gate:
				sounds.deathSoundBlade.Play();
				break;

			// SpikeTrap and every type not listed play the dart sound.
			default:
				sounds.deathSoundDart.Play();
				break;
		}


		sounds.deathStinger.Play();


		var ragdollBehaviours = behaviours.GetBehaviours<DrakeAnimationBehaviour>().Where(b => b is IDrakeRagdollBehaviour);

		foreach (var drakeBehaviour in ragdollBehaviours) {
			drakeBehaviour.OnDeath(type);

			drakeBehaviour.OnBehaviourExit();
		}
	}


	private void OnDeathComplete() {
		onComplete.Invoke();
	}

}
