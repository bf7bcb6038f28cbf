/*
 * Asset holding the serialized location list; GetLocation always returns the first entry and
 * throws if the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleLocations : ScriptableObject
{
	[SerializeField] private List<PuzzleLocation> _locations;

	public PuzzleLocation GetLocation()
	{
		return _locations[0];
	}
}
