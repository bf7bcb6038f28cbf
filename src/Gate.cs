/*
 * Runs a gate whose collider grows tall when activated, killing a player or breaking an explosive
 * on its tile, and flattens when deactivated. For gates that do not start active, a
 * MovableBlocker, Stone or Gong item on the tile holds activation back: the gate sets
 * waitingToActivate instead, and a later Activate call completes the change. Gates that start
 * active are lowered by Activate, and their Deactivate defers the same way when a blocking item is
 * present, or raises the gate directly once the flag is set. The force flags skip all of this and
 * set the state directly.
 */
using UnityEngine;

public class Gate : BaseMachine
{
    [Tooltip("Explosive destruction")]
    public SoundClip killSound;

    /// <summary>
    /// Set while a blocking item holds back a state change; cleared on initialization and by most
    /// Activate and Deactivate paths.
    /// </summary>
    private bool _waitingToActivate;

    public GateAnimator animator
    {
        get
        {
            return _animator as GateAnimator;
        }
    }

    public bool waitingToActivate
    {
        get { return _waitingToActivate; }
        set { _waitingToActivate = value; }
    }

    //
    // BaseEntity
    //
    public override void Reset(PuzzleEntityData entityData)
    {
        base.Reset(entityData);

        UpdateState(true);
    }

    public override bool Activate(BaseTrigger trigger, bool initialState = false, bool showSymbols = true, bool forceActivate = false)
    {
        if (forceActivate)
        {
            // Forcing bypasses ShouldActivate and the item checks and always reports success.
            _data.SetActive(true);
            UpdateState(initialState);
            return true;
        }
        else if (ShouldActivate())
        {
            var wasActive = _data.isActive;

            // A gate that starts active treats activation as a switch to inactive.
            if (_startActive)
            {
                _waitingToActivate = false;
                _data.SetActive(false);
                UpdateState(false);
                TryShowSymbols(showSymbols);
            }
            else if (_waitingToActivate)
            {
                // A pending activation is completed without checking the tile again.
                _waitingToActivate = false;
                _data.SetActive(true);
                UpdateState(false);
                TryShowSymbols(showSymbols);
            }
            else if (_assignedTile.assignedItem == null || (_assignedTile.assignedItem.data.type != PuzzleTileType.MovableBlocker
                && _assignedTile.assignedItem.data.type != PuzzleTileType.Stone
                && _assignedTile.assignedItem.data.type != PuzzleTileType.Gong))
            {
                // With an empty tile, or any item other than the three blocking types, the gate
                // activates at once.
                _waitingToActivate = false;
                _data.SetActive(true);
                UpdateState(false);
                TryShowSymbols(showSymbols);
            }
            else if (_assignedTile.assignedItem.data.type == PuzzleTileType.MovableBlocker || _assignedTile.assignedItem.data.type == PuzzleTileType.Stone || _assignedTile.assignedItem.data.type == PuzzleTileType.Gong)
            {
                // A blocking item defers activation, and the call still returns true.
                _waitingToActivate = true;
            }
            else
            {
                _waitingToActivate = false;
            }

            // True means ShouldActivate allowed the call, even if activation was only deferred.
            return true;
        }
        else
        {
            return false;
        }
    }

    public override void Deactivate(BaseTrigger trigger, bool initialState = false, bool showSymbols = true, bool forceDeactivate = false)
    {
        if (forceDeactivate)
        {
            _data.SetActive(false);
            UpdateState(false);
        }
        else if (!_startActive)
        {
            _waitingToActivate = false;
            // Deactivating a gate that does not start active cancels any pending activation before
            // the base deactivation.
            base.Deactivate(trigger, initialState, showSymbols, forceDeactivate);
        }
        else
        {
            if (_assignedTile.HasItem())
            {
                if (_assignedTile.assignedItem.data.type == PuzzleTileType.MovableBlocker || _assignedTile.assignedItem.data.type == PuzzleTileType.Stone || _assignedTile.assignedItem.data.type == PuzzleTileType.Gong)
                { 
                    // For a start-active gate, a blocking item defers the change and nothing else
                    // happens.
                    _waitingToActivate = true;
                    return;
                }
            }

            if (_waitingToActivate)
            {
                // A pending change is completed by raising the gate directly instead of calling
                // the base.
                _data.SetActive(true);
                UpdateState(false);
            }
            else
                base.Deactivate(trigger, initialState, showSymbols, forceDeactivate);
        }
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        _waitingToActivate = false;
    }

    protected override void OnActivated(bool initialState = false)
    {
        base.OnActivated(false);

        // While raised, a 2.8-tall box centred at 1.4 spans from the ground up to 2.8.
        _collider.center = new Vector3(0f, 1.4f, 0f);
        _collider.size = new Vector3(2.2f, 2.8f, 2.2f);

        // explosive
        if (_assignedTile.assignedItem != null)
        {
            // An explosive on the tile is broken as the gate rises and a Gong plays the item
            // animation; any other item type gets no animation or sound.
            if (_assignedTile.assignedItem.data.type == PuzzleTileType.Explosive)
            {
                animator.SetActiveItem(true);

                if (killSound != null)
                    killSound.Play();

                var explosive = _assignedTile.assignedItem as IDestructableEntity;
                explosive.Break();
            }
            else if (_assignedTile.assignedItem.data.type == PuzzleTileType.Gong)
            {
                animator.SetActiveItem(true);

                // sounds
                if (!initialState && activateSound != null)
                    activateSound.Play();
            }
        }
        // death by gate
        else if (PuzzleEntitiesManager.instance.player != null && _assignedTile.data.coordinate == PuzzleEntitiesManager.instance.player.coordinate)
        {
            // With no item on the tile, a player standing there is killed with the gate's type as
            // the cause.
            if (killSound != null)
                killSound.Play();

            animator.SetActivePlayer(true);
            PuzzleEntitiesManager.instance.player.Death(_data.type);
        }
        else
        {
            animator.SetActive(true);

            // sounds
            if (!initialState && activateSound != null)
                activateSound.Play();
        }
    }

    protected override void OnDeactivated(bool initialState = false)
    {
        base.OnDeactivated(initialState);

        // Collapses the box to zero height at the base while keeping its footprint.
        _collider.center = new Vector3(0f, 0f, 0f);
        _collider.size = new Vector3(2.2f, 0f, 2.2f);

        animator.SetActive(false);

        // sounds
        if (!initialState && deactivateSound != null)
            deactivateSound.Play();
    }
}
