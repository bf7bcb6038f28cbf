/*
 * Triangulates a polygon by ear clipping. Triangulate flattens the points to 2D with Get, takes
 * the winding from the signed area, then repeatedly asks IsEar for a corner whose triangle turns
 * the polygon's way and holds no other remaining point, emits it and drops that vertex until three
 * remain. Cross supplies every signed area.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Malee.Hive.Util
{
	/// <summary>
	/// Picks which Vector3 component Get reads.
	/// </summary>
	public enum Axes
	{
		X,
		Y,
		Z
	}

	public static class TriangleUtil
	{
		/// <summary>
		/// Ear-clips a simple polygon, using the u and v components of its points as 2D
		/// coordinates. Returns index triples; empty when nothing can be clipped.
		/// </summary>
		public static int[] Triangulate(Vector3[] points, Axes u, Axes v)
		{
			int count = points.Length;
			List<int> triangles = new List<int>();
			if (count < 3)
				return triangles.ToArray();

			Vector2[] p = new Vector2[count];
			float area = 0f;
			for (int i = 0; i < count; i++)
				p[i] = new Vector2(Get(points[i], u), Get(points[i], v));
			// Shoelace sum of twice the signed area. For the square (0,0),(1,0),(1,1),(0,1) it is
			// 0+0+1+1 = 2, so winding is +1.
			for (int i = 0, j = count - 1; i < count; j = i++)
				area += p[j].x * p[i].y - p[i].x * p[j].y;
			// A zero area from collinear points counts as +1.
			float winding = area < 0f ? -1f : 1f;

			List<int> remaining = new List<int>();
			for (int i = 0; i < count; i++)
				remaining.Add(i);

			while (remaining.Count > 3) {
				int n = remaining.Count;
				int ear = -1;
				for (int i = 0; i < n && ear < 0; i++) {
					if (IsEar(p, remaining, (i + n - 1) % n, i, (i + 1) % n, winding))
						ear = i;
				}
				// With no ear left, as with self-crossing input, clipping stops early and the
				// remaining vertices are not emitted.
				if (ear < 0)
					break;
				// Triangles keep the input's vertex order.
				triangles.Add(remaining[(ear + n - 1) % n]);
				triangles.Add(remaining[ear]);
				triangles.Add(remaining[(ear + 1) % n]);
				remaining.RemoveAt(ear);
			}
			if (remaining.Count == 3)
				triangles.AddRange(remaining);

			return triangles.ToArray();
		}

		private static bool IsEar(Vector2[] p, List<int> remaining, int prev, int current, int next, float winding)
		{
			Vector2 a = p[remaining[prev]], b = p[remaining[current]], c = p[remaining[next]];
			// Rejects reflex and nearly collinear corners.
			if (Cross(a, b, c) * winding <= Mathf.Epsilon)
				return false;
			for (int i = 0; i < remaining.Count; i++) {
				if (i == prev || i == current || i == next)
					continue;
				Vector2 q = p[remaining[i]];
				// A point inside or exactly on the triangle's edge blocks the ear, so duplicate
				// points also block it.
				if (Cross(a, b, q) * winding >= 0f && Cross(b, c, q) * winding >= 0f && Cross(c, a, q) * winding >= 0f)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Positive when c lies left of the line from a to b.
		/// </summary>
		private static float Cross(Vector2 a, Vector2 b, Vector2 c)
		{
			return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
		}

		private static float Get(Vector3 point, Axes axis)
		{
			// Any value other than X or Y reads z.
			return axis == Axes.X ? point.x : (axis == Axes.Y ? point.y : point.z);
		}
	}
}
