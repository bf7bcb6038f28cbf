/*
 * Plays the puzzle-complete sequence: it turns on scene fog with the configured colour and
 * distances, activates the player UI and starts its game-complete animation, and on screens wider
 * than the iPad ratio moves the 3D container down.
 */
using UnityEngine;
using UnityEngine.Events;

using DG.Tweening;

public class PuzzleCompleteScene : MonoBehaviour
{
    public int fogStart;
    public int fogEnd;

    public RectTransform container3d;
    public PlayerUI player;

    public Color fogColor;

    public void Animate(UnityAction onComplete)
    {
        RenderSettings.fog = true;
        RenderSettings.fogColor = fogColor;
        RenderSettings.fogStartDistance = fogStart;
        RenderSettings.fogEndDistance = fogEnd;

        player.gameObject.SetActive(true);
        player.AnimateGameComplete();

        if (Device.IsAspectRatioBigger(Device.ASPECT_RATIO_IPAD))
            container3d.anchoredPosition += Vector2.down * 315;

        // onComplete runs nine seconds after Animate, however long the player animation takes.
        DOVirtual.DelayedCall(9.0f, () =>
        {
            onComplete.Invoke();
        });
    }
}
