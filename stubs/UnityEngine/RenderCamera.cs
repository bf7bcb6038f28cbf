// Stand-in for UnityEngine cameras, lights and render settings: keeps state, real projection math, draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Cameras, lights and render settings here only hold values, and camera point and ray
	/// conversions are computed from the transform and the screen or target texture size. No light,
	/// fog or ambient setting has any effect.
	/// </summary>
	[Flags] public enum DepthTextureMode { None = 0 }
	public enum LightType { Spot, Directional, Point }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, orthographicSize = 5f, nearClipPlane = 0.3f;
		public bool orthographic;
		public Rect rect = new Rect(0, 0, 1, 1);
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture;
		public DepthTextureMode depthTextureMode;

		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras) if (c.CompareTag("MainCamera")) return c;
				return null;
			}
		}
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Camera c in FindObjectsOfType<Camera>()) if (c.isActiveAndEnabled) list.Add(c);
				return list.ToArray();
			}
		}

		public int pixelWidth { get { return (int)(ScreenW * rect.width); } }
		public int pixelHeight { get { return (int)(ScreenH * rect.height); } }
		public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }
		float ScreenW { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		float ScreenH { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		/// <summary>
		/// Unity renders the camera's view once when this is called; this stub does nothing and
		/// writes no pixels.
		/// </summary>
		public void Render() { }

		// Half extents of the view at distance 1 (perspective) or absolute (orthographic).
		Vector2 HalfExtents(float dist)
		{
			float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * dist;
			return new Vector2(h * aspect, h);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector2 e = HalfExtents(v.z);
			Vector3 local = new Vector3((v.x * 2f - 1f) * e.x, (v.y * 2f - 1f) * e.y, v.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector2 e = HalfExtents(local.z);
			float x = e.x == 0 ? 0 : local.x / e.x, y = e.y == 0 ? 0 : local.y / e.y;
			return new Vector3(x * 0.5f + 0.5f, y * 0.5f + 0.5f, local.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 s)
		{
			return new Vector3((s.x - rect.x * ScreenW) / pixelWidth, (s.y - rect.y * ScreenH) / pixelHeight, s.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 v)
		{
			return new Vector3(v.x * pixelWidth + rect.x * ScreenW, v.y * pixelHeight + rect.y * ScreenH, v.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }

		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.rotation * Vector3.forward : near - transform.position;
			return new Ray(near, dir.normalized);
		}

		public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(ScreenToViewportPoint(s)); }
	}

	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public float intensity = 1f;
		public int cullingMask = -1;
	}

	public class FlareLayer : Behaviour { }

	public static class RenderSettings
	{
		public static Rendering.AmbientMode ambientMode;
		public static Color ambientLight, ambientSkyColor, ambientEquatorColor, ambientGroundColor, fogColor;
		public static float ambientIntensity = 1f, fogStartDistance, fogEndDistance = 300f;
		public static bool fog;
	}
}

namespace UnityEngine.Rendering
{
	public enum AmbientMode { Trilight = 1 }
	public enum ShadowCastingMode { Off, On }
}
