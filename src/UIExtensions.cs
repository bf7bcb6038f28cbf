/*
 * Extension methods for UI components. They read and write the RectTransform's anchored position
 * and sizeDelta, set a Graphic's colour or alpha, switch the GameObject on or off, and search a
 * Transform's descendants by name. Every position and size call goes through GetRect. Each
 * single-axis setter keeps the other axis unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shortcuts on UI components: colour, the RectTransform's anchored position and size, and
/// visibility (the GameObject's active state).
/// </summary>
public static class UIExtensions
{
	public static void SetAlpha(this Graphic graphic, float alpha)
	{
		// Color is a struct returned by a property, so a copy is changed and then assigned back.
		Color color = graphic.color;
		color.a = alpha;
		graphic.color = color;
	}

	public static void SetColor(this Graphic graphic, Color color)
	{
		graphic.color = color;
	}

	public static float GetX(this Component component)
	{
		return GetRect(component).anchoredPosition.x;
	}

	public static float GetY(this Component component)
	{
		return GetRect(component).anchoredPosition.y;
	}

	public static void SetX(this Component component, float x)
	{
		RectTransform rect = GetRect(component);
		// A new vector is built with the current y kept, so SetX(c, 50) on (10, -160) gives (50,
		// -160).
		rect.anchoredPosition = new Vector2(x, rect.anchoredPosition.y);
	}

	public static void SetY(this Component component, float y)
	{
		RectTransform rect = GetRect(component);
		rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, y);
	}

	public static Vector2 GetPosition(this Component component)
	{
		return GetRect(component).anchoredPosition;
	}

	public static void SetPosition(this Component component, float x, float y)
	{
		GetRect(component).anchoredPosition = new Vector2(x, y);
	}

	public static float GetWidth(this Component component)
	{
		return GetRect(component).sizeDelta.x;
	}

	public static float GetHeight(this Component component)
	{
		return GetRect(component).sizeDelta.y;
	}

	public static void SetWidth(this Component component, float width)
	{
		RectTransform rect = GetRect(component);
		rect.sizeDelta = new Vector2(width, rect.sizeDelta.y);
	}

	public static void SetHeight(this Component component, float height)
	{
		RectTransform rect = GetRect(component);
		// sizeDelta is the drawn size only when the anchors meet; with stretched anchors it is the
		// difference from the parent.
		rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
	}

	public static void SetDimensions(this Component component, float width, float height)
	{
		GetRect(component).sizeDelta = new Vector2(width, height);
	}

	/// <summary>
	/// The laid-out height (rect.height), unlike GetHeight which reads sizeDelta.
	/// </summary>
	public static float GetRectHeight(this Component component)
	{
		return GetRect(component).rect.height;
	}

	public static void Show(this Component component)
	{
		// Deactivating the whole GameObject also stops its Update calls and running coroutines.
		component.gameObject.SetActive(true);
	}

	public static void Hide(this Component component)
	{
		component.gameObject.SetActive(false);
	}

	public static void SetVisible(this Component component, bool visible)
	{
		component.gameObject.SetActive(visible);
	}

	/// <summary>
	/// Searches all descendants depth first by name; null when none matches.
	/// </summary>
	public static Transform FindDeepChild(this Transform parent, string name)
	{
		for (int i = 0; i < parent.childCount; i++) {
			Transform child = parent.GetChild(i);
			// Each child's subtree is searched before the next sibling is checked. If child A has
			// a descendant named "X" and a later sibling B is named "X", the descendant under A is
			// returned.
			if (child.name == name)
				return child;
			Transform result = child.FindDeepChild(name);
			if (result != null)
				return result;
		}
		return null;
	}

	private static RectTransform GetRect(Component component)
	{
		// A RectTransform is used as it is; any other component, such as an Image, resolves to the
		// RectTransform on its GameObject.
		return component as RectTransform ?? component.GetComponent<RectTransform>();
	}
}
