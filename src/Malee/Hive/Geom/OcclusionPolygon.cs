/*
 * Samples how far one can see around a point on the XZ plane by casting evenly spaced rays or
 * sphere casts, and turns the end of each cast into a polygon vertex. SimplifyPolygon can then
 * thin the vertices. The two shorter overloads only work out a start angle and an arc before
 * delegating to the third.
 */
using UnityEngine;
using Malee.Hive.Util;

namespace Malee.Hive.Geom
{
	/*-----------------------------------------------------------------------
	 * OcclusionPolygon
	 * -----------------------------------------------------------------------
	 * Utility class to sample FOV occlusion using raycasts.
	 *---------------------------------------------------------------------*/

	public class OcclusionPolygon : Polygon
	{
		public OcclusionPolygon(Vector3[] points)
			: base(points)
		{
		}
		
		public static OcclusionPolygon GetOcclusion(Vector3 origin, float radius, float width, int samples, float cropThreshold, int layerMask)
		{
			return GetOcclusion(origin, 0f, (Mathf.PI * 2), radius, width, samples, cropThreshold, layerMask);
		}

		public static OcclusionPolygon GetOcclusion(Vector3 origin, Vector3 direction, float arc, float radius, float width, int samples, float cropThreshold, int layerMask)
		{
			// Starts half the arc before the direction's angle (converted from degrees to
			// radians), so the sweep is centred on direction.
			return GetOcclusion(origin, (-arc * 0.5f) + (MathUtil.VectorToAngle(direction) * Mathf.Deg2Rad), arc, 
				radius, width, samples, cropThreshold, layerMask);
		}

		public static OcclusionPolygon GetOcclusion(Vector3 origin, float angle, float arc, float radius, float width, int samples, float cropThreshold, int layerMask)
		{
			// Samples start at angle and step by arc/samples, so the last one lands one step short
			// of angle+arc. A full circle with 8 samples steps π/4 and never repeats the start.
			float step = arc / samples;

			int i;
			Vector3 dir = Vector3.forward;
			Ray ray = new Ray(origin, dir);
			width = Mathf.Max(width, 0f);

			RaycastHit hit;
			var points = new System.Collections.Generic.List<Vector3>();
			for (i = 0; i < samples; ++i) {
				dir.x = Mathf.Sin(angle);
				dir.z = Mathf.Cos(angle);
				ray.direction = dir;

				bool hitting = false;
				if (radius > 0) {
					hitting = Physics.SphereCast(ray.origin, width, ray.direction, out hit, radius, layerMask);
				} else {
					hitting = Physics.Raycast(ray, out hit, radius, layerMask);
				}
				// A hit point is pushed out along the surface normal by width; a miss ends width
				// short of radius along the ray.
				points.Add(hitting ? hit.point + (hit.normal * width) : ray.GetPoint(radius - width));

				angle += step;
			}
			
			// A negative threshold skips simplification.
			if (cropThreshold >= 0f) {
				points = SimplifyPolygon(points, cropThreshold);
			}

			return new OcclusionPolygon(points.ToArray());
		}
	}
}
