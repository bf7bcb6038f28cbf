using System.Collections.Generic;
using UnityEngine;
using Malee.Hive.Geom;

namespace Malee.Hive.Util
{
	/// <summary>
	/// Debug drawing with Debug.DrawLine; UseDebug sets the colour and duration of later calls.
	/// </summary>
	public static class DrawUtil
	{
		private const int segments = 24;

		private static Color _color = Color.white;
		private static float _duration;

		public static void UseDebug(Color color)
		{
			UseDebug(color, 0f);
		}

		public static void UseDebug(Color color, float duration)
		{
			_color = color;
			_duration = duration;
		}

		public static void Line(Vector3 from, Vector3 to)
		{
			Debug.DrawLine(from, to, _color, _duration);
		}

		public static void Path(IList<Vector3> points, bool closed, bool drawPoints)
		{
			int count = points.Count;
			for (int i = 1; i < count; i++)
				Line(points[i - 1], points[i]);
			if (closed && count > 2)
				Line(points[count - 1], points[0]);
			if (drawPoints) {
				for (int i = 0; i < count; i++)
					Circle(points[i], 0.05f);
			}
		}

		/// <summary>
		/// A flat circle on the XZ plane.
		/// </summary>
		public static void Circle(Vector3 center, float radius)
		{
			Pie(center, 0f, Mathf.PI * 2f, radius, false);
		}

		/// <summary>
		/// A sector on the XZ plane from startRadians over rangeRadians, with its two edges.
		/// </summary>
		public static void Pie(Vector3 center, float startRadians, float rangeRadians, float radius)
		{
			Pie(center, startRadians, rangeRadians, radius, true);
		}

		private static void Pie(Vector3 center, float start, float range, float radius, bool edges)
		{
			Vector3 prev = center + MathUtil.AngleToXZ(start) * radius;
			if (edges)
				Line(center, prev);
			for (int i = 1; i <= segments; i++) {
				Vector3 next = center + MathUtil.AngleToXZ(start + range * i / segments) * radius;
				Line(prev, next);
				prev = next;
			}
			if (edges)
				Line(prev, center);
		}

		/// <summary>
		/// Draws the swept volume of a sphere cast: both end circles and four side lines.
		/// </summary>
		public static void Capsule(Vector3 start, Vector3 end, float radius)
		{
			Vector3 dir = end - start;
			Vector3 normal = dir.sqrMagnitude > 0f ? dir.normalized : Vector3.forward;
			Vector3 side = Vector3.Cross(normal, Mathf.Abs(normal.y) < 0.99f ? Vector3.up : Vector3.right).normalized * radius;
			Vector3 up = Vector3.Cross(side, normal).normalized * radius;
			Vector3 prevStart = start + side, prevEnd = end + side;
			for (int i = 1; i <= segments; i++) {
				float a = Mathf.PI * 2f * i / segments;
				Vector3 offset = side * Mathf.Cos(a) + up * Mathf.Sin(a);
				Line(prevStart, start + offset);
				Line(prevEnd, end + offset);
				prevStart = start + offset;
				prevEnd = end + offset;
			}
			Line(start + side, end + side);
			Line(start - side, end - side);
			Line(start + up, end + up);
			Line(start - up, end - up);
		}

		/// <summary>
		/// Draws the axis' normal, tangent and binormal from a point.
		/// </summary>
		public static void Axis3D(Vector3 from, Axis axis, float size)
		{
			Color color = _color;
			_color = Color.green;
			Line(from, from + axis.normal * size);
			_color = Color.red;
			Line(from, from + axis.tangent * size);
			_color = Color.blue;
			Line(from, from + axis.binormal * size);
			_color = color;
		}
	}
}
