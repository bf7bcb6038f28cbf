/*
 * A carryable gong that the player picks up only when adjacent and when its tile is an item
 * holder. While the level prepares, a gong on a pressure pad holds the pad down. Reset snaps the
 * gong back to its tile. If that tile holds an active gate, Reset sets the gate inactive, marks it
 * waiting to activate and refreshes its state. The carry interface members forward to the
 * inherited PuzzleEntity members.
 */
using UnityEngine;

public class Gong : PuzzleEntity, ICarryableEntity, IInteractableEntity
{

    #region Private Data

    Transform _carryableObject;

    #endregion

    #region Property Methods

    public PuzzleTileType carryableType
    {
        get
        {
            return _data.type;
        }
    }

    public Transform carryableObject
    {
        get
        {
            return _carryableObject;
        }
    }

    #endregion

    #region Event Methods

    void OnLevelPreparing()
    {
        CheckInitialActivation();
    }

    public override void Reset(PuzzleEntityData entityData)
    {
        ToggleSplashPlane(true);

        _data.SetActive(entityData.isActive);
        _data.SetState(entityData.state);
        transform.position = PuzzleTilesManager.instance.GetPositionFromCoordinate(_assignedTile.data.coordinate);

        // An active gate under the gong is put into waiting mode instead of being left active.
        if (_assignedTile.data.type == PuzzleTileType.Gate)
        {
            Gate gate = _assignedTile.assignedEntity as Gate;

            if (gate.data.isActive)
            {
                gate.data.SetActive(false);
                gate.waitingToActivate = true;

                gate.UpdateState(true);
            }
        }
    }

    #endregion

    #region Private Methods

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Looks up a descendant named "Root" as the carry anchor.
        _carryableObject = _assetModel.FindDeepChild("Root");
    }

    void CheckInitialActivation()
    {
        if (_assignedTile.data.type == PuzzleTileType.PressurePad)
        {
            BaseTrigger trigger = _assignedTile.assignedEntity as BaseTrigger;
            trigger.Activate(true, false);

            trigger.ResetJustActiveMachines();
        }
    }

    #endregion

    #region ITap Methods

    public void OnTap(bool isPlayerAdjacent)
    {
        // Both conditions must hold. A tap from a distance does nothing.
        if (isPlayerAdjacent
            && PuzzleHelper.IsItemHolder(_assignedTile))
        {
            PuzzleEntitiesManager.instance.player.PickUp(this);
        }
    }

    #endregion

    #region ICarryable

    void ICarryableEntity.MoveTo(Vector3 position)
    {
        MoveTo(position);
    }

    GameObject ICarryableEntity.gameObject
    {
        get
        {
            return base.gameObject;
        }
    }

    Transform ICarryableEntity.transform
    {
        get
        {
            return base.transform;
        }
    }

    PuzzleEntityData ICarryableEntity.data
    {
        get
        {
            return base.data;
        }
    }

    #endregion
}
