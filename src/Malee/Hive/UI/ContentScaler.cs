namespace Malee.Hive.UI {
	using UnityEngine;

	/// <summary>
	/// While enabled, scales the object uniformly each frame so content of contentSize fits its
	/// RectTransform; disable it to let something else drive the scale.
	/// </summary>
	public class ContentScaler : MonoBehaviour {
		public Vector2 contentSize = Vector2.one;

		void LateUpdate() {
			RectTransform rectTransform = GetComponent<RectTransform>();
			if (!rectTransform) {
				return;
			}

			Rect rect = rectTransform.rect;
			if (contentSize.x <= 0f || contentSize.y <= 0f || rect.width <= 0f || rect.height <= 0f) {
				return;
			}

			float scale = Mathf.Min(rect.width / contentSize.x, rect.height / contentSize.y);
			transform.localScale = new Vector3(scale, scale, scale);
		}
	}
}
