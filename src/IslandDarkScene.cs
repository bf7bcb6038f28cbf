/*
 * Adds nothing to the base scene setup; SetProperties only calls the base version.
 */
using UnityEngine;

public class IslandDarkScene : BaseScene
{
    protected override void SetProperties()
    {
        base.SetProperties();
    }
}
