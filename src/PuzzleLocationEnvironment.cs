/*
 * Wraps the environment object a PuzzleLocation exposes through its environment property.
 */
using UnityEngine;

[System.Serializable]
public class PuzzleLocationEnvironment
{
	#region Variables
	[SerializeField] private BaseEnvironment _environment;
	#endregion

	#region Getters
	public BaseEnvironment environment { get { return _environment; } }
	#endregion
}
