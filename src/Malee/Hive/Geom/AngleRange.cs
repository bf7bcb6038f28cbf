/*
 * Describes an arc of angles by its min and max, with midpoint and span fixed at construction, and
 * offers random sampling within it. The static helpers find clear arcs around a point by
 * raycasting, draw them, and pick the arc nearest a heading. GetRanges produces the arrays that
 * DrawRanges and GetClosest consume. Angles are handled as radians, as the Rad2Deg conversion in
 * RandomRotation shows.
 */
using System;
using UnityEngine;
using Malee.Hive.Util;

namespace Malee.Hive.Geom
{
	/*-----------------------------------------------------------------------
	 * AngleRange
	 * -----------------------------------------------------------------------
	 * Some gross angle conversion and sampling.
	 *---------------------------------------------------------------------*/

	public struct AngleRange
	{
		public static readonly AngleRange zero = new AngleRange(0, 0);

		public readonly float min, max;
		/// <summary>
		/// Derived once in the constructor, e.g. (0, π) gives mid π/2 and range π; being readonly
		/// they can't fall out of step with min and max.
		/// </summary>
		public readonly float mid, range;

		public AngleRange(float min, float max)
		{
			this.min = min;
			this.max = max;
			this.mid = (min + max) * 0.5f;
			this.range = max - min;
		}

		public float RandomAngle()
		{
			return UnityEngine.Random.Range(min, max);
		}

		public Quaternion RandomRotation(Axes axis)
		{
			// The radian sample is converted to degrees for Quaternion.Euler, and only the
			// component matching axis is non-zero.
			float angle = RandomAngle() * Mathf.Rad2Deg;
			float x = (axis == Axes.X) ? angle : 0f;
			float y = (axis == Axes.Y) ? angle : 0f;
			float z = (axis == Axes.Z) ? angle : 0f;
			return Quaternion.Euler(x, y, z);
		}

		public Vector3 RandomPoint(Vector3 origin, float radius)
		{
			return origin + (MathUtil.AngleToXZ(RandomAngle()) * radius);
		}

		public float ClosestToAngle(float angle)
		{
			return MathUtil.ConstrainAngle(angle, min, max);
		}

		/// <summary>
		/// Returns the arcs where no cast hit, in radians from +Z. Example with 4 samples and a hit
		/// only at π: cast at π/2 is clear; π hits and closes (0, π/2); 3π/2 is clear and opens at
		/// 3π/2; the loop ends at 2π still clear, adding (3π/2, 2π).
		/// </summary>
		public static AngleRange[] GetRanges(Vector3 origin, float radius, int samples, int layerMask)
		{
			float radiansFrom = 0f;
			float radiansTo = 1f / samples * 360f * Mathf.Deg2Rad;

			int i;
			Vector3 dir = Vector3.forward;
			Ray ray = new Ray(origin, dir);

			bool hit;
			bool hitting;
			float startI, toI = 0;

			// The first cast points along +Z (angle 0) and seeds hitting. The loop advances before
			// casting, so its last cast is at 2π, the same direction again.
			hitting = Physics.Raycast(ray, radius, layerMask);
			var ranges = new System.Collections.Generic.List<AngleRange>();
			for (i = 0; i < samples; ++i) {
				radiansFrom += radiansTo;
			
				dir.x = Mathf.Sin(radiansFrom);
				dir.z = Mathf.Cos(radiansFrom);
				ray.direction = dir;

				hit = Physics.Raycast(ray, radius, layerMask);
				if (hit) {
					if (!hitting) {
						// A new hit closes the clear arc that opened at toI and ended at the
						// previous sample.
						startI = toI;
						float endI = radiansFrom - radiansTo;
						ranges.Add(new AngleRange(startI, endI));
						hitting = true;
					}
				} else if (hitting) {
					toI = radiansFrom;
					hitting = false;
				}
			}

			// A clear stretch still open at 2π is closed here; if the very first cast hit, toI
			// stays 0.
			if (!hitting) {
				ranges.Add(new AngleRange(toI, radiansFrom));
			}

			return ranges.ToArray();
		}

		public static void DrawRanges(AngleRange[] ranges, Vector3 center, float radius)
		{
			foreach (AngleRange range in ranges) {
				DrawUtil.Pie(center, range.min, range.range, radius);
			}
		}

		public static AngleRange GetClosest(Vector3 delta, AngleRange[] ranges)
		{
			return GetClosest(MathUtil.ToRadian(-delta.x, -delta.z), ranges);
		}

		/// <summary>
		/// Returns the first range that contains angle. Otherwise it returns the range whose mid
		/// has the smallest absolute shortest-way difference from angle, compared in degrees. An
		/// empty array gives zero.
		/// </summary>
		public static AngleRange GetClosest(float angle, AngleRange[] ranges)
		{
			int i, length = ranges.Length;
			if (length > 0) {
				float radiansClosest = float.PositiveInfinity;
				AngleRange angleClosest = AngleRange.zero;
			
				for (i = 0; i < length; ++i) {
					AngleRange range = ranges[i];
					if (MathUtil.IsRadianBetween(angle, range.min, range.max)) {
						return range;
					} else {
						float diffAngle = Mathf.Abs(Mathf.DeltaAngle(range.mid * Mathf.Rad2Deg, angle * Mathf.Rad2Deg));
						if (diffAngle < radiansClosest) {
							radiansClosest = diffAngle;
							angleClosest = range;
						}
					}
				}
			
				return angleClosest;
			}
			return zero;
		}
	}
}
