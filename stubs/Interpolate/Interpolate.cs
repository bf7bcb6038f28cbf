// Stands in for the Unify wiki Interpolate script (Interpolate.NewCatmullRom): a Catmull-Rom spline through the given nodes.
using System.Collections.Generic;
using UnityEngine;

public static class Interpolate
{
	// Yields `slices` points per segment from each node toward the next, then the last node (or the first again when looping).
	public static IEnumerable<Vector3> NewCatmullRom(Vector3[] nodes, int slices, bool loop)
	{
		int count = nodes.Length;
		if (count == 0) yield break;
		int segments = loop ? count : count - 1;
		for (int i = 0; i < segments; i++)
		{
			Vector3 p0 = nodes[loop ? (i - 1 + count) % count : Mathf.Max(i - 1, 0)];
			Vector3 p1 = nodes[i];
			Vector3 p2 = nodes[(i + 1) % count];
			Vector3 p3 = nodes[loop ? (i + 2) % count : Mathf.Min(i + 2, count - 1)];
			for (int j = 0; j < slices; j++)
			{
				float t = (float)j / slices;
				yield return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t));
			}
		}
		yield return loop ? nodes[0] : nodes[count - 1];
	}
}
