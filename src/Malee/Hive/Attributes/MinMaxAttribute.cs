using UnityEngine;

namespace Malee.Hive.Attributes
{
	/// <summary>
	/// Limits a number field to min..max in the inspector.
	/// </summary>
	public class MinMaxAttribute : PropertyAttribute
	{
		public readonly float min, max;

		public MinMaxAttribute(float min, float max = float.MaxValue)
		{
			this.min = min;
			this.max = max;
		}
	}
}
