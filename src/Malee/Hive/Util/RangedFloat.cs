using System;
using UnityEngine;

namespace Malee.Hive.Util
{
	/// <summary>
	/// A min/max value pair inside limits; GetValue interpolates between minValue and maxValue.
	/// </summary>
	[Serializable]
	public struct RangedFloat
	{
		public float minLimit, maxLimit;
		public float minValue, maxValue;
		/// <summary>
		/// Clamps the interpolation factor of GetValue to 0..1.
		/// </summary>
		public bool clamp;

		public RangedFloat(float min, float max, bool clamp)
			: this(min, max, min, max, clamp)
		{
		}

		public RangedFloat(float minLimit, float maxLimit, float minValue, float maxValue, bool clamp)
		{
			this.minLimit = minLimit;
			this.maxLimit = maxLimit;
			this.minValue = minValue;
			this.maxValue = maxValue;
			this.clamp = clamp;
		}

		public float GetValue(float t)
		{
			if (clamp)
				t = Mathf.Clamp01(t);
			return minValue + (maxValue - minValue) * t;
		}
	}
}
