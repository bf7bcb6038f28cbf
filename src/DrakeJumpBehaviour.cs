using Malee.Hive.Animation;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

/// <summary>
/// Jumps to a target tile, matching the root to the target over a window chosen by how far the
/// character must turn.
/// </summary>
public class DrakeJumpBehaviour : DrakeAnimationBehaviour
{
	[SerializeField] private Vector2 forwardMatch;
	[SerializeField] private Vector2 sideMatch;
	[SerializeField] private Vector2 behindMatch;

	private int standHopHash;
	private int standHop180Hash;
	private int standHopRightHash;
	private int standHopLeftHash;
	private int standHopMirrorHash;

	private Vector3 target;
	private bool jumped;
	private bool landed;
	private bool jumping;
	private PuzzleCoordinate playerCoord;
	private DrakeAnimator.FacingAction facingAction;

	private AnimationBehaviourEvent<PuzzleTile> onJump = new AnimationBehaviourEvent<PuzzleTile>();
	private AnimationBehaviourEvent<PuzzleTile> onTile = new AnimationBehaviourEvent<PuzzleTile>();
	private AnimationBehaviourEvent<PuzzleTile> onLand = new AnimationBehaviourEvent<PuzzleTile>();

	public override void Initialize ()
	{
		base.Initialize();

		standHopHash = Animator.StringToHash("StandHop");
		standHop180Hash = Animator.StringToHash("StandHop180");
		standHopRightHash = Animator.StringToHash("StandHopRight");
		standHopLeftHash = Animator.StringToHash("StandHopLeft");
		standHopMirrorHash = Animator.StringToHash("StandHop Mirror");

		behaviours.SubscribeEvent("OnJump", OnJump);
		behaviours.SubscribeEvent("OnLand", OnLand);
	}

	public void Jump(Vector3 target, UnityAction<PuzzleTile> onJump, UnityAction<PuzzleTile> onTile, UnityAction<PuzzleTile> onLand)
	{
		// Listeners from an earlier jump are replaced by this jump's callbacks.
		this.onJump.RemoveAllListeners();
		this.onTile.RemoveAllListeners();
		this.onLand.RemoveAllListeners();
		this.onJump.AddListener(onJump);
		this.onTile.AddListener(onTile);
		this.onLand.AddListener(onLand);

		this.target = target;
		facingAction = context.GetFacingAction(target, true); // get look angle from starting position because jump is in mid-air

		// Kept from an earlier jump if not yet reset, so a tile change is not missed.
		if (!playerCoord)
		{
			playerCoord = player.coordinate;
		}

		// lock look angle to jump look angle, so he can't do weird things in mid-air, or on landing
		// like aim toward or away from the player :P
		context.LockAngle(facingAction.angle);

		animator.SetTrigger(settings.jump);
		jumped = false;
		landed = false;
		jumping = false;
	}

	// just failsafes
	public override void OnStateMachineExit (Animator animator, int stateMachinePathHash)
	{
		OnBehaviourExit();
	}

	public override void OnBehaviourExit ()
	{
		jumped = false;
		landed = false;
		jumping = false;
		playerCoord = null;
		// Stops any running match without completing it.
		animator.InterruptMatchTarget(false);
	}
	// ----------

	public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (jumping)
		{
			if (!animator.isMatchingTarget)
			{
				// After the match ends, eases the final distance onto the target at a rate of 4
				// per second.
				transform.position = Vector3.Lerp(transform.position, target, Time.deltaTime * 4f);
			}
		}
		else if (jumped)
		{
			JumpMatchTarget(stateInfo.normalizedTime);
		}

		PuzzleCoordinate pCoord = player.coordinate;
		// Tile changes are reported only after take-off.
		if (pCoord != playerCoord && jumped)
		{
			playerCoord = pCoord;
			onTile.Invoke(context.GetTile(pCoord)); // crossed on path on before landing
		}
	}

	public override void OnStateIK (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		context.LookIk.Apply(0f); // head stopping while in air!
	}

	private void OnJump()
	{
		// The event may fire more than once per clip; only the first counts.
		if (!jumped)
		{
			// jump is close to the right clip, so unlock the angle
			// so you won't be stuck looking forward in the air
			context.UnlockAngle();

			sounds.stepSound.Play();

			if (Random.value <= sounds.jumpStartProbability)
			{
				sounds.exertionJumpStart.Play();
			}

			jumped = true;
			onJump.Invoke(context.GetTile(player.coordinate)); // jump/leaving current tile
			// Starts the match from the current clip time if it is already past the configured
			// window start.
			JumpMatchTarget(animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
		}
	}

	private void OnLand()
	{
		if (!landed)
		{
			SetAngle(0f); // need to zero out the angle first, because in Update() we detect tile change before OnJump has a chance to happen
			sounds.landSound.Play();

			if (Random.value <= sounds.jumpLandProbability)
			{
				sounds.exertionJumpLand.Play();
			}

			landed = true;
			onLand.Invoke(context.GetTile(player.coordinate)); // landing on new tile
		}
	}

	private void JumpMatchTarget(float startTime)
	{
		// MatchTarget cannot start during a transition; OnStateUpdate retries while jumped is set.
		if (!animator.isMatchingTarget && !animator.IsInTransition(0))
		{
			jumping = true;

			float startTime2;
			float endTime;
			GetMatchTimes(Mathf.Abs(facingAction.angle), out startTime2, out endTime);

			animator.MatchTarget(target, facingAction.rotation, AvatarTarget.Root,
				new MatchTargetWeightMask(Vector3.one, 1f), Mathf.Max(startTime, startTime2), endTime);
		}
	}

	private void GetMatchTimes(float angle, out float startTime, out float endTime)
	{
		// Angle is absolute degrees: 170 and above is behind, 20 to 170 is side, below 20 is
		// forward.
		if (angle >= 170f) // behind
		{
			startTime = behindMatch.x;
			endTime = behindMatch.y;
		}
		else if (angle >= 20f) // side
		{
			startTime = sideMatch.x;
			endTime = sideMatch.y;
		}
		else // forward
		{
			startTime = forwardMatch.x;
			endTime = forwardMatch.y;
		}
	}
}
