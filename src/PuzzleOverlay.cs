/*
 * Fades a full-screen background image in and out, with FadeIn running on unscaled time so it
 * still animates while the game is paused; FadeOut hides the screen once the fade ends.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PuzzleOverlay : BaseScreen
{
	public Image background;

	public void FadeIn(
		float duration,
		float delay = 0f,
		float value = 1f)
	{
		// Stops any running fade on the image first, so that two calls close together don't fight
		// over its alpha.
		DOTween.Kill(background);
		background.SetAlpha(0f);
		background.DOFade(value, duration)
			.SetDelay(delay)
			.SetUpdate(UpdateType.Normal, true);
	}

	public void FadeOut(
		float duration,
		float delay = 0f)
	{
		background.SetAlpha(1f);
		background.DOFade(0f, duration)
			.SetDelay(delay)
			.OnComplete(Hide);
	}

	public void SetAlpha(float value)
	{
		background.SetAlpha(value);
	}

	protected override void OnShow()
	{
		SetAlpha(1f);
	}

	protected override void OnHide()
	{
	}
}
