// Stands in for UnitySteer (Vector3Pathway, PathRelativePosition): a polyline path with real distance, projection and tangent math.
using System.Collections.Generic;
using UnityEngine;

namespace UnitySteer
{
	public struct PathRelativePosition
	{
		public int SegmentIndex;
		public float Outside;
		public Vector3 Tangent;
	}

	public class Vector3Pathway
	{
		List<Vector3> _points = new List<Vector3>();
		float[] _lengths = new float[0];
		Vector3[] _normals = new Vector3[0];
		float _radius;

		public IList<Vector3> Path { get { return _points; } }
		public float TotalPathLength { get { return _lengths.Length > 0 ? _lengths[_lengths.Length - 1] : 0f; } }

		public void Initialize(IList<Vector3> path, float radius)
		{
			_points = new List<Vector3>(path);
			_radius = radius;
			int count = _points.Count;
			_lengths = new float[count];
			_normals = new Vector3[count];
			for (int i = 1; i < count; i++)
			{
				Vector3 segment = _points[i] - _points[i - 1];
				_lengths[i] = _lengths[i - 1] + segment.magnitude;
				_normals[i] = segment.normalized;
			}
		}

		// Index i (>= 1) of the segment from point i-1 to i nearest to the point, and the nearest point on it.
		int NearestSegment(Vector3 point, out Vector3 onPath, out float along)
		{
			int best = 0;
			float bestDistance = float.MaxValue;
			onPath = _points.Count > 0 ? _points[0] : Vector3.zero;
			along = 0f;
			for (int i = 1; i < _points.Count; i++)
			{
				float segmentLength = _lengths[i] - _lengths[i - 1];
				float t = Mathf.Clamp(Vector3.Dot(point - _points[i - 1], _normals[i]), 0f, segmentLength);
				Vector3 candidate = _points[i - 1] + _normals[i] * t;
				float distance = (point - candidate).sqrMagnitude;
				if (distance < bestDistance)
				{
					bestDistance = distance;
					best = i;
					onPath = candidate;
					along = t;
				}
			}
			return best;
		}

		public Vector3 MapPointToPath(Vector3 point, ref PathRelativePosition tStruct)
		{
			Vector3 onPath;
			float along;
			int segment = NearestSegment(point, out onPath, out along);
			tStruct.SegmentIndex = segment;
			tStruct.Tangent = segment > 0 ? _normals[segment] : Vector3.zero;
			tStruct.Outside = Vector3.Distance(point, onPath) - _radius;
			return onPath;
		}

		public float MapPointToPathDistance(Vector3 point)
		{
			Vector3 onPath;
			float along;
			int segment = NearestSegment(point, out onPath, out along);
			return segment > 0 ? _lengths[segment - 1] + along : 0f;
		}

		public Vector3 MapPathDistanceToPoint(float pathDistance)
		{
			if (_points.Count == 0) return Vector3.zero;
			float distance = Mathf.Clamp(pathDistance, 0f, TotalPathLength);
			for (int i = 1; i < _points.Count; i++)
			{
				if (_lengths[i] >= distance) return _points[i - 1] + _normals[i] * (distance - _lengths[i - 1]);
			}
			return _points[_points.Count - 1];
		}
	}
}
