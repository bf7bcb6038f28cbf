/*
 * Runs the idle state machine. The first entry after Initialize plays a random start idle, and
 * every later entry plays the main idle loop. In the main idle, after a random wait of 1 or 2
 * seconds, it waits for the loop to wrap, then starts a flourish and fades idleMain from 1 to 0
 * over 0.6 seconds. During the last 20% of a flourish it fades idleMain back to 1 and re-arms the
 * wait. Head look-at follows the user path only while the main idle is active.
 */
using Malee.Hive.Animation;
using UnityEngine;
using Random = UnityEngine.Random;

public class DrakeIdleBehaviour : DrakeAnimationBehaviour
{
	private const int MAX_FLOURISH_IDLES = 7;
	private const int MAX_START_IDLES = 6;
	private const int START_TYPE = 1;
	private const int FLOURISH_TYPE = 2;

	private bool idling;
	private float nextIdleTime;
	private float lastStateTime;
	private float blendTime;
	private bool fromEnter;
	private bool isMainIdle;

	public override void Initialize ()
	{
		base.Initialize();
		// Stays true only until the first OnStateMachineEnter, so only that entry uses the start
		// idles.
		fromEnter = true;
	}

	public override void OnStateMachineEnter (Animator animator, int stateMachinePathHash)
	{
		idling = false;

		if (fromEnter)
		{
			isMainIdle = false;
			fromEnter = false;
			animator.SetFloat(settings.idleMain, 0f);
			animator.SetFloat(settings.idleType, START_TYPE);
			animator.SetFloat(settings.idleFlourish, GetRandomIdle(MAX_START_IDLES));
		}
		else
		{
			isMainIdle = true;
			animator.SetFloat(settings.idleMain, 1f);
			animator.SetFloat(settings.idleType, 0f);
		}
	}

	public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (!animator.IsInTransition(layerIndex))
		{
			if (!idling)
			{
				SetSpeed(0f);
				SetAngle(0f);
				idling = true;
				// Integer Random.Range excludes its upper bound, so the wait is 1 or 2 whole
				// seconds.
				nextIdleTime = Time.time + Random.Range(1, 3);
				lastStateTime = 0f;
				blendTime = 0f;
			}

			DoLook(isMainIdle);

			float iTime = stateInfo.normalizedTime;
			if (isMainIdle)
			{
				if (Time.time >= nextIdleTime)
				{
					float time = iTime % 1f; // always use first loop because this is the main idle so we probably don't want more looping
					if (blendTime > 0f)
					{
						// With blendTime 10 and Time.time 10.3, percent is 0.5 and idleMain
						// becomes 0.5; the blend finishes at 10.6.
						float percent = Mathf.InverseLerp(blendTime, blendTime + .6f, Time.time);
						animator.SetFloat(settings.idleMain, 1f - percent);

						if (percent >= 1f)
						{
							isMainIdle = false;
							blendTime = 0f;
						}
					}
					else if (time < lastStateTime)
					{
						// The wrapped time dropping below the previous frame's value (for example
						// 0.98 then 0.02) marks the loop seam, which is where the flourish starts.
						animator.SetFloat(settings.idleType, FLOURISH_TYPE);
						animator.SetFloat(settings.idleFlourish, GetRandomIdle(MAX_FLOURISH_IDLES));
						animator.Play(stateInfo.fullPathHash, 0, time);
						blendTime = Time.time;
					}

					lastStateTime = time;
				}
			}
			else if (iTime >= .8f)
			{
				// Normalized time 0.9 gives a buffer of 0.5; at 1.0 the main idle is fully
				// weighted again and the timer restarts.
				float buffer = Mathf.InverseLerp(.8f, 1f, iTime);
				animator.SetFloat(settings.idleMain, buffer);

				if (buffer >= 1f)
				{
					nextIdleTime = Time.time + Random.Range(1, 3);
					lastStateTime = 0f;
					isMainIdle = true;
				}
			}
		}
	}

	public override void OnStateIK (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		context.LookIk.Apply();
	}
	
	private void DoLook(bool look)
	{
		context.LookIk.LookAtUserPath(PuzzleTilesManager.instance.events, look, false, 4f);
	}
	
	private float GetRandomIdle(int max)
	{
		// The offset runs from 1 to max-2, so the new index always differs from an integer current
		// one; with max 7 and current 3, the results are 4, 5, 6, 0 or 1.
		int random = Random.Range(1, max - 1);
		return (animator.GetFloat(settings.idleFlourish) + random) % max;
	}
	
	private float GetNextIdle(int max)
	{
		return (animator.GetFloat(settings.idleFlourish) + 1f) % max;
	}
}
