/*
 * Slides in a full-screen "processing" panel over a darkened background. The title is chosen from
 * the Process value, and a spinner turns while the panel is active. Restore and PSN hide
 * themselves after five seconds. Purchase has no timeout here.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using Vectrosity;

public class ProcessingPurchaseOverlay : BaseOverlay
{
	public enum Process
	{
		Purchase,
		Restore,
		PSN
	}

    public Image spinner;
    public Text title;
    public Process process;

	public float timeOpen;
	public RectTransform content;
	public Image fullBackground;

	/************************************************************************
	******************************* CLASS **********************************
	************************************************************************/
    protected override void OnShow()
    {
		// The panel starts 2200 units below and slides to zero over 0.35 s after a 0.2 s delay,
		// while the background fades to 90% opacity.
		content.SetY(-2200f);
		content.DOAnchorPos(Vector2.zero, 0.35f).SetEase(Ease.OutCubic).SetDelay(0.2f);

		fullBackground.SetAlpha(0);
		fullBackground.DOFade(0.9f, 0.35f);

		// Resetting here restarts the five-second timeout on every show.
		timeOpen = 0f;

		if (process == Process.Purchase)
		{
			title.text = Lingo.localization.Get("application_processing_purchase");
		}
		else if (process == Process.Restore)
		{
			title.text = Lingo.localization.Get("application_restoring_purchases");
		}
		else if (process == Process.PSN)
		{
			title.text = Lingo.localization.Get("application_psn_loading_message");
		}
    }

    protected override void OnHide()
    {
    }

    private void Update()
    {
        if (spinner.IsActive())
        {
            Vector3 euler = spinner.rectTransform.localEulerAngles;
            // Turns 15 degrees per frame, so the spin speed depends on the frame rate.
            euler.z += 15f;
            spinner.rectTransform.localEulerAngles = euler;
        }

		if (process == Process.Restore || process == Process.PSN)
		{
			timeOpen += Time.deltaTime;
			if (timeOpen > 5f)
			{
				Hide();
			}
		}
    }
}
