/*
 * On Start, fades the attached Image to transparent over fadeTime after a one-second delay, and
 * plays introMusic when it is set.
 */
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

public class HomeIntroOverlay : MonoBehaviour
{
    public float fadeTime;
    public string introMusic;

    private Image image;

    private void Start()
    {
        FadeOut();
    }

    private void FadeOut()
    {
        image = transform.gameObject.GetComponent<Image>();

        image.DOFade(0f, fadeTime).SetDelay(1f);

        if (introMusic != null)
        {
            AudioController.Play(introMusic);
        }
    }
    
}
