// Stand-in for UnityEngine.UI graphics (Graphic, Image, RawImage, Text) and VertexHelper: values kept, nothing drawn.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// UI graphics keep colour, sprite, texture and text values, and Image, RawImage and Text work
	/// out native or preferred sizes from them. No rebuild is ever scheduled.
	/// </summary>
	public class VertexHelper : IDisposable
	{
		readonly List<UIVertex> verts = new List<UIVertex>();
		readonly List<int> indices = new List<int>();

		public void Clear() { verts.Clear(); indices.Clear(); }
		public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
		{
			UIVertex v = UIVertex.simpleVert;
			v.position = position; v.color = color; v.uv0 = uv0;
			verts.Add(v);
		}
		public void AddTriangle(int idx0, int idx1, int idx2) { indices.Add(idx0); indices.Add(idx1); indices.Add(idx2); }
		public void Dispose() { Clear(); }
	}

	[RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;

		public virtual Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }
		public virtual Texture mainTexture { get { return null; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

		public virtual void SetNativeSize() { }
		public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
		/// <summary>
		/// Unity marks the graphic for a layout, vertex or material rebuild in these three methods;
		/// here they are empty, so changing colour, sprite or text triggers no rebuild.
		/// </summary>
		public virtual void SetLayoutDirty() { }
		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }

		// The mesh is never drawn; this is only what a subclass's base call gets: a quad over the rect.
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			Rect r = rectTransform != null ? rectTransform.rect : new Rect();
			Color32 c = color;
			vh.Clear();
			vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0, 0));
			vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0, 1));
			vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1, 1));
			vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1, 0));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{

		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;
		Sprite m_OverrideSprite;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; SetAllDirty(); } }
		public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; SetAllDirty(); } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
		public override Texture mainTexture { get { return overrideSprite != null ? overrideSprite.texture : null; } }
		public float pixelsPerUnit
		{
			get
			{
				Canvas c = canvas;
				float spritePpu = overrideSprite != null ? overrideSprite.pixelsPerUnit : 100f;
				return spritePpu / (c != null ? c.referencePixelsPerUnit : 100f);
			}
		}

		public override void SetNativeSize()
		{
			if (overrideSprite == null) return;
			Rect r = overrideSprite.rect;
			rectTransform.anchorMax = rectTransform.anchorMin;
			rectTransform.sizeDelta = new Vector2(r.width / pixelsPerUnit, r.height / pixelsPerUnit);
			SetAllDirty();
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;
		public Rect uvRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture { get { return m_Texture; } set { m_Texture = value; SetMaterialDirty(); } }
		public override Texture mainTexture { get { return m_Texture; } }

		public override void SetNativeSize()
		{
			if (m_Texture == null) return;
			rectTransform.anchorMax = rectTransform.anchorMin;
			rectTransform.sizeDelta = new Vector2(m_Texture.width * uvRect.width, m_Texture.height * uvRect.height);
			SetAllDirty();
		}
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		public Font font;
		public int fontSize = 14;
		public TextAnchor alignment;
		public float lineSpacing = 1f;
		public bool supportRichText = true;
		public HorizontalWrapMode horizontalOverflow;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; SetVerticesDirty(); SetLayoutDirty(); } }

		// Estimates: glyphs are taken as half the font size wide, lines as 1.15 font sizes tall.
		float GlyphWidth { get { return fontSize * 0.5f; } }
		string[] Lines { get { return (supportRichText ? Regex.Replace(m_Text, "<[^>]+>", "") : m_Text).Split('\n'); } }

		public virtual float preferredWidth
		{
			get { int longest = 0; foreach (string l in Lines) longest = Math.Max(longest, l.Length); return longest * GlyphWidth; }
		}

		public virtual float preferredHeight
		{
			get
			{
				float wrapWidth = horizontalOverflow == HorizontalWrapMode.Wrap && rectTransform != null ? rectTransform.rect.width : 0f;
				int lines = 0;
				foreach (string l in Lines)
					lines += wrapWidth > 0f ? Math.Max(1, (int)Math.Ceiling(l.Length * GlyphWidth / wrapWidth)) : 1;
				return lines * fontSize * 1.15f * lineSpacing;
			}
		}
	}
}
