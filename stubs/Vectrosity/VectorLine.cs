// Stands in for Vectrosity (VectorLine, Joins): a line keeps its points and settings on a RectTransform and draws nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum Joins { Fill, Weld, None }

	public class VectorLine
	{
		static Camera _camera3D;

		RectTransform _rectTransform;
		List<Vector2> _points2;
		List<Vector3> _points3;

		public Color color;
		public float lineWidth = 1f;
		public Texture texture;
		public float textureScale;
		public Material material;
		public Joins joins = Joins.None;
		public int drawEnd;
		public int endPointsUpdate;

		public RectTransform rectTransform { get { return _rectTransform; } }
		public List<Vector2> points2 { get { return _points2; } set { _points2 = value; } }
		public List<Vector3> points3 { get { return _points3; } set { _points3 = value; } }

		VectorLine(Color color)
		{
			this.color = color;
			_rectTransform = new GameObject("Vector Line", typeof(RectTransform)).GetComponent<RectTransform>();
		}

		public static VectorLine SetLine(Color color, params Vector2[] points)
		{
			VectorLine line = new VectorLine(color);
			line._points2 = new List<Vector2>(points);
			line.drawEnd = points.Length - 1;
			return line;
		}

		public static VectorLine SetLine3D(Color color, params Vector3[] points)
		{
			VectorLine line = new VectorLine(color);
			line._points3 = new List<Vector3>(points);
			line.drawEnd = points.Length - 1;
			return line;
		}

		public static void SetCamera3D(Camera camera)
		{
			_camera3D = camera;
		}

		public static void Destroy(List<VectorLine> lines)
		{
			for (int i = 0; i < lines.Count; i++)
			{
				if (lines[i] != null && lines[i]._rectTransform) Object.Destroy(lines[i]._rectTransform.gameObject);
				lines[i] = null;
			}
		}

		public void SetCanvas(Canvas canvas)
		{
			_rectTransform.SetParent(canvas.transform, false);
		}

		/// <summary>
		/// Draw and Draw3D have empty bodies in this stub and render nothing, unlike Vectrosity,
		/// where they build and draw the line.
		/// </summary>
		public void Draw() { }

		public void Draw3D() { }
	}
}
