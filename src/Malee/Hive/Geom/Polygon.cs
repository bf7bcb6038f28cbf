/*
 * Wraps a vertex array treated as a closed outline on the XZ plane, with the last point joined to
 * the first. Random sampling triangulates on first use and caches the indices. The second
 * GetRandomPoint builds on the first by pushing points away from a given point and, if asked, back
 * toward the outline. Contains uses a winding-number test, and SimplifyPolygon drops vertices
 * where the outline barely turns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Malee.Hive.Util;

namespace Malee.Hive.Geom
{
	/*-----------------------------------------------------------------------
	 * Polygon
	 * -----------------------------------------------------------------------
	 * Polygon class with triangulation, random point sampling and
	 * containment tests.
	 *---------------------------------------------------------------------*/

	public class Polygon
	{
		public readonly Vector3[] points;
		private int[] _triangleIndicies;

		public Polygon(Vector3[] points)
		{
			this.points = points;
			this._triangleIndicies = null;
		}

		public bool isValidPolygon
		{
			get {
				return points.Length >= 3;
			}
		}

		public bool isTriangulated
		{
			get {
				return _triangleIndicies != null;
			}
		}

		public int[] triangleIndicies
		{
			get {
				return _triangleIndicies;
			}
		}

		public void Triangulate()
		{
			_triangleIndicies = TriangleUtil.Triangulate(points, Axes.X, Axes.Z);
		}

		public Vector3 GetRandomPoint()
		{
			if (!isValidPolygon) {
				return points[0];
			}
			
			if (!isTriangulated) {
				this.Triangulate();
			}
			// Each triangle is equally likely to be chosen, whatever its area.
			int triangles = _triangleIndicies.Length / 3;
			if (triangles == 0) {
				return points[0];
			}

			int i0 = UnityEngine.Random.Range(0, triangles) * 3;
			Vector3 a = points[_triangleIndicies[i0]];
			Vector3 b = points[_triangleIndicies[i0 + 1]];
			Vector3 c = points[_triangleIndicies[i0 + 2]];
			
			// Picks one random point on each edge and averages them; this is a convex combination
			// of the corners, so the result lies inside the triangle.
			var p0 = a + (b - a) * UnityEngine.Random.value;
			var p1 = b + (c - b) * UnityEngine.Random.value;
			var p2 = c + (a - c) * UnityEngine.Random.value;
			return (p0 + p1 + p2) / 3f;
		}
		
		public Vector3 GetRandomPoint(Vector3 fromPoint, float radius, bool keepWithinPolygon, float edgeThreshold = 0f)
		{
			Vector3 randomPoint = GetRandomPoint();
		
			// Move the point furhter away according to radius.
			Vector3 delta = randomPoint - fromPoint;
			// Only a point within radius of fromPoint is pushed outward along the same line to
			// exactly radius away; e.g. radius 5 at distance 3 moves it 2 further.
			float dist = radius - delta.magnitude;
			if (dist > 0) {
				randomPoint += delta.normalized * dist;
				if (keepWithinPolygon) {
					int i, length = points.Length;
					bool colliding = false;
					for (i = 0; i < length; i++) {
						Vector3 a = points[i];
						Vector3 b = points[(i + 1) % length];

						// perp is up × edge direction; for an edge running +X it is (0, 0, -1). A
						// point with a negative dot lies on the side treated as outside and is
						// projected onto that edge's infinite line.
						Vector3 n = (b - a).normalized; 
						Vector3 perp = Vector3.Cross(Vector3.up, n); 

						Vector3 ac = randomPoint - a;					
						var dot = Vector3.Dot(ac, perp);
						if (dot < 0) {
							randomPoint = GeomUtil.ProjectPointOnLine(a, b, randomPoint, false);
							colliding = true;
						}
					}

					// After any correction, edgeThreshold pulls the point that far back toward
					// fromPoint.
					if (colliding && edgeThreshold != 0f) {
						randomPoint += (fromPoint - randomPoint).normalized * edgeThreshold;
					}
				}
			}
			
			return randomPoint;
		}

		public bool Contains(float x, float z)
		{
			int wn = 0;
		
			int i, length = points.Length;
			for (i = 0; i < length; ++i) {
				Vector3 pA = points[i];
				Vector3 pB = points[(i + 1) % length];
			
				// Edges count only when they straddle z, using ≤ at one end and > at the other so
				// a vertex on the line is counted once. Upward crossings with the point on the
				// left add one, downward crossings with it on the right subtract one, and a
				// non-zero total means inside.
				if (pA.z <= z) {
					if (pB.z > z) {
						if (isLeft(pA, pB, x, z) > 0f) {
							++wn;
						}
					}
				} else {
					if (pB.z <= z) {
						if (isLeft(pA, pB, x, z) < 0f) {
							--wn;
						}
					}
				}
			}

			return (wn != 0);
		}
		
		public static List<Vector3> SimplifyPolygon(List<Vector3> points, float cropThreshold)
		{
			List<Vector3> simplified = new List<Vector3>();
			int length = points.Count;
			int lengthDrift = length - 1;
			int previousI, nextI;
			for (int i = 0; i < length; ++i) {
				// Neighbours wrap around and come from the input list, so each decision ignores
				// earlier removals.
				previousI = (i == 0) ? lengthDrift : i - 1;
				nextI = (i + 1) % length;
				if (!CheckSameDirection(points[i], points[previousI], points[nextI], cropThreshold)) {
					simplified.Add(points[i]);
				}
			}
			return simplified;
		}

		public static bool CheckSameDirection(Vector3 actual, Vector3 previous, Vector3 next, float cropThreshold)
		{
			Vector3 directionIn = (actual - previous).normalized;
			Vector3 directionOut = (next - actual).normalized;
			// Angle between the incoming and outgoing directions in radians: 0 for straight on, π
			// for a full reversal. With threshold 0.1, a vertex that turns by 0.05 is dropped.
			float angleA = Mathf.Acos(Vector3.Dot(directionIn, directionOut));
			
			return Mathf.Abs(angleA) <= cropThreshold;
		}

		private static float isLeft(Vector3 p1, Vector3 p2, float x, float z)
		{
			// 2D cross product of the edge and the point in XZ: positive when (x, z) lies left of
			// p1→p2, zero when it lies on the line.
			return ((p2.x - p1.x) * (z - p1.z) - ((x - p1.x)) * (p2.z - p1.z));
		}
	}
}
