/*
 * Builds the player's walking path from a list of points and answers queries against it. SetPath
 * either fits a Catmull-Rom curve, or keeps the points and rounds sharp corners, optionally
 * thinning them first. Initialize then loads the result into a UnitySteer pathway and caches the
 * start and end points, deltas, directions and end rotation. The mapping queries share one
 * relative-position field, so each call overwrites what the last one left there.
 */
using UnityEngine;
using UnitySteer;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core.Easing;
using Malee.Hive.Util;
using Malee.Hive.Linq;

[System.Serializable]
public class PlayerMovePath
{
	#region Fields

	[SerializeField] private bool useCurve = false;
	[SerializeField] private bool optimize = true;
	[SerializeField] private int curveSlices = 5;
	[SerializeField] private bool smoothHardCorners = true;
	[SerializeField] private float maxCornerRadius = 4.5f;
	[SerializeField] private Ease cornerEasingX = Ease.InSine;
	[SerializeField] private Ease cornerEasingZ = Ease.OutSine;

	private PathRelativePosition relative;
	private Vector3Pathway pathway;

	private int length = 0;

	#endregion

	#region Properties

	public PlayerMovePath()
	{
		pathway = new Vector3Pathway();
		length = 0;
	}

	public Vector3 this[int index]
	{
		get
		{ 
			return pathway.Path[index]; 
		}
	}

	public bool HasValidPath
	{
		get
		{ 
			// A path needs at least two points; shorter inputs still load but leave deltas and
			// directions zero.
			return length >= 2; 
		} 
	}

	public float TotalDistance
	{
		get
		{
			return pathway.TotalPathLength;
		}
	}
	
	public Vector3 Start { get; private set; }
	public Vector3 StartDelta { get; private set; }
	public Vector3 StartDirection { get; private set; }
	public Vector3 End { get; private set; }
	public Vector3 EndDelta { get; private set; }
	public Vector3 EndDirection { get; private set; }
	public Quaternion EndRotation { get; private set; }

	public static implicit operator bool(PlayerMovePath path)
	{
		return path != null;
	}

	#endregion

	#region Public

	public PlayerMovePath SetPath(Vector3 p1, Vector3 p2)
	{
		return Initialize(new Vector3[] { p1, p2 });
	}

	public PlayerMovePath SetPath(Vector3[] points)
	{
		Vector3[] path;
		// Only the straight-line branch goes through SmoothHardCorners; a curved path is not
		// passed to it.
		if(useCurve)
		{
			var curve = Interpolate.NewCatmullRom(points, curveSlices, false);
			path = optimize 
				? curve.ToList().Optimize(0.001f, 0.015f) 
				: curve.ToArray();
		}
		else
		{
			path = optimize ? points.Optimize(0.001f, 0.015f) : points;

			if(smoothHardCorners)
			{
				path = SmoothHardCorners(path);
			}
		}
		return Initialize(path);
	}

	public float GetDistanceFromPoint(Vector3 position)
	{
		return pathway.MapPointToPathDistance(position);
	}

	public Vector3 GetPointFromDistance(float distance)
	{
		return pathway.MapPathDistanceToPoint(distance);
	}

	public Vector3 GetPathPoint(Vector3 position)
	{
		return pathway.MapPointToPath(position, ref relative);
	}

	public Vector3 GetPathPoint(Vector3 position, out PathRelativePosition relativePosition)
	{
		// Writes the shared relative field first and then copies it out, so the out value matches
		// this call's mapping.
		position = pathway.MapPointToPath(position, ref relative);
		relativePosition = relative;
		return position;
	}

	public PathRelativePosition GetRelativePositionAtPoint(Vector3 position)
	{
		pathway.MapPointToPath(position, ref relative);
		return relative;
	}

	public Vector3 GetNormalAtPoint(Vector3 position)
	{
		return GetRelativePositionAtPoint(position).Tangent;
	}

	/// <summary>
	/// With no distance given, the point is the path's end: the point a block on it is moving to.
	/// </summary>
	public Vector3 ProjectPoint(Vector3 position, float distance = float.MaxValue)
	{
		var current = GetDistanceFromPoint(position);
		return GetPointFromDistance(current + distance);
	}

	public void Draw()
	{
		Draw(Color.blue);
	}

	public void Draw(Color color)
	{
		DrawUtil.UseDebug(color);
		DrawUtil.Path(pathway.Path, false, false);
		foreach(var point in pathway.Path)
		{
			DrawUtil.Circle(point, 0.1f);
		}
	}

	#endregion

	#region Private

