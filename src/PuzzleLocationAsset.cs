/*
 * One model variant with a selection weight and an optional random rotation in fixed steps.
 */
using UnityEngine;

[System.Serializable]
public class PuzzleLocationAsset
{
	#region Variables
	[SerializeField] private int _randomRotationInterval;
	[SerializeField] private Transform _model;
	[SerializeField] private int _probability = 1;
	#endregion

	#region Getters
	public int probability { get { return _probability; } }
	public Transform model { get { return _model; } }
	#endregion

	#region Functions
	/// <summary>
	/// With an interval of 90, times is 4 and Random.Range(0, 4) picks 0 to 3, giving 0, 90, 180 or
	/// 270; an interval of 0 gives no rotation.
	/// </summary>
	public float GetRandomRotation()
	{
		int angle = 0;
		if (_randomRotationInterval != 0)
		{
			var times = 360 / _randomRotationInterval;
			angle = _randomRotationInterval * Random.Range(0, times);
		}

		return angle;
	}
	#endregion
}
