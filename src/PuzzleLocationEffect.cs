/*
 * Pairs an effect enum value with the effect object that PuzzleLocation.GetEffect returns for it.
 */
using UnityEngine;

[System.Serializable]
public class PuzzleLocationEffect
{

	#region Variables
	[SerializeField] private PuzzleLocation.Effect _type;
	[SerializeField] private PuzzleBaseEffect _effect;
	#endregion

	#region Getter
	public PuzzleLocation.Effect type { get { return _type; } }
	public PuzzleBaseEffect effect { get { return _effect; } }
	#endregion
}
