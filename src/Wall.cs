/*
 * Represents a breakable wall tile. Initialization shows one of four slab variants at random, and
 * the state value picks the location asset variant and its rotation. Break spawns an explosion
 * effect half a unit above the tile, clears the tile and records that the wall is gone.
 */
using System;
using UnityEngine;

public class Wall : PuzzleEntity, IDestructableEntity
{
    private bool _isDestroyed = false;

    public void Break()
    {
		PuzzleEffectsManager.instance.SpawnEffect(PuzzleLocation.Effect.WallExplosion, PuzzleTilesManager.instance.GetPositionFromCoordinate(_assignedTile.data.coordinate) + Vector3.up * 0.5f, Quaternion.Euler (0, 0, 0));
	
		PuzzleTilesManager.instance.ClearTile(_assignedTile, true, true);
        _isDestroyed = true;
    }

    public bool IsDestroyed()
    {
        return _isDestroyed;
    }

	protected override void OnInitialized () {
		base.OnInitialized ();
		
		// The int overload of Random.Range excludes its maximum, so rand is 0 to 3 and exactly one
		// of Slab0 to Slab3 stays visible.
		int rand = UnityEngine.Random.Range(0, 4);
		
		for(int i = 0; i < 4; i++)
			_assetModel.FindDeepChild("Slab" + i).gameObject.SetActive(i == rand);
	}

	protected override PuzzleLocationAsset GetLocationAsset(PuzzleLocationCategory category)
	{
		int choice = 0;

		// States without a case keep choice 0. Example: state 6 picks asset 5 or 6 and is rotated
		// -90 below.
		switch(_data.state)
		{
		case 0:
		case 1:
		case 9:
		case 10:
			choice = GetRandomAsset (0, 1);
			break;
		case 2:
			choice = 2;
			break;
		case 3:
		case 4:
			choice = GetRandomAsset (3, 4);
			break;
		case 5:
		case 6:
		case 7:
		case 8:
			choice = GetRandomAsset (5, 6);
			break;
		}

		return category.GetAssetAtIndex (choice);
	}
	
	protected override float GetLocationAssetRotation()
	{
		switch(_data.state)
		{
		case 2:
		case 4:
		case 8:
		case 9:
			return 0;
		case 0:
		case 6:
			return -90;
		case 3:
		case 7:
		case 10:
			return 90;
		case 1:
		case 5:
			return 180;
		}
		
		// States without a case get no rotation.
		return 0;
	}
	
	int GetRandomAsset(params int[] indexes)
	{
		return indexes[UnityEngine.Random.Range(0, indexes.Length)];
	}
}
