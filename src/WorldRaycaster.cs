/*
 * Makes screen-space canvases report their canvas sorting order as the raycaster's sort priority.
 * World-space canvases keep the base value.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldRaycaster : GraphicRaycaster
{
    public override int sortOrderPriority
    {
        get
        {
            if (GetComponent<Canvas>().renderMode == RenderMode.ScreenSpaceOverlay ||
                GetComponent<Canvas>().renderMode == RenderMode.ScreenSpaceCamera)
            {
                return GetComponent<Canvas>().sortingOrder;
            }

            return base.sortOrderPriority;
        }
    }
}
