using UnityEngine;

namespace Malee.Hive.Util
{
	public static class CameraUtil
	{
		/// <summary>
		/// The main camera, or else any camera.
		/// </summary>
		public static Camera GetAny()
		{
			Camera camera = Camera.main;
			if (!camera)
				camera = Object.FindObjectOfType<Camera>();
			return camera;
		}

		/// <summary>
		/// The screen rectangle around the 8 projected corners of the bounds.
		/// </summary>
		public static Rect BoundsToScreenRect(Camera camera, Bounds bounds)
		{
			Vector3 min = bounds.min, max = bounds.max;
			float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
			for (int i = 0; i < 8; i++) {
				Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
				Vector3 screen = camera.WorldToScreenPoint(corner);
				xMin = Mathf.Min(xMin, screen.x);
				yMin = Mathf.Min(yMin, screen.y);
				xMax = Mathf.Max(xMax, screen.x);
				yMax = Mathf.Max(yMax, screen.y);
			}
			return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
		}
	}
}
