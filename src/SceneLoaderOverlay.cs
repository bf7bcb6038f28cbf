using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Curtain over a scene change: AnimateIn shows it and fades it in before the old scene goes,
/// AnimateOut fades it out once the new scene is loaded and then hides it.
/// </summary>
public class SceneLoaderOverlay : BaseOverlay
{
	public const float FADE_TIME = 0.35f;

	public Image background;

	// The same curtain serves every target scene.
	public void AnimateIn(ApplicationGlobals.SceneType type)
	{
		// Shown with callbacks so it is in activeScreens, which makes Back ignored during the load.
		Show();

		DOTween.Kill(background);
		background.SetAlpha(0f);
		// Unscaled, so a load started from a paused puzzle still fades.
		background.DOFade(1f, FADE_TIME).SetUpdate(UpdateType.Normal, true);
	}

	public void AnimateOut()
	{
		DOTween.Kill(background);
		background.DOFade(0f, FADE_TIME).SetUpdate(UpdateType.Normal, true).OnComplete(Hide);
	}
}
