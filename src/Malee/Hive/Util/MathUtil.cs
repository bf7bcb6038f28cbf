using UnityEngine;

namespace Malee.Hive.Util
{
	/// <summary>
	/// Angle helpers. Angle 0 is +Z and positive angles turn toward +X (x = sin a, z = cos a).
	/// </summary>
	public static class MathUtil
	{
		private const float TwoPI = Mathf.PI * 2f;

		public static Vector3 AngleToXZ(float radians)
		{
			return new Vector3(Mathf.Sin(radians), 0f, Mathf.Cos(radians));
		}

		/// <summary>
		/// Returns 0..2pi radians.
		/// </summary>
		public static float ToRadian(float x, float z)
		{
			return Wrap(Mathf.Atan2(x, z));
		}

		/// <summary>
		/// Returns degrees.
		/// </summary>
		public static float VectorToAngle(Vector3 direction)
		{
			return Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
		}

		/// <summary>
		/// True when the angle lies on the arc from min to max, whatever turn either is given in.
		/// </summary>
		public static bool IsRadianBetween(float angle, float min, float max)
		{
			float range = max - min;
			if (range >= TwoPI)
				return true;
			return Wrap(angle - min) <= range;
		}

		/// <summary>
		/// Keeps an angle inside the arc from min to max; outside it returns the nearer bound.
		/// </summary>
		public static float ConstrainAngle(float angle, float min, float max)
		{
			if (IsRadianBetween(angle, min, max))
				return angle;
			return Mathf.Abs(Delta(angle, min)) <= Mathf.Abs(Delta(angle, max)) ? min : max;
		}

		/// <summary>
		/// The centre of the renderers: of their encapsulated bounds, or else the mean of their
		/// bounds' centres.
		/// </summary>
		public static Vector3 GetCenterOf(Renderer[] renderers, bool encapsulate)
		{
			int count = renderers.Length;
			if (count == 0)
				return Vector3.zero;
			Bounds bounds = renderers[0].bounds;
			Vector3 sum = Vector3.zero;
			for (int i = 0; i < count; i++) {
				bounds.Encapsulate(renderers[i].bounds);
				sum += renderers[i].bounds.center;
			}
			return encapsulate ? bounds.center : sum / count;
		}

		private static float Wrap(float radians)
		{
			radians %= TwoPI;
			return radians < 0f ? radians + TwoPI : radians;
		}

		private static float Delta(float from, float to)
		{
			float delta = Wrap(to - from);
			return delta > Mathf.PI ? delta - TwoPI : delta;
		}
	}
}
