/*
 * Turns mouse or first-finger touch into tile-level puzzle input events. Each frame, unless paused
 * or blocked by CanMove(false), CheckMouse maps the device to an InputPhase and raycasts from the
 * main camera. On Began it locks a start tile, either an interactable entity's tile or the tile
 * nearest the player when the press is close enough, and stores an offset so dragging is measured
 * from that tile. On Down it raises OnInputUpdate with the tile nearest the offset point; on Ended
 * it raises OnInputEnd and, for presses under 0.25s, OnInputTap. Layer masks and the input target
 * are set up in Start.
 */
using System;

using UnityEngine;

public class PuzzleTilesInput : GameBehaviour
{
    public const float INPUT_VERTICAL_MODIFIER = 0.8F;

    #region Events

    public event Action<PuzzleTile> OnInputBegin;
    public event Action<PuzzleTile> OnInputUpdate;
    public event Action<PuzzleTile> OnInputHold;
    public event Action<PuzzleTile> OnInputTap;
    public event Action<PuzzleTile, bool> OnInputEnd;

    #endregion

    #region Properties

    #region Boolean

    public bool isTouchDown
    {
        get { return _isTouchDown; }
    }

    public bool canMove
    {
        get { return _canMove; }
    }

    #endregion

    #region Layers

    public int layerMask
    {
        get { return _layerMask; }
    }

    public int layerEntityMask
    {
        get { return _layerEntityMask; }
    }

    public int layerInputMask
    {
        get { return _layerInputMask; }
    }

    #endregion

    #region Custom Classes & Enums

    /// <summary>
    /// An enum used to refer to any device input differently.
    /// </summary>
    public enum InputPhase
    {
        None,
        Began,
        Down,
        Ended
    }

    #endregion

    #endregion

    #region Editor Assigned

    public float minimumSwipeDistance = 0.5F;

    #endregion

    #region Non Editor Assigned

    #region Boolean

    /// <summary>
    /// Gates Update entirely; StopInput clears it and only CanMove(true) restores it.
    /// </summary>
    private bool _canMove = true;
    /// <summary>
    /// Set by TouchBegan and cleared on release; the Down updates and the Ended handler only act
    /// while it is true.
    /// </summary>
    private bool _isTouchDown;
    private bool _touchHold = false;

    #endregion

    #region Integer
    private int _prevMovedX = 0;
    private int _prevMovedY = 0;

    #endregion

    #region Float

    private float _startTouchTime;

    #endregion

    #region Integer

    private int _movementDirection = 0;

    #endregion

    #region Layers

    private int _layerMask;
    private int _layerEntityMask;
    private int _layerInputMask;


    #endregion

    #region Vector3

    /// <summary>
    /// Added to each Input-layer hit, so a press near the player drags as if it had started on the
    /// player's tile.
    /// </summary>
    private Vector3 _inputOffset;

    #endregion

    #region Components

    /// <summary>
    /// _actualTileTapped is the tile physically under the pointer (Tile layer); _offsetTileTapped
    /// is the tile nearest the offset drag point.
    /// </summary>
    private PuzzleTile _actualTileTapped;
    private PuzzleTile _offsetTileTapped;

    /// <summary>
    /// True when the press began on an interactable entity; while it is set, Down does nothing and
    /// the press simply ends on release.
    /// </summary>
    private bool _tappedInteractableEntity;

    private Transform _inputTarget;

    #endregion

    #region Custom Classes & Enums

    private Vector3 _startPosition;
    /// <summary>
    /// The tile reported by OnInputBegin and OnInputEnd for the whole press.
    /// </summary>
    private PuzzleTile _startLockTile;

    #endregion

    #endregion

    #region Optimization

    private Vector3 _directionDistance;

    #endregion

    #region Unity

    private void Start()
    {
        SetProperties();
    }

    private void Update()
    {
        if (!PuzzleManager.instance.isPaused && _canMove) CheckMouse();
    }

    #endregion

    public void CanMove(bool value)
    {
        _canMove = value;
    }

    /// <summary>
    /// Forces the current press to end and blocks polling until CanMove(true); eventHappened
    /// suppresses the tap.
    /// </summary>
    public void StopInput(bool eventHappened)
    {
        CanMove(false);
        TouchEnded(eventHappened);
    }

    #region Setup

