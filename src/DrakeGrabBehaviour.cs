/*
 * Starts a grab by halting the character on its tile's floor position and setting the grabbing
 * flag in the animator. It also passes the stand point to the release behaviour. On the first
 * state update outside a transition, the root is matched once to that point and the given
 * rotation.
 */
using Malee.Hive.Animation;
using UnityEngine;

public class DrakeGrabBehaviour : DrakeAnimationBehaviour
{
	private Vector3 standPoint;
	private Quaternion? lookRotation;

	[SerializeField] private float matchEndTime = .7f;

	public override void Initialize ()
	{
		base.Initialize();
		behaviours.SubscribeEvent("OnHandGrab", OnHandGrab);
	}

	public void Grab(Quaternion? rotation)
	{
		standPoint = context.GetTileFloorPosition();
		lookRotation = rotation;
		behaviours.GetBehaviour<DrakeReleaseBehaviour>().standPoint = standPoint;
		animator.SetFloat(settings.speed, 0f);
		animator.SetBool(settings.grabbing, true);
	}

	public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (lookRotation.HasValue && !animator.IsInTransition(layerIndex) && !animator.isMatchingTarget)
		{
			animator.MatchTarget(standPoint, lookRotation.Value, AvatarTarget.Root,
				new MatchTargetWeightMask(Vector3.one, 1f), stateInfo.normalizedTime, matchEndTime);

			// Clearing the rotation makes the match run only once per Grab call, and a null
			// rotation skips matching entirely.
			lookRotation = null;
		}
	}

	private void OnHandGrab()
	{
		sounds.blockerPress.Play();
	}
}
