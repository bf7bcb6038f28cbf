/*
 * Serialized visual setup for one puzzle location: prefab categories per tile type, typed effects,
 * the environment and shared references. GetCategory and GetEffect scan their lists and return the
 * first entry of the requested type, or null when none matches.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PuzzleLocation
{
	#region Variables
	[SerializeField] private PuzzleLocationsManager.Location _location;
	[SerializeField] private List<PuzzleLocationCategory> _categories;
	[SerializeField] private List<PuzzleLocationEffect> _effects;
	[SerializeField] private PuzzleLocationEnvironment _environment;
	[SerializeField] private PuzzleLocationReferences _references;
	#endregion

	#region Getters

	public PuzzleLocationsManager.Location location { get { return _location; } }
	public PuzzleLocationEnvironment environment { get { return _environment; } }
	public PuzzleLocationReferences references { get { return _references; } }

	#endregion

	#region Functions

	public PuzzleLocationCategory GetCategory(PuzzleTileType type)
	{
		PuzzleLocationCategory category = null;
		foreach (var item in _categories)
		{
			if (item.type == type)
			{
				category = item;
				break;
			}
		}
		return category;
	}

	public PuzzleLocationEffect GetEffect(PuzzleLocation.Effect type)
	{
		PuzzleLocationEffect effect = null;
		foreach (var item in _effects)
		{
			if (item.type == type)
			{
				effect = item;
				break;
			}
		}
		return effect;
	}
	#endregion


	#region Enums
	/// <summary>
	/// Unity stores enum fields by number, so inserting or reordering members would change which
	/// effect existing serialized entries point to.
	/// </summary>
	public enum Effect
	{
		_New,
		BulletSpark,
		ExplosiveExplosion,
		WallExplosion,
		BulletSparkFail,
		DartTrapSmoke,
		PlayerArmor
	}
	#endregion
}
