/*
 * A block the player grabs and moves. An initial state above zero makes it a turn counter. In that
 * mode an extra mesh is shown, and on each turn the player holds the block, the state advances,
 * wrapping to 1 after the last state. The extra mesh is then tinted darker for each state. Reset
 * stops move tweens, snaps the block onto its tile, handles a gate or elevator beneath it and
 * reapplies the tint. Tapping when adjacent makes the player grab it.
 */
using UnityEngine;
using DG.Tweening;

public class MovableBlocker : PuzzleEntity, IInteractableEntity, IMovableEntity, ITurnEntity
{
    bool _updateTurn;
    float initialYPosition;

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


        // Stops a running move tween so it cannot pull the block away after the snap.
        DOTween.Kill(transform);
        transform.position = PuzzleTilesManager.instance.GetPositionFromCoordinate(_assignedTile.data.coordinate);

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

        Vector3 position = transform.position;

        // On an elevator, the height follows the elevator: 0 when active, -HEIGHT when lowered.
        // Every other tile uses 0.
        if (_assignedTile.data.type == PuzzleTileType.Elevator)
        {
            Elevator elevator = _assignedTile.assignedEntity as Elevator;

            if (elevator.data.isActive)
            {
                position.y = 0 - 0;
            }
            else
            {
                position.y = -elevator.HEIGHT;
            }
        }
        else
        {
            position.y = 0;
        }

        transform.position = position;
        UpdateState();

        
    }

    public override void ExecuteTurn()
    {
        if (_updateTurn)
        {
            if (PuzzleEntitiesManager.instance.player.movableEntity != null
                && PuzzleEntitiesManager.instance.player.movableEntity as MovableBlocker == this)
            {
                IncrementState();
                UpdateState();
            }
        }
    }

    #endregion

    #region Private Methods

    protected override void OnInitialized()
    {
        base.OnInitialized();

        _glowValue = 0.15f;

        // Turn mode is decided once from the initial state. Reset does not change it.
        _updateTurn = _data.state > 0;

        if (_updateTurn)
        {
            // Expects the asset to have at least one extra mesh.
            _assetDefinition.extraMeshes[0].gameObject.SetActive(true);
            UpdateState();
        }
        else
        {
            _assetDefinition.extraMeshes[0].gameObject.SetActive(false);
        }

        initialYPosition = transform.position.y;
    }

    void CheckInitialActivation()
    {
        if (_assignedTile.data.type == PuzzleTileType.PressurePad)
        {
            BaseTrigger trigger = _assignedTile.assignedEntity as BaseTrigger;
            trigger.Activate(true, false);

            trigger.ResetJustActiveMachines();
        }
        else if (_assignedTile.data.type == PuzzleTileType.Gate)
        {
            Gate gate = _assignedTile.assignedEntity as Gate;

            // During level preparation the gate is only flagged. Its UpdateState is not called
            // here, unlike in Reset.
            if (gate.data.isActive)
            {
                gate.data.SetActive(false);
                gate.waitingToActivate = true;
            }
        }
    }

    void IncrementState()
    {
        int state = _data.state;
        state++;

        // Example: with statesCount 4, state 3 becomes 4, and 4 ≥ 4 wraps it to 1. Incrementing
        // never returns the state to 0.
        if (state >= _data.statesCount)
        {
            state = 1;
        }

        _data.SetState(state);
    }

    void UpdateState()
    {
        Color color = Color.white;
        // States 1 to 4 step from light grey to black. Any other value stays white.
        switch (_data.state)
        {
            case 1:
                color = new Color(0.9f, 0.9f, 0.9f);
                break;
            case 2:
                color = new Color(0.6f, 0.6f, 0.6f);
                break;
            case 3:
                color = new Color(0.3f, 0.3f, 0.3f);
                break;
            case 4:
                color = new Color(0, 0, 0);
                break;
        }

        _assetDefinition.SetExtra(color);
    }

    #endregion

    #region ITap Methods

    public void OnTap(bool isPlayerAdjacent)
    {
        if (isPlayerAdjacent)
        {
            // Passing true sends OnGrab straight to the player's Grab.
            OnGrab(true);

            if (TutorialManager.HasTutorial())
            {
                TutorialManager.ExecuteTapInput(this);
            }
        }
    }

    #endregion

    #region IMovable Grab
    
    public void OnGrab(bool isPlayerAdjacent)
    {
        if (isPlayerAdjacent)
        {
            PuzzleEntitiesManager.instance.player.Grab(this);
        }
    }

    public void OnRelease()
    {
        PuzzleEntitiesManager.instance.player.Release();
    }

    #endregion
}
