/*
 * Holds two endpoints and caches their difference, unit direction and length, which the properties
 * and GetPoint read. Because p1 and p2 are public fields, Update must be called after changing
 * them, or the cached values go stale.
 */
using UnityEngine;
using Malee.Hive.Util;

namespace Malee.Hive.Geom
{
	/*-----------------------------------------------------------------------
	 * Line
	 * -----------------------------------------------------------------------
	 * A two-point line utility.
	 *---------------------------------------------------------------------*/

	public class Line
	{
		public Vector3 p1, p2;

		private Vector3 _delta;
		private Vector3 _direction;
		private float _length;

		public Line()
			: this(Vector3.zero, Vector3.zero)
		{
		}

		public Line(Vector3 p1, Vector3 p2)
		{
			this.p1 = p1;
			this.p2 = p2;

			Update();
		}

		public Vector3 delta
		{
			get {
				return _delta;
			}
		}

		public Vector3 direction
		{
			get {
				return _direction;
			}
		}

		public float length
		{
			get {
				return _length;
			}
		}

		public void Update()
		{
			_delta = p2 - p1;
			// A zero-length line gets a zero direction, since normalized returns zero for tiny
			// vectors.
			_direction = _delta.normalized;
			_length = _delta.magnitude;
		}

		public Vector3 GetPoint(float ratio)
		{
			// Ratio 0 gives p1, 1 gives p2 and 0.5 the midpoint; values outside 0..1 run past the
			// ends.
			return p1 + (_delta * ratio);
		}

		public Vector3 GetProjection(Vector3 point, bool clamp)
		{
			return GeomUtil.ProjectPointOnLine(p1, p2, point, clamp);
		}
	}
}
