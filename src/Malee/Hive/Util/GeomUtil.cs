using UnityEngine;

namespace Malee.Hive.Util
{
	public static class GeomUtil
	{
		/// <summary>
		/// Projects a point on the line through a and b; clamp keeps it on the segment.
		/// </summary>
		public static Vector3 ProjectPointOnLine(Vector3 a, Vector3 b, Vector3 point, bool clamp)
		{
			Vector3 delta = b - a;
			float length = Vector3.Dot(delta, delta);
			if (length == 0f)
				return a;
			float t = Vector3.Dot(point - a, delta) / length;
			if (clamp)
				t = Mathf.Clamp01(t);
			return a + delta * t;
		}

		public static Vector3 ProjectPointOnPlane(Vector3 planeNormal, Vector3 planePoint, Vector3 point)
		{
			Vector3 normal = planeNormal.normalized;
			return point - normal * Vector3.Dot(normal, point - planePoint);
		}
	}
}
