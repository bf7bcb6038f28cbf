/*
 * Lowers a platform by HEIGHT units when it is deactivated and returns it to local y 0 when
 * activated, carrying any item on its tile with 0.25 s tweens. Deactivating with no item on the
 * tile kills a player standing there. Deactivating under an item the player is pushing stops that
 * push.
 */
using DG.Tweening;
using UnityEngine;

public class Elevator : BaseMachine
{
    /// <summary>
    /// Drop distance in local units, used for both the model and the carried item.
    /// </summary>
    public float HEIGHT = 10;

    public override void OnInitialState()
    {
        base.OnInitialState();

        // An elevator that starts inactive has its item already sent down at level start.
        if (!_data.isActive && _assignedTile.HasItem())
            _assignedTile.assignedItem.transform.DOLocalMoveY(-HEIGHT, 0.25f).SetEase(Ease.OutQuad);
    }

    public override void Reset(PuzzleEntityData entityData)
    {
        base.Reset(entityData);

        UpdateState(true);
    }

    protected override void OnActivated(bool initialState = false)
    {
        base.OnActivated(initialState);

        // Killing first keeps a still-running lowering tween from overriding the rise.
        _assetModel.DOKill();
        _assetModel.DOLocalMoveY(0f, 0.25f).SetEase(Ease.OutQuad);

        if (_assignedTile.HasItem())
        {
            _assignedTile.assignedItem.DOKill();
            _assignedTile.assignedItem.transform.DOLocalMoveY(0f, 0.25f).SetEase(Ease.OutQuad);
        }

        // sounds
        if (!initialState && activateSound != null)
            activateSound.Play();
    }

    protected override void OnDeactivated(bool initialState = false)
    {
        base.OnDeactivated(initialState);

        // move assetModel down
        _assetModel.DOKill();
        _assetModel.DOLocalMoveY(-HEIGHT, 0.25f).SetEase(Ease.OutQuad);

        // move assigned item down
        if (_assignedTile.HasItem())
        {
            _assignedTile.assignedItem.DOKill();
            _assignedTile.assignedItem.transform.DOLocalMoveY(-HEIGHT, 0.25f).SetEase(Ease.OutQuad);

            // Fail Safe
            if (PuzzleEntitiesManager.instance.player.isMovingObject)
            {
                var moving = PuzzleEntitiesManager.instance.player.movableEntity as PuzzleEntity;

                // Only a push of this tile's own item is stopped; pushes of other objects carry
                // on.
                if (moving != null && moving == _assignedTile.assignedItem)
                {
                    PuzzleEntitiesManager.instance.player.StopMoveObject();
                }
            }
        }
        else
        {
            // death by elevator
            if (PuzzleEntitiesManager.instance.player != null && _assignedTile.data.coordinate == PuzzleEntitiesManager.instance.player.coordinate)
                PuzzleEntitiesManager.instance.player.Death(_data.type);
        }

        // sounds
        if (!initialState && deactivateSound != null)
            deactivateSound.Play();
    }
}
