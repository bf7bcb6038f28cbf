using System.Collections.Generic;
using UnityEngine;

namespace Malee.Hive.Util
{
	public static class UtilExtensions
	{
		/// <summary>
		/// Simplifies a path: drops points nearer than minDistance to the last kept point, and points
		/// whose removal leaves every skipped point within maxDeviation of the shortened line. The
		/// first and last points stay.
		/// </summary>
		public static Vector3[] Optimize(this IList<Vector3> points, float minDistance, float maxDeviation)
		{
			int count = points.Count;
			List<Vector3> result = new List<Vector3>(count);
			if (count > 0)
				result.Add(points[0]);
			int last = 0;
			for (int i = 1; i < count - 1; i++) {
				if ((points[i] - points[last]).magnitude < minDistance)
					continue;
				bool keep = false;
				for (int j = last + 1; j <= i && !keep; j++)
					keep = (points[j] - GeomUtil.ProjectPointOnLine(points[last], points[i + 1], points[j], true)).magnitude > maxDeviation;
				if (keep) {
					result.Add(points[i]);
					last = i;
				}
			}
			if (count > 1)
				result.Add(points[count - 1]);
			return result.ToArray();
		}

		/// <summary>
		/// The bounds of every renderer under the object; empty at its position when it has none.
		/// </summary>
		public static Bounds GetObjectBounds(this GameObject gameObject)
		{
			Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
			if (renderers.Length == 0)
				return new Bounds(gameObject.transform.position, Vector3.zero);
			Bounds bounds = renderers[0].bounds;
			for (int i = 1; i < renderers.Length; i++)
				bounds.Encapsulate(renderers[i].bounds);
			return bounds;
		}
	}
}
