/*
 * Plays a separate sound clip for each pointer phase on a UI element: press, release and click.
 * All three clips must be assigned before input arrives, because each handler calls Play on its
 * clip without checking it.
 */
using UnityEngine;
using DG.Tweening;

public class UISoundClip : MonoBehaviour, 
    UnityEngine.EventSystems.IPointerClickHandler,
    UnityEngine.EventSystems.IPointerDownHandler,
    UnityEngine.EventSystems.IPointerUpHandler
{
    public SoundClip downAudio;
    public SoundClip upAudio;
    public SoundClip clickAudio;

    /// <summary>
    /// Runs as soon as the pointer goes down, before the release and the click.
    /// </summary>
    void UnityEngine.EventSystems.IPointerDownHandler.OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        this.downAudio.Play();
    }

    void UnityEngine.EventSystems.IPointerClickHandler.OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        this.clickAudio.Play();
    }

    void UnityEngine.EventSystems.IPointerUpHandler.OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
    {
        this.upAudio.Play();
    }
}
