using UnityEngine;

// A lightweight BaseScreen for list items and widgets, with no ScreenManager registration.
public class BaseComponent : MonoBehaviour
{
	private RectTransform _rectTransform;

	public RectTransform rectTransform
	{
		get
		{
			if (_rectTransform == null)
				_rectTransform = GetComponent<RectTransform> ();
			return _rectTransform;
		}
	}

	public virtual void Show()
	{
		gameObject.SetActive (true);
		OnShow ();
	}

	public virtual void Hide()
	{
		OnHide ();
		gameObject.SetActive (false);
	}

	protected virtual void OnShow()
	{
	}

	protected virtual void OnHide()
	{
	}
}
