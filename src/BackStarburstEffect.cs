/*
 * Spins two background images in opposite directions each frame; Show makes both opaque and
 * activates the object, and FadeOut fades them and then deactivates it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BackStarburstEffect : GameBehaviour 
{
	public Image backgroundImage1;
	public Image backgroundImage2;

	void Update()
	{
		Vector3 eulerAngles = backgroundImage1.rectTransform.localEulerAngles;
		eulerAngles.z -= 0.75f;
		backgroundImage1.rectTransform.localEulerAngles = eulerAngles;

		eulerAngles = backgroundImage2.rectTransform.localEulerAngles;
		eulerAngles.z += 0.5f;
		backgroundImage2.rectTransform.localEulerAngles = eulerAngles;
	}

    public void Show()
    {
        backgroundImage2.color = backgroundImage1.color = Color.white;
        gameObject.SetActive(true);
    }

	public void FadeOut(float time)
	{
		backgroundImage1.DOFade(0, time).SetEase(Ease.InOutCubic);
		// Image 2 fades 1.5 times as long, so deactivating when it completes waits for both; a
		// time of 1 gives fades of 1 and 1.5 seconds.
		backgroundImage2.DOFade(0, time * 1.5f).SetEase(Ease.InOutCubic).OnComplete(() => 
                {
                    gameObject.SetActive(false);
		});
	}
}
