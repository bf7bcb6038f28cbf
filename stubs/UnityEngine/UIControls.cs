// Stand-in for UnityEngine.UI controls, layout and canvas helpers (Button, ScrollRect, layout groups ...): values kept; a Button clicked invokes onClick.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Controls keep their serialized values, and Button.OnPointerClick invokes onClick only for a
	/// left click on an active, interactable button. Nothing here measures content, lays out
	/// children or raycasts.
	/// </summary>
	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;

		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			foreach (CanvasGroup g in GetComponentsInParent<CanvasGroup>())
			{
				if (!g.interactable) return false;
				if (g.ignoreParentGroups) break;
			}
			return true;
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}
	}

	public class Scrollbar : Selectable
	{
		[SerializeField] float m_Value;
		public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
	}

	public class ScrollRect : UIBehaviour
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		public RectTransform viewport;
		public bool vertical = true;
		public Scrollbar horizontalScrollbar, verticalScrollbar;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		[SerializeField] Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

		// Positions are kept as set (no content measuring); a change is reported through onValueChanged and the scrollbars.
		public Vector2 normalizedPosition
		{
			get { return m_NormalizedPosition; }
			set
			{
				if (value == m_NormalizedPosition) return;
				m_NormalizedPosition = value;
				if (horizontalScrollbar != null) horizontalScrollbar.value = value.x;
				if (verticalScrollbar != null) verticalScrollbar.value = value.y;
				onValueChanged.Invoke(value);
			}
		}
		public float horizontalNormalizedPosition { get { return m_NormalizedPosition.x; } set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); } }
		public float verticalNormalizedPosition { get { return m_NormalizedPosition.y; } set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); } }
	}

	public abstract class LayoutGroup : UIBehaviour
	{
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class CanvasScaler : UIBehaviour
	{
		/// <summary>
		/// Unity's CanvasScaler changes the canvas scale factor to fit this resolution; here the
		/// value is only stored.
		/// </summary>
		public Vector2 referenceResolution = new Vector2(800, 600);
	}

	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		Canvas Canvas { get { return GetComponent<Canvas>(); } }
		public override Camera eventCamera { get { Canvas c = Canvas; return c == null || c.renderMode == RenderMode.ScreenSpaceOverlay ? null : c.worldCamera; } }
		public override int sortOrderPriority
		{
			get { Canvas c = Canvas; return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.sortingOrder : base.sortOrderPriority; }
		}
	}
}
