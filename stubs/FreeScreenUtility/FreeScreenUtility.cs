// Stands in for the third-party FreeScreenUtility helper: a perspective camera's view bounds and framing depths.
using UnityEngine;

public static class FreeScreenUtility
{
	static float HalfHeightAt(Camera camera, float depth)
	{
		return depth * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
	}

	// Corners of the camera's view rectangle at the given distance in front of it.
	public static void GetWorldScreenBounds(Camera camera, float depth, out Vector3 upperLeft, out Vector3 upperRight, out Vector3 lowerLeft, out Vector3 lowerRight)
	{
		Transform t = camera.transform;
		float halfHeight = HalfHeightAt(camera, depth);
		Vector3 center = t.position + t.forward * depth;
		Vector3 right = t.right * (halfHeight * camera.aspect);
		Vector3 up = t.up * halfHeight;
		upperLeft = center - right + up;
		upperRight = center + right + up;
		lowerLeft = center - right - up;
		lowerRight = center + right - up;
	}

	// Distance at which the camera sees exactly this world width.
	public static float GetDepthForTargetWidth(Camera camera, float width)
	{
		return width * 0.5f / (HalfHeightAt(camera, 1f) * camera.aspect);
	}

	// Distance at which the camera sees exactly this world height.
	public static float GetDepthForTargetHeight(Camera camera, float height)
	{
		return height * 0.5f / HalfHeightAt(camera, 1f);
	}
}
