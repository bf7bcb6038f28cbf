// A screen shown over others; hiding it raises OnOverlayClose unless HideWithoutEvent is used.
public class BaseOverlay : BaseScreen
{
	public event System.Action OnOverlayClose;

	public override void Hide()
	{
		base.Hide ();

		if (OnOverlayClose != null)
			OnOverlayClose ();
	}

	public void HideWithoutEvent()
	{
		base.Hide ();
	}
}