	private PlayerMovePath Initialize(Vector3[] points)
	{
		length = points.Length;
		pathway.Initialize(points, 0.1f);

		// With zero points, Start and End keep whatever the previous path set; with one point both
		// equal it.
		if(length >= 2)
		{
			Start = points[0];
			End = points[length - 1];
			
			EndDelta = End - points[length - 2];
			EndRotation = Quaternion.LookRotation(EndDelta);
			EndDirection = EndDelta.normalized;

			StartDelta = points[1] - points[0];
			StartDirection = StartDelta.normalized;
		}
		else
		{
			if(length == 1)
			{
				Start = End = points[0];
			}
			EndDelta = Vector3.zero;
			EndRotation = Quaternion.identity;
			EndDirection = Vector3.zero;
			StartDelta = Vector3.zero;
			StartDirection = Vector3.zero;
		}
		return this;
	}

	private Vector3[] SmoothHardCorners(Vector3[] path)
	{
		var length = path.Length;
		// Two points or fewer have no interior corner to round.
		if(length <= 2)
		{
			return path;
		}

		var smoothed = new List<Vector3>();
		var easeX = EaseManager.ToEaseFunction(cornerEasingX);
		var easeZ = EaseManager.ToEaseFunction(cornerEasingZ);
		var cornerHandlePadding = 2.25f;
		var largeDotThreshold = 0.5f;

		for(int i = 0; i < length; i++)
		{
			var position = path[i];
			// Endpoints are copied as they are. An interior point is replaced by a curve only when
			// it is a hard corner, and gentler interior points are left out of the result.
			if(i > 0 && i < length - 1)
			{
				var p1 = position - path[i - 1];
				var p2 = path[i + 1] - position;
				var dot = Vector3.Dot(p1.normalized, p2.normalized);
				// A dot of 0.5 or less means the direction turns by 60 degrees or more.
				if(dot <= largeDotThreshold)
				{
					// reduce the length of the vectors so we're not too close to the handles
					// of each corner - this prevents us from creating unnecessary points after
					// we optimize
					var p1Mag = p1.magnitude;
					var p2Mag = p2.magnitude;
					// Each leg length is mapped, clamped, from the range 2.25 to maxCornerRadius
					// onto half of it. With the default 4.5, a leg of 3.375 gives t 0.5 and a
					// handle of 1.6875, and any leg of 2.25 or less gives 1.125.
					var p1T = Mathf.InverseLerp(cornerHandlePadding, maxCornerRadius, p1Mag);
					var p2T = Mathf.InverseLerp(cornerHandlePadding, maxCornerRadius, p2Mag);
					
					// lerp between our padding value and the maximum corner radius
					p1Mag = Mathf.Lerp(cornerHandlePadding / 2f, maxCornerRadius / 2f, p1T);
					p2Mag = Mathf.Lerp(cornerHandlePadding / 2f, maxCornerRadius / 2f, p2T);

					// create our corner control points
					var c1 = position - Vector3.ClampMagnitude(p1, p1Mag);
					// ClampMagnitude only shortens, so a leg shorter than its handle puts the
					// control point on the neighbouring path point.
					var c2 = position + Vector3.ClampMagnitude(p2, p2Mag);
					// The matrix sets a local frame at c1 whose forward axis runs along the
					// incoming leg, so target holds c2 as a sideways x and a forward z offset.
					var matrix = Matrix4x4.TRS(c1, Quaternion.LookRotation(p1), Vector3.one);
					var target = matrix.inverse.MultiplyVector(c2 - c1);
					
					// now lerp between a selection of points over the eased distance of our control points
					// to create the new curved path topoint
					for(int j = 0; j <= curveSlices; j++)
					{
						// curveSlices + 1 points are emitted, 6 by default, from c1 at t 0 to c2
						// at t 1. Easing x in and z out bends the leg into the corner, with local
						// y kept at 0.
						var t = Mathf.InverseLerp(0, curveSlices, j);
						var x = Mathf.Lerp(0, target.x, easeX(t, 1f, 0f, 0f));
						var z = Mathf.Lerp(0, target.z, easeZ(t, 1f, 0f, 0f));
						var pos = new Vector3(x, 0f, z);
						smoothed.Add(matrix.MultiplyPoint(pos));
					}
				}
			}
			else
			{
				smoothed.Add(position);
			}
		}

		return smoothed.ToArray();
	}

	private Vector3 GetTilePosition(Vector3 position)
	{
		var coordinate = PuzzleTilesManager.instance.GetCoordinateFromPosition(position);
		return PuzzleTilesManager.instance.GetPositionFromCoordinate(coordinate);
	}

	#endregion
};
