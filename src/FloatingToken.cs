/*
 * Base for board pickups. Initialize stores the coordinate and clears the collected flag so a
 * pooled instance can be reused. Update forwards to OnUpdate only while the token is uncollected,
 * and Collect runs OnCollect at most once per initialization.
 */
using Malee;
using DG.Tweening;
using UnityEngine;


public class FloatingToken : GameBehaviour {

	protected bool _collected = false;
	public SoundClip collectSound;
	public ParticleSystem particles;

	protected PuzzleCoordinate _coordinate;
	public new PuzzleCoordinate coordinate { get { return _coordinate; } }

	void Update () {
		if (!_collected) {
			OnUpdate ();
		}

	}

	public void Initialize (PuzzleCoordinate coordinate) {
		this._coordinate = coordinate;
		_collected		= false;

		OnInitialize ();
	}

	public void Collect () {
		if (!_collected) {
			_collected = true;
			collectSound.Play ();
			OnCollect ();
		}

	}

	/// <summary>
	/// Returns the object to the puzzle pool instead of destroying it.
	/// </summary>
	public void Remove () {
		PuzzleManager.instance.pool.Despawn (transform);
	}

	//	Called when the token is not collected but the player has exited the level.
	public virtual void OnExit () {

		if (particles) particles.Stop ();

	}

	protected virtual void OnInitialize () { }

	protected virtual void OnCollect () { }

	protected virtual void OnUpdate () { }

}
