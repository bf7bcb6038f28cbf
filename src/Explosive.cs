/*
 * A carryable bomb on the puzzle grid that the player picks up when adjacent or shoots from a
 * distance. Break marks the bomb destroyed, hides its model, plays the sound and runs Explode.
 * Explode releases a pressure pad under the bomb, kills the player inside the eight surrounding
 * tiles, and breaks destructible entities and items there one after another with short delays. A
 * shot while the player carries the bomb only hides it and plays the sound and effect. A shot at
 * an uncarried bomb goes through Break. Reset puts position, data and model back for a level
 * restart.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class Explosive : PuzzleEntity, ICarryableEntity, IDestructableEntity, IInteractableEntity, IShootableEntity
{
    #region Property Data

    /// <summary>
    /// Set on detonation and cleared by Reset and OnInitialized. It stops a second Break or Shot,
    /// and it lets chain reactions skip bombs that already went off.
    /// </summary>
    bool _isDestroyed;

    #endregion

    #region Sound

    [Header("Sound")]
    public SoundClip explosionSound;

    #endregion

    #region Private Data

    /// <summary>
    /// Transform of the first MeshRenderer in the model. It is the carry anchor and the origin of
    /// the explosion effect.
    /// </summary>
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
        // Turns the splash plane back on, since Explode turned it off.
        ToggleSplashPlane(true);

        _data.SetActive(entityData.isActive);
        _data.SetState(entityData.state);
        transform.position = PuzzleTilesManager.instance.GetPositionFromCoordinate(_assignedTile.data.coordinate);


        _isDestroyed = false;

        if (_assetModel != null)
        {
            _assetModel.gameObject.SetActive(true);
        }
    }

    #endregion

    #region Public Methods

    public void Shot()
    {
        Player player = PuzzleEntitiesManager.instance.player;
        // A bomb the player is not holding takes the full area-damage path through Break.
        if (player.carryingEntity != this)
        {
            Break();
            return;
        }

        if (_isDestroyed || !gameObject.activeSelf || !gameObject.activeInHierarchy)
        {
            return;
        }

        _isDestroyed = true;

        if (_assetModel != null)
        {
            _assetModel.gameObject.SetActive(false);
        }

        explosionSound.Play();

        // The effect appears 0.5 units along the carried mesh's local x axis. This path harms no
        // tiles and does not clear the bomb's tile.
        PuzzleEffectsManager.instance.SpawnEffect(PuzzleLocation.Effect.ExplosiveExplosion,
            _carryableObject.TransformPoint(0.5f,0,0),
            Quaternion.Euler(0f,0,0));


    }

    public void Break()
    {
        Player player = PuzzleEntitiesManager.instance.player;
        // Once the player is dead, remaining bombs stop detonating, which ends any chain still in
        // progress.
        if (player.IsDead(false) || _isDestroyed || !gameObject.activeSelf || !gameObject.activeInHierarchy)
        {
            return;
        }

        _isDestroyed = true;

        if (_assetModel != null)
        {
            _assetModel.gameObject.SetActive(false);
        }

        explosionSound.Play();
        StartCoroutine(Explode());
    }

    public bool IsDestroyed()
    {
        return _isDestroyed;
    }

    #endregion

    #region Private Methods

    protected override void OnInitialized()
    {
        base.OnInitialized();

        _isDestroyed = false;
        // Expects the model to contain a MeshRenderer.
        _carryableObject = _assetModel.GetComponentInChildren<MeshRenderer>().transform;
    }

    void CheckInitialActivation()
    {
        // A bomb that starts on a pressure pad holds the pad down from the beginning of the level.
        if (_assignedTile.data.type == PuzzleTileType.PressurePad)
        {
            BaseTrigger trigger = _assignedTile.assignedEntity as BaseTrigger;
            trigger.Activate(true, false);

            trigger.ResetJustActiveMachines();
        }
    }

    IEnumerator Explode()
    {
		bool playerKilled = false;
        Player player = PuzzleEntitiesManager.instance.player;

		PuzzleEffectsManager.instance.SpawnEffect(PuzzleLocation.Effect.ExplosiveExplosion, 
			_carryableObject.TransformPoint(0.5f,0,0),
			Quaternion.Euler(0f,0,0));

        PuzzleManager.instance.gameCamera.Shake(false);

        ToggleSplashPlane(false);
        if (_assignedTile.data.type == PuzzleTileType.PressurePad)
        {
            BaseTrigger trigger = _assignedTile.assignedEntity as BaseTrigger;
            // The bomb no longer weighs on the pad, so the pad is released. The machine reset
            // waits one frame through a DOTween delayed call.
            trigger.Deactivate(false, true);

            DOVirtual.DelayedCall(Time.deltaTime, trigger.ResetJustActiveMachines);
        }

        List<PuzzleTile> tiles = GetExplosiveZone();
        // Only the ring of neighbours is visited, not the bomb's own tile. The player check and
        // both break checks run for each tile.
        foreach (PuzzleTile tile in tiles)
        {
            if (PuzzleHelper.IsPlayerCoordinates(tile) 
			    && player != null 
			    && !player.IsDead(true))
            {
                playerKilled = true;
                PuzzleEntitiesManager.instance.player.Death(_data.type);
            }

            if (tile.HasEntity() && tile.assignedEntity is IDestructableEntity)
            {
                IDestructableEntity entity = tile.assignedEntity as IDestructableEntity;

                if (entity != null && !entity.IsDestroyed())
                {
                    // Each break waits 0.05 s, so neighbouring bombs go off in a visible chain.
                    // Each bomb's own _isDestroyed flag keeps it from being broken twice.
                    yield return new WaitForSeconds(0.05f);
                    entity.Break();
                }
            }

            if (tile.HasItem() && tile.assignedItem is IDestructableEntity)
            {
                IDestructableEntity item = tile.assignedItem as IDestructableEntity;

                if (item !=  null && !item.IsDestroyed())
                {
                    // An item on an elevator whose entity is inactive is left unbroken.
                    if (tile.data.type == PuzzleTileType.Elevator)
                    {
                        if (tile.assignedEntity.data.isActive == false)
                        {
                            continue;
                        }
                    }

                    yield return new WaitForSeconds(0.05f);
                    item.Break();
                }
            }
        }

        // The bomb's tile is cleared only when the player survived the blast.
        if (!playerKilled)
            PuzzleTilesManager.instance.ClearTile(_assignedTile, false, true);

        List<Spotlight> spotlights = PuzzleEntitiesManager.instance.spotlights;

        // Spotlights on the bomb's coordinate recheck that tile now that the bomb is gone.
        foreach (Spotlight spotlight in spotlights)
        {
            if (spotlight.coordinate == _assignedTile.data.coordinate)
            {
                spotlight.CheckTileActivation(_assignedTile.data.coordinate);
            }
        }
    }

    /// <summary>
    /// Collects the eight neighbours clockwise from (x, y-1). For a bomb at (3,3) that is (3,2),
    /// (4,2), (4,3), (4,4), (3,4), (2,4), (2,3) and (2,2). The list then passes through
    /// CleanTilesList before it is returned.
    /// </summary>
    List<PuzzleTile> GetExplosiveZone()
    {
        List<PuzzleTile> tiles = new List<PuzzleTile>();
        PuzzleCoordinate myCoordinate = _assignedTile.data.coordinate;

        tiles.Add(PuzzleTilesManager.instance.GetTile(myCoordinate.x, myCoordinate.y - 1));
        tiles.Add(PuzzleTilesManager.instance.GetTile(myCoordinate.x + 1, myCoordinate.y - 1));
        tiles.Add(PuzzleTilesManager.instance.GetTile(myCoordinate.x + 1, myCoordinate.y));
        tiles.Add(PuzzleTilesManager.instance.GetTile(myCoordinate.x + 1, myCoordinate.y + 1));
        tiles.Add(PuzzleTilesManager.instance.GetTile(myCoordinate.x, myCoordinate.y + 1));
        tiles.Add(PuzzleTilesManager.instance.GetTile(myCoordinate.x - 1, myCoordinate.y + 1));
        tiles.Add(PuzzleTilesManager.instance.GetTile(myCoordinate.x - 1, myCoordinate.y));
        tiles.Add(PuzzleTilesManager.instance.GetTile(myCoordinate.x - 1, myCoordinate.y - 1));

        tiles = PuzzleTilesManager.instance.CleanTilesList(tiles);

        return tiles;
    }

    #endregion

    #region ITap Methods

    public void OnTap(bool isPlayerAdjacent)
    {
        // The tutorial counts the tap before the tap's usual action runs.
        if (TutorialManager.HasTutorial())
        {
            if (TutorialManager.CountTapExplosive())
            {
                TutorialManager.ExecuteTapInput(this);
            }
        }

        if (isPlayerAdjacent)
        {
            PuzzleEntitiesManager.instance.player.PickUp(this);
        }
        else
        {
            PuzzleEntitiesManager.instance.player.Shoot(this);
        }
    }

    #endregion

    #region ICarryable

    /// <summary>
    /// The explicit interface members forward to the inherited PuzzleEntity members.
    /// </summary>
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
