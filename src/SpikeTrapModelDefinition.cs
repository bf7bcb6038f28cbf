using UnityEngine;

/// <summary>
/// Adds danger meshes to the base model definition.
/// </summary>
public class SpikeTrapModelDefinition : AssetModelDefinition
{
    /*
     * Sets of meshes that need to be colored depending on the Spike Tile symbol color.
     */
    public Renderer[] dangerMeshes;
}