    private void SetProperties()
    {
        _canMove = true;

        _layerMask = LayerMask.GetMask("Tile");
        _layerEntityMask = LayerMask.GetMask("Entity", "EntityIgnoreDarts");
        _layerInputMask = LayerMask.GetMask("Input");

        _inputTarget = PuzzleManager.instance.pool.Spawn("Input Target");
    }

    #endregion

    private void CheckMouse()
    {
        Vector2 inputPosition = Vector2.zero;
        InputPhase phase = InputPhase.None;

        // The editor and level-editor mode read the mouse; devices read touches.
        if (Application.isEditor || ApplicationGlobals.isLevelEditor)
        {
            if (Input.GetMouseButtonDown(0))
                phase = InputPhase.Began;
            else if (Input.GetMouseButton(0))
                phase = InputPhase.Down;
            else if (Input.GetMouseButtonUp(0))
                phase = InputPhase.Ended;

            inputPosition = Input.mousePosition;
        }
        else if (Input.touchCount > 0)
        {
            Touch[] touches = Input.touches;
            foreach (Touch item in touches)
            {
                // Only finger 0 is tracked. With no such touch the phase stays None and none of
                // the branches below run.
                if (item.fingerId == 0)
                {
                    if (item.phase == TouchPhase.Began)
                        phase = InputPhase.Began;
                    else if (item.phase == TouchPhase.Moved || item.phase == TouchPhase.Stationary)
                        phase = InputPhase.Down;
                    else if (item.phase == TouchPhase.Canceled || item.phase == TouchPhase.Ended)
                        phase = InputPhase.Ended;

                    inputPosition = item.position;
                }
            }
        }

        Ray ray = Camera.main.ScreenPointToRay(inputPosition);
        RaycastHit hit;

        Vector3 worldPosition = Vector3.zero;
        Vector3 offsetPosition = Vector3.zero;

        if (phase == InputPhase.Began)
        {
            _actualTileTapped = null;
            // Entities can only be tapped when the player is not already holding a movable entity.
            if (PuzzleEntitiesManager.instance.player.movableEntity == null &&
                Physics.Raycast(ray, out hit, 100.0F, _layerEntityMask))
            {
                var e = hit.collider.transform.GetComponent<PuzzleEntity>();
                if (e is IInteractableEntity)
                {
                    _tappedInteractableEntity = true;
                    _inputOffset = e.assignedTile.transform.position - worldPosition;
                    offsetPosition = hit.point + _inputOffset;

                    _offsetTileTapped = e.assignedTile;
                    // The press locks to the entity's tile, which becomes both the offset tile and
                    // the actual tile.
                    _actualTileTapped = e.assignedTile;
                    TouchBegan(offsetPosition, _offsetTileTapped);
                }
            }

            if (!_tappedInteractableEntity)
            {
                if (Physics.Raycast(ray, out hit, 100.0F, _layerInputMask))
                {
                    // The distance check uses the tile nearest the player, not the tile under the
                    // pointer.
                    var closestTile = GetClosestTileAtWorldPosition(PuzzleEntitiesManager.instance.player.transform.position);

                    worldPosition = hit.point;

                    var distance = Vector3.Distance(worldPosition, closestTile.transform.position);
                    var distanceRequired = 2.5F;
                    // With a movable entity the catch radius grows from 2.5 to 4.0 units.
                    if (PuzzleEntitiesManager.instance.player.movableEntity != null) distanceRequired = 4.0F;

                    if (distance < distanceRequired)
                    {
                        _isTouchDown = true;

                        offsetPosition = closestTile.transform.position;
                        // Example: player tile at (0,0,0) and hit at (1,0,1) give distance ≈1.41 <
                        // 2.5, so the offset is (-1,0,-1) and a later drag to (3,0,1) is treated
                        // as (2,0,0).
                        _inputOffset = closestTile.transform.position - worldPosition;

                        _offsetTileTapped = closestTile;

                        TouchBegan(offsetPosition, _offsetTileTapped);
                    }
                    else
                    {
                        // Too far from the player: there is no offset, and the press starts on the
                        // tile nearest the hit point.
                        _inputOffset = Vector3.zero;
                        TouchBegan(worldPosition, GetClosestTileAtWorldPosition(worldPosition));
                    }
                }

                // Records what is physically under the pointer, which is used later for taps.
                if (Physics.Raycast(ray, out hit, 100.0F, _layerMask))
                    _actualTileTapped = hit.collider.transform.GetComponent<PuzzleTile>();
            }
        }
        else if (phase == InputPhase.Down)
        {
            if (!_tappedInteractableEntity)
            {
                if (Physics.Raycast(ray, out hit, 100.0F, _layerInputMask))
                {
                    if (_isTouchDown)
                    {
                        worldPosition = hit.point;
                        offsetPosition = worldPosition + _inputOffset;

                        _offsetTileTapped = GetClosestTileAtWorldPosition(offsetPosition);
                        // Raised on every held frame, even when the tile has not changed.
                        OnInputUpdate(_offsetTileTapped);
                    }
                }

                if (Physics.Raycast(ray, out hit, 100.0F, _layerMask))
                    _actualTileTapped = hit.collider.transform.GetComponent<PuzzleTile>();

                if (_actualTileTapped &&
                    _offsetTileTapped &&
                    PuzzleEntitiesManager.instance.player.movableEntity == null &&
                    _actualTileTapped == _offsetTileTapped)
                {
                    // Once the pointer sits on the tile the offset point resolves to, the offset
                    // is dropped and the pointer drives directly from then on.
                    _inputOffset = Vector3.zero;
                }
            }
        }
        else if (phase == InputPhase.Ended)
        {
            if (_isTouchDown)
            {
                if (!_actualTileTapped)
                {
                    // Without a Tile-layer hit, the tap reports the start tile instead.
                    TouchEnded(false);
                }
                else
                {
                    TouchEnded(false, _actualTileTapped);
                }
            }

            // Cleared even when no press was active.
            _isTouchDown = false;
            _tappedInteractableEntity = false;
        }
    }

