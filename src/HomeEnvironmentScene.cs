/*
 * Shows or hides the effects container by toggling the active state of its GameObject.
 */
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;


public class HomeEnvironmentScene : BaseComponent
{
    public RectTransform effectsContainer;

    public void ShowEffects()
    {
        effectsContainer.gameObject.SetActive(true); ;
    }

    public void HideEffects()
    {
        effectsContainer.gameObject.SetActive(false); ;
    }
}
