/*
 * Applies the base ambient lighting, then renames the object for the island.
 */
using UnityEngine;

public class IslandEnvironment : BaseEnvironment
{
    protected override void OnInitialize()
    {
        base.OnInitialize();

        name = "Island Environment";
    }
}
