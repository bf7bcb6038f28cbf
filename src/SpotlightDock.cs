/*
 * A trigger that stays off while the player, or a blocker, explosive, gong or stone, occupies its
 * tile. Activate and Deactivate change the base trigger state. UpdateState then resizes the
 * collider, switches the animator and plays a sound, and ResetJustActiveMachines runs after a
 * delay of one frame's deltaTime. Initialization also picks a world symbol material and points the
 * symbol quad's UVs at this dock's atlas cell.
 */
using DG.Tweening;
using UnityEngine;

public class SpotlightDock : BaseTrigger, IWalkableEntity
{
    public Material[] symbolMaterials;

    private Vector3 initialPosition;
    private Mesh symbolMesh;

    public override void Activate(bool initialState = false, bool showSymbols = true)
    {
        if (ShouldActivate())
        {
            base.Activate(initialState, showSymbols);
            UpdateState();
            DOVirtual.DelayedCall(Time.deltaTime, ResetJustActiveMachines);
        }
    }

    public override void Deactivate(bool initialState = false, bool showSymbols = true)
    {
        // Symbols are never shown on deactivation, whatever showSymbols says.
        base.Deactivate(initialState, false);
        UpdateState();
        DOVirtual.DelayedCall(Time.deltaTime, ResetJustActiveMachines);
    }

    public void OnPlayerWalkedOn()
    {
        // Override IWalkableEntity
    }

    public bool ShouldActivate()
    {
        // Don't activate if player is on the Spotlight Dock
        if (PuzzleEntitiesManager.instance.player != null && _assignedTile.data.coordinate == PuzzleEntitiesManager.instance.player.coordinate)
        {
            return false;
        }

        // Don't activate while a Blocker, Explosive, Gong or Stone sits on the Spotlight Dock
        if (_assignedTile.assignedItem != null && (_assignedTile.assignedItem.data.type == PuzzleTileType.MovableBlocker ||
                                                   _assignedTile.assignedItem.data.type == PuzzleTileType.Explosive ||
                                                   _assignedTile.assignedItem.data.type == PuzzleTileType.Gong ||
                                                   _assignedTile.assignedItem.data.type == PuzzleTileType.Stone))
        {
            return false;
        }

        return true;
    }

    public void OnPlayerWalkedOff()
    {
        // Override IWalkableEntity
    }

    public Transform GetPlayerPivot()
    {
        return _assetModel;
    }

    public override void Reset(PuzzleEntityData entityData)
    {
        base.Reset(entityData);
        UpdateState();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        initialPosition = transform.localPosition;

        UpdateState();

        // Requires at least one extra mesh, and two symbol materials for non-Scotland worlds.
        _assetDefinition.extraMeshes[0].sharedMaterial = GetSymbolMaterial(LevelManager.GetWorld());
        // Reading MeshFilter.mesh gives this object its own mesh instance, so the UV edit below
        // leaves the shared asset alone; OnDestroy frees that instance.
        symbolMesh = _assetDefinition.extraMeshes[0].GetComponent<MeshFilter>().mesh;

        // The atlas has 5 columns and 2 rows: id 7 gives x = 0.4 and y = 0, so the UVs span 0.4 to
        // 0.6 across and 0 to 0.5 up.
        float x = (data.spotlightId % 5) * 0.2f;
        float y = 0.5f - Mathf.Floor(data.spotlightId/5) * 0.5f;
        // Vertices 0 and 3 take the left edge, 1 and 2 the right edge, 0 and 2 the bottom, and 1
        // and 3 the top.
        Vector2[] uvs = symbolMesh.uv;
        uvs[0].x = uvs[3].x = x;
        uvs[1].x = uvs[2].x = x + 0.2f;
        uvs[0].y = uvs[2].y = y;
        uvs[1].y = uvs[3].y = y + 0.5f;
        symbolMesh.uv = uvs;

        // Rotation 0 keeps the prefab's rotation; 1 gives 0 degrees about Y, 2 gives 45, and each
        // further step adds 45.
        if (data.spotlightRotation > 0)
        {
            _assetDefinition.extraMeshes[0].transform.localRotation = Quaternion.Euler(new Vector3(90, (data.spotlightRotation-1) * 45, 0));
        }
    }

    private Material GetSymbolMaterial(World world)
    {
        Material mat;

        switch (world)
        {
            case World.Scotland:
                mat = symbolMaterials[0];
                break;

            default:
                mat = symbolMaterials[1];
                break;
        }

        return mat;
    }

    private void UpdateState()
    {
        Color symbolColor = Color.white;
        if (_data.isActive)
        {
            // A 2.8-tall box centered at 1.4 spans 0 to 2.8 above the pivot.
            _collider.center = new Vector3(0, 1.4f, 0);
            _collider.size = new Vector3(1.86f, 2.8f, 1.86f);
            
            animator.SetActive(true);

            if (activateSound != null) activateSound.Play();
        }
        else
        {
            // Inactive: a zero-height box at the pivot.
            _collider.center = new Vector3(0, 0, 0);
            _collider.size = new Vector3(1.86f, 0.0f, 1.86f);

            animator.SetActive(false);

            if (deactivateSound != null) deactivateSound.Play();
        }
    }

    void OnDestroy()
    {
        if (symbolMesh)
        {
            Destroy(symbolMesh);
            symbolMesh = null;
        }
    }
}
