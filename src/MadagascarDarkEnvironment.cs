/*
 * Applies the base ambient lighting, then renames the object for this dark environment.
 */
using UnityEngine;

public class MadagascarDarkEnvironment : BaseEnvironment
{
    protected override void OnInitialize()
    {
        base.OnInitialize();

        name = "Madagascar Dark Environment";
    }
}
