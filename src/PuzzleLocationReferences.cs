/*
 * Holds the stack and dart bullet transforms a PuzzleLocation exposes through its references
 * property.
 */
using UnityEngine;

[System.Serializable]
public class PuzzleLocationReferences
{
	#region Variables
	[SerializeField] private Transform _stack;
	[SerializeField] private Transform _dartBullet;
	#endregion

	#region Getters
	public Transform stack { get { return _stack; } }
	public Transform dartBullet { get { return _dartBullet; } }
	#endregion
}
