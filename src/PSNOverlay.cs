using DG.Tweening;
using UnityEngine;

/// <summary>
/// PSN sign-in prompt of the Puzzle scene. Connect starts the sign-in behind the processing
/// overlay; the prompt closes itself once a sign-in is reported.
/// </summary>
public class PSNOverlay : BaseOverlay
{
	protected override void OnShow()
	{
		PSNBinding.Instance.OnSignIN += OnSignIn;

		_rectTransform.SetY(-2200f);
		_rectTransform.DOAnchorPos(Vector2.zero, 0.35f).SetEase(Ease.OutCubic).SetUpdate(UpdateType.Normal, true);
	}

	protected override void OnHide()
	{
		PSNBinding.Instance.OnSignIN -= OnSignIn;
	}

	private void OnSignIn()
	{
		if (!string.IsNullOrEmpty(PSNBinding.signedInPSNId))
		{
			ApplicationManager.instance.analyticsManager.LogPSNConnect();
			ApplicationManager.instance.ui.processingPurchaseOverlay.Hide();
			Hide();
		}
	}

	public void OnConnectClick()
	{
		ApplicationManager.instance.ui.processingPurchaseOverlay.process = ProcessingPurchaseOverlay.Process.PSN;
		ApplicationManager.instance.ui.processingPurchaseOverlay.Show();
		PSNBinding.ConnectToPSNWithNewUser();
	}

	public void OnCloseClick()
	{
		Hide();
	}
}