    #region Mouse Input Callbacks

    private void TouchBegan(Vector3 pos, PuzzleTile tile)
    {
        // The press is marked active on the far-from-player path too, so Down updates and the
        // release handling still run.
        _isTouchDown = true;
        _startPosition = pos;

        _startLockTile = tile;
        _directionDistance = Vector3.zero;

        _startTouchTime = Time.time;
        _touchHold = false;
        _prevMovedX = 0;
        _prevMovedY = 0;
        _movementDirection = 0;

        HandleTouchBegan(tile);
    }

    private void HandleTouchBegan(PuzzleTile tile)
    {
        // _startLockTile was just set to this same tile, so OnInputBegin is raised for every
        // press.
        if (_startLockTile == tile)
            OnInputBegin(_startLockTile);
    }

    /// <summary>
    /// OnInputEnd always fires. A tap follows only when no event happened and the press lasted
    /// under 0.25s, e.g. a 0.2s press reports the start tile.
    /// </summary>
    private void TouchEnded(bool eventHappened)
    {
        HandleTouchEnded(_startLockTile, eventHappened);
        if (!eventHappened)
        {
            float pressTime = Time.time - _startTouchTime;
            if (pressTime < 0.25F)
                if (OnInputTap != null) OnInputTap(_startLockTile);

        }

        _isTouchDown = false;
        _startLockTile = null;
    }

    /// <summary>
    /// Same as above, but the tap reports the tile under the pointer at release.
    /// </summary>
    private void TouchEnded(bool eventHappened, PuzzleTile actualTileTapped)
    {
        HandleTouchEnded(_startLockTile, eventHappened);
        if (!eventHappened)
        {
            float pressTime = Time.time - _startTouchTime;
            if (pressTime < 0.25F)
                if (OnInputTap != null) OnInputTap(actualTileTapped);

        }

        _isTouchDown = false;
        _startLockTile = null;
    }

    private void HandleTouchEnded(PuzzleTile tile, bool eventHappened)
    {
        if (OnInputEnd != null)
            OnInputEnd(tile, eventHappened);
    }


    /// <summary>
    /// Linear scan over all tiles. It returns null when there are no tiles, and the first of
    /// equally close tiles.
    /// </summary>
    private PuzzleTile GetClosestTileAtWorldPosition(Vector3 worldPosition)
    {
        float closestDistance = float.MaxValue;

        PuzzleTile tileClosest = null;

        foreach (PuzzleTile tile in PuzzleTilesManager.instance.GetAllTiles())
        {
            var currentDistance = Vector3.Distance(tile.transform.position, worldPosition);
            if (currentDistance < closestDistance)
            {
                tileClosest = tile;
                closestDistance = currentDistance;
            }
        }

        return tileClosest;
    }

    #endregion
}
