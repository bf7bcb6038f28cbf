/*
 * Base for the drake's animator state behaviours: Initialize copies the player, its transform,
 * settings and sounds from the shared context and creates an event queue, so subclasses must call
 * it first, and the helpers write angle, speed and position.
 */
using Malee.Hive.Animation;
using UnityEngine;

public abstract class DrakeAnimationBehaviour : AnimationBehaviour<DrakeAnimator> {

	protected Player player;

	protected Transform transform;


	protected AnimatorEventQueue events;

	protected DrakeAnimationSounds sounds;

	protected DrakeAnimationSettings settings;


	protected DrakeAnimationBehaviour() { }


	public override void Initialize() {
		base.Initialize();


		player = context.Player;

		transform = player.transform;


		settings = context.Settings;

		sounds = context.Sounds;


		events = new AnimatorEventQueue();
	}


	protected void SetAngle(float angle) {
		context.SetAngle(angle);
	}

	/// <summary>
	/// Skipped while the context reports the angle as locked.
	/// </summary>
	protected void SetAngle(float angle, float dampTime, float deltaTime) {
		if (!context.AngleLocked) {
			animator.SetFloat(settings.angle, angle, dampTime, deltaTime);
		}
	}

	protected void SetSpeed(float speed) {
		animator.SetFloat(settings.speed, speed);
	}

	protected void SetSpeed(float speed, float dampTime, float deltaTime) {
		animator.SetFloat(settings.speed, speed, dampTime, deltaTime);
	}

	/// <summary>
	/// Only x and z come from the argument; y is replaced by the transform's local y.
	/// </summary>
	protected void SetPosition(Vector3 position) {
		position.y = transform.localPosition.y;


		transform.position = position;
	}

	public virtual void OnDeath(PuzzleTileType type) { }

	public virtual void OnBehaviourExit() { }

}
