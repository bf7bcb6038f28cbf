/*
 * Applies the base ambient lighting, then renames the object for the cave.
 */
using UnityEngine;

public class CaveEnvironment : BaseEnvironment
{
    protected override void OnInitialize()
    {
        base.OnInitialize();

        name = "Cave Environment";
    }
}
