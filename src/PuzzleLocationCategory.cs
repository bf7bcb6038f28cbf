/*
 * Tile type with its prefab and a weighted list of model assets, picked at random or by index.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PuzzleLocationCategory
{
	#region Variables
	[SerializeField] private PuzzleTileType _type;
	[SerializeField] private Transform _prefab;
	[SerializeField] private List<PuzzleLocationAsset> _assets;
	private List<PuzzleLocationAsset> _assetsProb;
	#endregion

	#region Getter
	public PuzzleTileType type { get { return _type; } }
	public Transform prefab { get { return _prefab; } }
	#endregion

	#region Functions

	public PuzzleLocationAsset GetRandomAsset()
	{
		if (_assets == null)
		{
			Debug.LogError("Trying to get an asset that doesn't exist: " + _type);
			return null;
		}


		// The pool repeats each asset by its probability, so A with 1 and B with 3 gives [A, B, B,
		// B], and B comes up three times in four. The pool is built once and kept, so later
		// changes to _assets are ignored while it has entries. If every probability is 0 it stays
		// empty, the pick below fails with an error, and it is rebuilt on the next call.
		if (_assetsProb == null || _assetsProb.Count == 0)
		{
			_assetsProb = new List<PuzzleLocationAsset>();
			foreach (var item in _assets)
			{
				for (int i = 0; i < item.probability; i++)
				{
					_assetsProb.Add(item);
				}
			}
		}

		int rand = Random.Range(0, _assetsProb.Count);
		if ((_assetsProb.Count > rand) && _assetsProb[rand] != null)
		{
			return _assetsProb[rand];
		}

		Debug.LogError("Trying to get an asset that doesn't exist, out of range " + _type + " index: " + rand);
		return null;
	}

	public PuzzleLocationAsset GetAssetAtIndex(int index)
	{
		if (_assets == null)
		{
			Debug.LogError("Trying to get an asset that doesn't exist: " + _type);
			return null;
		}

		// The index is not checked, so an out-of-range value throws from the list indexer.
		return _assets[index];
	}
	#endregion

}
