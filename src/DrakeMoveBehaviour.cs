using Malee.Hive.Animation;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Drives running along a path, steering, slowing into corners and either stopping at the end or
/// reporting completion near it.
/// </summary>
public class DrakeMoveBehaviour : DrakeAnimationBehaviour
{
	public const string LOCOMOTION_TAG = "Locomotion";

	[SerializeField] private AnimationCurve easeOutCurve; // eases the overall position onto the end of the path

	private PlayerMovePath path;
	private DrakeMovement movement;
	private bool isComplete;
	private bool stopAtEnd;

	private bool stopping; // we are near the end of the path
	private float stopStartSpeed;

	private bool exiting; // we are at the end of the path and the velocity/at-end gets lerped to 0
	private float exitSpeed;
	private float exitAngle;
	private Vector3 exitPosition;
	private Quaternion exitRotation;

	private int runHash;
	private int runToTypeHash;
	private float turnAngle;
	private float angularVelocity;
	private bool canChangeRunType;

	private PuzzleCoordinate playerCoord;

	private AnimationBehaviourEvent onComplete = new AnimationBehaviourEvent();
	private AnimationBehaviourEvent<PuzzleTile> onTileChange = new AnimationBehaviourEvent<PuzzleTile>();

	public override void Initialize ()
	{
		base.Initialize();
		movement = settings.Movement;
		runHash = Animator.StringToHash("Run");
		runToTypeHash = Animator.StringToHash("Run To Type");
	}

	public void Move(PlayerMovePath path, bool stopAtEnd, UnityAction onComplete, UnityAction<PuzzleTile> onTileChange)
	{
		// Listeners from a previous Move call are replaced.
		this.onComplete.RemoveAllListeners();
		this.onTileChange.RemoveAllListeners();
		this.onComplete.AddListener(onComplete);
		this.onTileChange.AddListener(onTileChange);

		this.path = path;
		this.stopAtEnd = stopAtEnd;
		isComplete = false;
		canChangeRunType = true;

		animator.SetBool(settings.followPath, true);
		animator.SetInteger(settings.runType, 0);

		// Cloned so tracking the start tile isn't affected when the player's coordinate object
		// changes.
		playerCoord = player.coordinate.Clone();
	}

	public void ChangeRunType(int type, bool force)
	{
		// When forced, the change is allowed even while stopping and leaves later changes allowed;
		// otherwise the first change blocks further ones until the next Move.
		bool canChange = force ? true : !stopping && canChangeRunType;

		if (animator.GetBool(settings.followPath) && canChange)
		{
			canChangeRunType = force;
			animator.SetInteger(settings.runType, type);
			animator.SetTrigger(settings.runChange);
		}
	}

	public void UpdatePath(PlayerMovePath path, bool stopAtEnd)
	{
		this.path = path;
		this.stopAtEnd = stopAtEnd;
	}

	public void Stop(Vector3 position)
	{
		path = new PlayerMovePath();
		// A straight 2.25-unit path ending at position, leading up along the look direction, so
		// the normal stopping logic brings the character to rest there.
		path.SetPath(position - context.GetLookForward(true) * 2.25f, position);
		stopAtEnd = true;
	}

