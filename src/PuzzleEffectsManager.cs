/*
 * Spawns pooled instances of the current location's effect for a given effect type and returns
 * them to the shared pool. By default each instance is parented under this manager's transform.
 * SpawnEffect returns null when the current location defines no effect of that type, so callers
 * must check the result.
 */
using UnityEngine;

/// <summary>
/// this class handles rendering global level effects
/// </summary>
public class PuzzleEffectsManager : Singleton<PuzzleEffectsManager>
{
	//SINGLETON
	public static PuzzleEffectsManager instance
	{
		get { return _instance; }
	}

	//FUNCTIONS
	public Transform container
	{
		get { return this.transform; }
	}

	public PuzzleBaseEffect SpawnEffect(PuzzleLocation.Effect type, Vector3 position, Quaternion rotation)
	{
		return SpawnEffect(type, position, rotation, transform);
	}
	public PuzzleBaseEffect SpawnEffect(PuzzleLocation.Effect type, Vector3 position, Quaternion rotation, Transform parent)
	{
		PuzzleBaseEffect effect = null;
		PuzzleLocationEffect locationEffect = PuzzleLocationsManager.instance.currentLocation.GetEffect(type);
		if (locationEffect != null && locationEffect.effect != null)
		{
			// GetComponent returns null if the pooled prefab lacks a PuzzleBaseEffect, so a
			// configured location effect still does not guarantee a non-null result.
			effect = PuzzleManager.instance.pool.Spawn(locationEffect.effect.transform, position, rotation, parent).GetComponent<PuzzleBaseEffect>();
		}
		return effect;
	}
	public void DespawnEffect(PuzzleBaseEffect effect)
	{
		PuzzleManager.instance.pool.Despawn(effect.transform);
	}

	//OVERRIDE
	protected override void SetProperties ()
	{
	}
}
