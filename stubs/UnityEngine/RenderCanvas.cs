// Stand-in for UnityEngine canvases, fonts and UI vertices: values kept, nothing is drawn.
namespace UnityEngine
{
	/// <summary>
	/// Canvases, canvas groups and fonts here only hold field values; nothing builds, scales or
	/// draws UI.
	/// </summary>
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum HorizontalWrapMode { Wrap }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
		public float planeDistance = 100f, referencePixelsPerUnit = 100f;
		public int sortingOrder;
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
		public bool interactable = true, ignoreParentGroups;
	}

	public class CanvasRenderer : Component
	{
	}

	public class Font : Object { }

	public struct UIVertex
	{
		public Vector3 position, normal;
		public Color32 color;
		public Vector2 uv0;
		public Vector4 tangent;

		public static UIVertex simpleVert = new UIVertex { position = Vector3.zero, normal = Vector3.back, tangent = new Vector4(1, 0, 0, -1), color = new Color32(255, 255, 255, 255) };
	}
}
