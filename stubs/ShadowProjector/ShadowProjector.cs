// Stands in for the shadow projector asset (ShadowProjector, ShadowReceiver): components that keep their settings and project nothing.
using UnityEngine;

public class ShadowProjector : MonoBehaviour
{
	[SerializeField] float _shadowSize = 1f;
	[SerializeField] Rect _uvRect = new Rect(0f, 0f, 1f, 1f);
	[SerializeField] Color _shadowColor = Color.black;
	[SerializeField] float _shadowOpacity = 1f;

	public float ShadowSize { get { return _shadowSize; } set { _shadowSize = value; } }
	public Rect UVRect { get { return _uvRect; } set { _uvRect = value; } }
	public Color ShadowColor { get { return _shadowColor; } set { _shadowColor = value; } }
	public float ShadowOpacity { get { return _shadowOpacity; } set { _shadowOpacity = value; } }
}

public class ShadowReceiver : MonoBehaviour
{
}