	#region State Events

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Resets stopping state only when coming from outside locomotion states.
		if (!animator.GetCurrentAnimatorStateInfo(layerIndex).IsTag(LOCOMOTION_TAG))
		{
			exiting = false;
			stopping = false;
			angularVelocity = 0f;
			turnAngle = 0f;
		}
	}

	public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (!animator.GetCurrentAnimatorStateInfo(layerIndex).IsTag(LOCOMOTION_TAG))
		{
			// leaving locomotion
			animator.SetBool(settings.followPath, false);
			animator.SetInteger(settings.runType, 0);
			context.LookIk.weightTarget = 0f;

			if (!isComplete)
			{
				// we haven't come to a complete stop yet (probably go onto a jump/push)
				// so just fire complete now (probably ready to move soon anyway)
				isComplete = true;
				// Ensures callers are always notified once when locomotion ends, even without a
				// full stop.
				onComplete.Invoke();
			}
		}
		else if (stateInfo.shortNameHash != runHash)
		{
			// reset the run type when we exit the run state since we are changing clips
			animator.SetInteger(settings.runType, 0);
		}
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (path)
		{
			if (animator.GetBool(settings.followPath))
			{
				MoveOnPath(animator, stateInfo, layerIndex);
			}
			else
			{
				// we are done moving, but we still need to stop the head, since we may be
				// transitioning to an idle or whatever and we need to aim at the end position :P
				context.LookIk.weightTarget = 0f;
			}
		}
	}

	public override void OnStateIK (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		context.LookIk.Apply();
	}

	public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (animator.GetBool(settings.followPath))
		{
			if (!path)
			{
				// Without a path, root motion moves the character as authored.
				animator.ApplyBuiltinRootMotion();
			}
			else
			{
				// move
				SetPosition(path.GetPathPoint(animator.rootPosition));
			}
		}
		else if (animator.IsInTransition(layerIndex) && stopAtEnd)
		{
			// ease over the tail of ending the path exactly to the full end of the world point
			if (!exiting)
			{
				exiting = true;
				exitSpeed = animator.GetFloat(settings.speed);
				exitAngle = animator.GetFloat(settings.angle);
				exitPosition = animator.rootPosition;
				exitRotation = animator.rootRotation;
			}

			float time = animator.GetAnimatorTransitionInfo(layerIndex).normalizedTime;
			SetSpeed(Mathf.Lerp(exitSpeed, 0f, time));
			SetAngle(Mathf.Lerp(exitAngle, 0f, time));

			SetPosition(Vector3.Lerp(exitPosition, path.End, easeOutCurve.Evaluate(time)));
			transform.rotation = Quaternion.Slerp(exitRotation, path.EndRotation, time);
		}

		CheckTileChanges();
	}

	#endregion
	#region Movement

	private void MoveOnPath(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		float dt = Time.deltaTime;
		float currentSpeed = animator.GetFloat(settings.speed);

		Vector3 point = transform.position;
		// Flattened to the path height so vertical motion doesn't skew distance lookups.
		point.y = path.Start.y;

		// path delta at current position
		Vector3 currentNormal = path.GetNormalAtPoint(point);

		// path delta at a slightly forward position (at-run speed) so rotation isn't
		// reacting so quickly to direction changes (i.e. corners)
		Vector3 ahead = path.GetNormalAtPoint(point + currentNormal * movement.rotateTargetDistance.Evaluate(currentSpeed));

		// path delta at a more forward position based on current speed, where we want the
		// character to start turning because of an up-coming path direction change;
		// this makes the character turn much earlier at corners and makes things more fluid
		float pointDistance = path.GetDistanceFromPoint(point);
		float turnAnticipationDistance = movement.turnAnticipationDistance.Evaluate(currentSpeed);
		Vector3 turnPoint = path.GetPointFromDistance(pointDistance + turnAnticipationDistance);
		Vector3 turnNormal = path.GetNormalAtPoint(turnPoint); // this is used for the turn speed damping

		// determine where to have the look-at target be for the looking angle;
		// this also increases the turn rate of the actual body a bit more then the running direction
		Vector3 forwardTarget = path.GetPointFromDistance(pointDistance + movement.lookDistance);
		Vector3 lookDelta = forwardTarget - point;
		float targetLookAngle = GetAngle(lookDelta); // angle used to look where running (this gives the feeling of "body-turning")

		// calculate run angle
		float angle = player.animator.GetLookAngle(ahead, false); // angle used to rotate the root transform (run direction)

		// slow down character turn speed at corners, so he doesn't look ridiculous :P
		// since the character is moving forward while turning, this results in a
		// "smooth-arch" as he moves forward into his turn direction
		float deltaAngle = Vector3.Angle(transform.forward, turnNormal);
		turnAngle = Mathf.LerpAngle(turnAngle, deltaAngle, dt * movement.turnAngleEasing);
		float angleT = movement.turnSpeedDamping.Evaluate(turnAngle);
		// Full damping of 1 stops forward speed entirely at a sharp corner.
		float targetSpeed = movement.targetSpeed * (1f - angleT);


		// core speed, look, and stopping variables
		float speedEasing = movement.speedEasing;
		float lookEasing = movement.lookEasing;
		float stopDistance = stopAtEnd ? movement.stopAtEndDistance : movement.stopAtRunDistance;
		// True once the remaining distance is within stopDistance, e.g. 8.5 along a path of 10
		// with stopDistance 2.
		bool stopAtPath = pointDistance + stopDistance >= path.TotalDistance;

		// head rotation
		Vector3 headPosition = context.LookIk.head.position;
		Vector3 headTargetPoint = (stopAtPath ? path.End + path.EndDelta : forwardTarget) +
			transform.InverseTransformVector(0f, headPosition.y, 0f); // because head is so high...
		Quaternion look = Quaternion.Euler(0f, context.LookIk.head.eulerAngles.y, 0f);
		Quaternion newLook = Quaternion.Slerp(look, Quaternion.LookRotation(headTargetPoint - headPosition),
			dt * movement.headRotationEasing);
		context.LookIk.current = headPosition + newLook * Vector3.forward * 5f;
		context.LookIk.weightTarget = stopAtPath || animator.GetInteger(settings.runType) > 0 ||
			animator.GetFloat(settings.carryType) > 0f ? 0f : 1f; // don't look when at the end

		// stopping at end of path
		if (stopAtPath)
		{
			if (!stopping)
			{
				stopping = true;
				stopStartSpeed = currentSpeed;
			}

			// end alignment
			float endDirectionDot = Vector3.Dot(path.EndDirection, transform.forward);
			float endSnapDot = Vector3.Dot(path.End - point, ahead); // aim for path so he ends up in the right position

			// speed
			float percent = Mathf.InverseLerp(path.TotalDistance - stopDistance, path.TotalDistance, pointDistance);
			speedEasing = 0f;
			// Speed falls linearly from its entry value to 0, or to 0.2 when running on.
			targetSpeed = Mathf.Lerp(stopStartSpeed, stopAtEnd ? 0f : .2f, percent);

			// completion and ending path
			bool entered = !animator.IsInTransition(layerIndex) || animator.GetAnimatorTransitionInfo(layerIndex)
				.userNameHash == runToTypeHash; // dont do any of this if transitioning out of running into something else (i.e. gong grab)

			if (entered)
			{
				if (stopAtEnd)
				{
					// Stop requires facing within about 37 degrees of the end direction and being
					// close to the end.
					if (endDirectionDot >= .8f && endSnapDot <= .65f)
					{
						animator.SetBool(settings.followPath, false);
					}
				}
				else
				{
					if (endDirectionDot >= .8f)
					{
						// Running on completes earlier, at a looser distance, without leaving path
						// following.
						float stopTolerance = 1.125f;
						if (!isComplete && endSnapDot < stopTolerance) // we are close enough
						{
							isComplete = true;
							onComplete.Invoke();
						}
					}
				}
			}
		}

		Rotate(angle, movement.rotationSmoothing.Evaluate(targetSpeed), movement.maxRotationSpeed, dt);
		SetSpeed(targetSpeed, speedEasing, dt);
		SetAngle(targetLookAngle, lookEasing, dt);
	}

	private float GetAngle(Vector3 delta)
	{
		return GetAngle(delta, delta.magnitude);
	}

	private float GetAngle(Vector3 delta, float dist)
	{
		if (dist <= .1f || !animator.GetBool(settings.followPath))
		{
			return 0f;
		}

		return player.animator.GetLookAngle(delta, false);
	}

	private void Rotate(float angle, float smoothing, float maxRotationSpeed, float dt)
	{
		// The target yaw is relative to the current rotation.
		Quaternion localTarget = Quaternion.Euler(0f, angle, 0f) * transform.localRotation;
		float localAngle = localTarget.eulerAngles.y;
		float currentLocalAngle = transform.localEulerAngles.y;

		if (smoothing > 0f)
		{
			// Zero smoothing snaps straight to the target angle.
			localAngle = Mathf.SmoothDampAngle(currentLocalAngle, localAngle, ref angularVelocity, smoothing, maxRotationSpeed, dt);
		}

		// locking angle to 0 will stop-aim the capsule (body) so they don't shuffle without angle changes
		// this is a nice effect when stopping-aiming as they slow down so they come to a stop still facing the right direction,
		// and with no noticeable offset
		float delta = Mathf.DeltaAngle(currentLocalAngle, localAngle);
		transform.Rotate(0f, delta, 0f, Space.Self);
	}

	#endregion
	#region Tile change

	private void CheckTileChanges()
	{
		// Fires once per coordinate change; Set copies into the cloned coordinate rather than
		// aliasing it.
		if (player.coordinate != playerCoord)
		{
			playerCoord.Set(player.coordinate);
			onTileChange.Invoke(context.GetTile(playerCoord));
		}
	}

	#endregion
}
