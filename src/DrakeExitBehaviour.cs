/*
 * Drives the character's level-exit animation. ExitLevel stores a completion callback and an
 * optional treasure, sets the animator's exit type from the treasure's type and fires the exit
 * trigger. Animation events subscribed in Initialize then play sounds as each clip moment arrives.
 * The GrabTreasure event fires the completion once and attaches the treasure to the character's
 * bind point.
 */
using System;
using Malee.Hive.Animation;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class DrakeExitBehaviour : DrakeAnimationBehaviour
{
	/// <summary>
	/// Makes OnComplete fire the callback at most once per ExitLevel call; ExitLevel resets it to
	/// false.
	/// </summary>
	private bool isComplete;
	private AnimationBehaviourEvent onComplete = new AnimationBehaviourEvent();
	private ExitTreasure treasure;

	public override void Initialize ()
	{
		base.Initialize();

		behaviours.SubscribeEvent("ExitJump", OnExitJump);
		behaviours.SubscribeEvent("ExitLand", OnExitLand);
		behaviours.SubscribeEvent("GrabTreasure", OnGrabTreasure);
		behaviours.SubscribeEvent("DaggerBreak", OnDaggerBreak);
		behaviours.SubscribeEvent("DaggerHuh", OnDaggerHuh);
		behaviours.SubscribeEvent("Drink", OnDrink);
		behaviours.SubscribeEvent("Kiss", OnKiss);
		behaviours.SubscribeEvent("MaskStruggle", OnMaskStruggle);
		behaviours.SubscribeEvent("MaskPop", OnMaskPop);
		behaviours.SubscribeEvent("TreasureRelease", OnTreasureRelease);
	}

	public void ExitLevel(ExitTreasure treasure, UnityAction onComplete)
	{
		// Earlier callbacks are cleared so only this exit's callback is registered on the event.
		this.onComplete.RemoveAllListeners();
		this.onComplete.AddListener(onComplete);
		this.treasure = treasure;
		isComplete = false;

		// With no treasure, the exit type parameter keeps whatever value it already had, and only
		// the trigger is set.
		if (treasure)
		{
			animator.SetInteger(settings.exitType, (int)treasure.type);
		}

		animator.SetTrigger(settings.exit);
	}

	private void OnComplete()
	{
		if (!isComplete)
		{
			isComplete = true;
			onComplete.Invoke();
		}
	}

	#region Jumps and Steps

	private void OnExitJump()
	{
		sounds.exertionJumpStart.Play();
	}

	private void OnExitLand()
	{
		// Random.value lies in [0,1], so a probability of 0.3 plays the landing grunt on about
		// three landings in ten, while the step sound plays every time.
		if (Random.value <= sounds.jumpLandProbability)
		{
			sounds.exertionJumpLand.Play();
		}

		sounds.exitStepSound.Play();
	}

	#endregion
	#region Treasure Actions

	private void OnGrabTreasure()
	{
		// Completion fires before the treasure check, so the caller is notified even when
		// ExitLevel got no treasure.
		OnComplete();

		if (treasure)
		{
			sounds.treasurePickupSound.Play();
			// Reparenting keeps the world pose, and the local position and rotation are then
			// zeroed so the treasure snaps exactly onto the bind transform.
			treasure.handle.SetParent(context.treasureBind, true);
			treasure.handle.localPosition = Vector3.zero;
			treasure.handle.localRotation = Quaternion.identity;
			treasure.particles.Stop();
		}
	}

	#endregion
	#region Dagger Actions

	private void OnDaggerBreak()
	{
		sounds.exitDaggerBreak.Play();
	}

	private void OnDaggerHuh()
	{
	}

	#endregion
	#region Coffin Actions

	private void OnDrink()
	{
		sounds.exitDrink.Play();
	}

	private void OnKiss()
	{
		sounds.exitUrn.Play();
	}

	#endregion
	#region Mask Actions

	private void OnMaskPop()
	{
		// Stops the looping struggle sound first so it does not run on underneath the pop.
		if (sounds.exitMaskStruggle.IsPlaying)
			sounds.exitMaskStruggle.Stop();

		sounds.exitMaskPop.Play();
	}

	private void OnMaskStruggle()
	{
		sounds.exitMaskStruggle.Play();
	}

	#endregion

	private void OnTreasureRelease()
	{
		sounds.exitTreasureRelease.Play();
	}
}
