/*
 * Base for pooled puzzle effects. The spawn and despawn hooks switch `_isSpawned`, and `OnUpdate`
 * is called each frame only while the effect is spawned. `Despawn` hands the effect back to
 * `PuzzleEffectsManager`.
 */
using UnityEngine;

public class PuzzleBaseEffect : GameBehaviour
{
	public PuzzleLocation.Effect type;

	private bool _isSpawned = false;

	/// <summary>
	/// Overrides of `OnInitialize` and `OnRemove` must call the base method, or `_isSpawned` is not
	/// updated.
	/// </summary>
	private void OnSpawned()
	{
		this.OnInitialize();
	}

	private void OnDespawned()
	{
		this.OnRemove();
	}

	private void Update()
	{
		if (this._isSpawned == true)
		{
			this.OnUpdate();
		}
	}

	public void Despawn()
	{
		PuzzleEffectsManager.instance.DespawnEffect(this);
	}

	protected virtual void OnInitialize()
	{
		this._isSpawned = true;
	}

	protected virtual void OnRemove()
	{
		this._isSpawned = false;
	}

	protected virtual void OnUpdate()
	{
		
	}
}
