/*
 * Turns touches on the puzzle grid into a drawn path of coordinates that starts at the player, and
 * then into a walk, push or pull when the touch ends. SetProperties subscribes the handlers to the
 * input events of PuzzleTilesManager.instance. OnInputBegin starts a path, and OnInputUpdate
 * passes each tile under the finger through UpdatePath and AddToPath, where CanAddToPath enforces
 * adjacency, grab axis and walkability. OnInputTileChange redraws the highlights and the path
 * line, and OnInputEnd hands _pathTiles to the player's Move, Pull or Push before it resets the
 * path state. Taps are routed separately by OnInputTap to dropping, releasing or an interactable's
 * OnTap.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PuzzleTilesEvent : GameBehaviour
{
    /// <summary>
    /// How a path drawn while the player holds a movable entity moves it. AddToPath sets Pushing
    /// when the second path tile is the entity's tile and Pulling for any other second tile, and
    /// OnInputEnd resets the value to None.
    /// </summary>
    public enum GrabbingMovement
    {
        None,
        Pushing,
        Pulling,
        PullingBack
    }

    private bool _isValidInput;
    private GrabbingMovement _grabbingMovement;
    /// <summary>
    /// Step from the player's coordinate to the tile tried as the second path entry during a grab.
    /// Pushing uses it to find the tile beyond each candidate and the end tile of the push.
    /// </summary>
    private PuzzleCoordinate _grabbingDirection;
    /// <summary>
    /// Forces the first OnInputTileChange of a touch to redraw even when the tile count has not
    /// changed.
    /// </summary>
    private bool _highlightStarted;
    /// <summary>
    /// Set to true when an end moves the player, and cleared at the start of every begin and end.
    /// OnInputTap ignores taps while it is true.
    /// </summary>
    private bool _didInputEnd;
    /// <summary>
    /// Seconds summed from Time.deltaTime in OnInputUpdate since the touch began. Past 0.15 s, a
    /// path that holds only its start tile gets highlighted.
    /// </summary>
    private float _timeTouchHeldFor;
    /// <summary>
    /// False when the tutorial forbids drawing for this touch. OnInputUpdate and OnInputTileChange
    /// do nothing while it is false.
    /// </summary>
    private bool _canDrawPath;

    private PuzzleTilesManager _logic;
    private PuzzleCoordinate _startCoordinate;
    private PuzzleCoordinate _endCoordinate;
    /// <summary>
    /// Ordered path coordinates with no duplicates, because CanAddToPath rejects any coordinate
    /// already present. The first entry is the tile that IsPlayerCoordinates accepts.
    /// </summary>
    private List<PuzzleCoordinate> _path;
    /// <summary>
    /// Tiles currently highlighted, rebuilt from _path by OnInputTileChange. OnInputEnd copies this
    /// list into the player's move calls.
    /// </summary>
    private List<PuzzleTile> _pathTiles;
    private Vector2 _lastInputPoint;
    /// <summary>
    /// Delayed tutorial call scheduled by OnInputEnd. A new touch kills it.
    /// </summary>
    private Tween _processTutorialCall;

    public bool hasPath { get { return _path.Count > 0; } }
    public int pathCount { get { return _path.Count; } }
    public GrabbingMovement grabbingMovement { get { return _grabbingMovement; } }
    public PuzzleCoordinate grabbingDirection { get { return _grabbingDirection; } }

    void Start()
    {
        SetProperties();
    }

    /// <summary>
    /// ToArray returns a copy, so callers cannot change _path through it.
    /// </summary>
    public PuzzleCoordinate[] GetPath()
    {
        return _path.ToArray();
    }

    /// <summary>
    /// Has no bounds check, so an index outside 0..pathCount-1 throws.
    /// </summary>
    public PuzzleCoordinate GetCoordinate(int index)
    {
        return _path[index];
    }

    /// <summary>
    /// Keeps the leading run of walkable tiles, stopping before the first non-walkable tile and
    /// stopping right after the first pressure pad past index 0. Example: [walkable A, pad B,
    /// walkable C] gives [A, B]. [pad P, walkable X, wall] gives [P, X].
    /// </summary>
    public List<PuzzleTile> ValidatePressurePadMovementPath(List<PuzzleTile> tiles)
    {
        List<PuzzleTile> newValidPathTiles = new List<PuzzleTile>();

        int i = 0;
        foreach (PuzzleTile tile in tiles)
        {
            if (PuzzleHelper.IsWalkable(tile))
            {
                newValidPathTiles.Add(tile);
                // The i > 0 test lets a path that starts on a pad continue past it.
                if (i > 0 && tile.data.type == PuzzleTileType.PressurePad)
                    break;
            }
            else
                break;
            i++;
        }

        return newValidPathTiles;
    }

    #region Main Methods

    /// <summary>
    /// Runs once from Start. The collections are created before the handlers are subscribed because
    /// every handler reads _path and _pathTiles.
    /// </summary>
    void SetProperties()
    {
        _grabbingMovement = GrabbingMovement.None;
        _canDrawPath = true;
        _path = new List<PuzzleCoordinate>();
        _pathTiles = new List<PuzzleTile>();
        _logic = PuzzleTilesManager.instance;
        _lastInputPoint = Vector2.zero;

        _logic.input.OnInputBegin += OnInputBegin;
        _logic.input.OnInputHold += OnInputHold;
        _logic.input.OnInputTap += OnInputTap;
        _logic.input.OnInputUpdate += OnInputUpdate;
        _logic.input.OnInputEnd += OnInputEnd;
    }

    /// <summary>
    /// Clears the old path first, so the tile becomes the only candidate for the first entry.
    /// isFirst keeps this addition from triggering a redraw.
    /// </summary>
    void StartPath(PuzzleTile tile)
    {
        ClearPath();
        AddToPath(tile, true);
    }

    /// <summary>
    /// Three steps. While the path holds one entry and the player is grabbing, the tile being tried
    /// chooses the grab direction and mode, even if it is then rejected. Moving back onto the
    /// second-to-last entry trims the tail, and CanAddToPath then decides whether the tile is
    /// appended. Example: path [P, A, B] with the finger back on A gives index 1 == 3 - 2, so
    /// entries 2 and 1 are removed and A is re-added, leaving [P, A].
    /// </summary>
    void AddToPath(PuzzleTile tile, bool isFirst = false)
    {
        if (tile != null)
        {
            if (_path.Count == 1 && PuzzleEntitiesManager.instance.player.movableEntity != null)
            {
                _grabbingDirection = tile.data.coordinate.Subtract(PuzzleEntitiesManager.instance.player.coordinate);

                if (tile.data.coordinate == ((PuzzleEntity)PuzzleEntitiesManager.instance.player.movableEntity).assignedTile.data.coordinate)
                    _grabbingMovement = GrabbingMovement.Pushing;
                else
                    _grabbingMovement = GrabbingMovement.Pulling;
            }

            // An earlier entry that is not second-to-last is left alone here and is later rejected
            // by CanAddToPath as a duplicate.
            if (_path.Count > 1 && PathContains(tile.data.coordinate))
            {
                int index = PathIndexOfCoordinate(tile.data.coordinate);
                if (index == _path.Count - 2)
                {
                    // Removes entries from the end down to the index, including the matched entry,
                    // so the re-add below keeps it as the last entry.
                    for (int i = _path.Count - 1; i >= index; i--)
                        _path.RemoveAt(i);
                }
            }

            if (CanAddToPath(tile))
            {
                _path.Add(tile.data.coordinate);
                // Only additions made after the start tile refresh the highlights and the path
                // line.
                if (!isFirst)
                    OnInputTileChange(tile);
            }

        }
    }

    /// <summary>
    /// An empty path accepts only the player's tile. Otherwise the new coordinate must be absent
    /// from the path and at most one step away on each axis, and it must pass the walkability test
    /// for the current mode. Diagonals fail because deltaX equals deltaY. Example: last (2,3) and
    /// new (3,3) give deltas 1 and 0, which is accepted if walkable, while new (3,4) gives 1 and 1
    /// and is rejected.
    /// </summary>
    bool CanAddToPath(PuzzleTile tile)
    {
        if (tile == null)
            return false;

        if (_path.Count == 0)
            return PuzzleHelper.IsPlayerCoordinates(tile);

        PuzzleCoordinate lastCoord = _path[_path.Count - 1];
        PuzzleCoordinate newCoord = tile.data.coordinate;

        if (PathContains(newCoord))
            return false;
        else if (lastCoord.x == newCoord.x && lastCoord.y == newCoord.y)
            return false;

        int deltaX = Mathf.Abs(lastCoord.x - newCoord.x);
        int deltaY = Mathf.Abs(lastCoord.y - newCoord.y);

        if (deltaX > 1)
            return false;
        else if (deltaY > 1)
            return false;

        PuzzleTile lastTile = PuzzleTilesManager.instance.GetTile(lastCoord);


        if (PuzzleEntitiesManager.instance.player.movableEntity != null)
        {
            // When pulling, the player steps onto the candidate itself, so the candidate must be
            // walkable.
            if (_grabbingMovement == GrabbingMovement.Pulling)
            {
                if (!PuzzleHelper.IsWalkable(tile))
                    return false;
            }
            else if (_grabbingMovement == GrabbingMovement.Pushing)
            {
                // When pushing, the tile one grab step beyond the candidate has to be walkable as
                // well.
                PuzzleTile nextTile = PuzzleTilesManager.instance.GetTile(tile.data.coordinate.Add(_grabbingDirection));

                if (_path.Count > 1)
                {
                    if (nextTile == null || !PuzzleHelper.IsWalkable(nextTile))
                        return false;
                }

                // This test also applies to the first step, when the path holds only the start
                // tile.
                if (!PuzzleHelper.IsWalkable(nextTile))
                    return false;
            }
        }
        else if (!PuzzleHelper.IsWalkable(tile))
            return false;





        // Equal deltas are the diagonal case here, since duplicates were rejected above. While
        // grabbing, the step must also run along the grab axis, so a horizontal grab accepts only
        // steps with a change in x.
        if (deltaX != deltaY)
        {
            if (PuzzleEntitiesManager.instance.player.movableEntity != null)
            {
                if (PuzzleEntitiesManager.instance.player.isGrabbingHorizontal)
                {
                    if (deltaX > 0)
                        return true;
                }
                else
                {
                    if (deltaY > 0)
                        return true;
                }
            }
            else
            {
                return true;
            }
        }

        return false;
    }

    bool PathContains(PuzzleCoordinate coord)
    {
        for (int i = 0; i < _path.Count; i++)
        {
            if (_path[i].Equals(coord))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns -1 when the coordinate is absent. AddToPath calls it only after PathContains
    /// returned true.
    /// </summary>
    int PathIndexOfCoordinate(PuzzleCoordinate coord)
    {
        for (int i = 0; i < _path.Count; i++)
        {
            if (_path[i].Equals(coord))
                return i;
        }

        return -1;
    }

    /// <summary>
    /// _pathTiles is not cleared here. OnInputEnd clears it separately.
    /// </summary>
    void ClearPath()
    {
        _path.Clear();
        _lastInputPoint = Vector2.zero;
    }

    /// <summary>
    /// AddToPath ignores a null tile, so a finger over no tile leaves the path unchanged.
    /// </summary>
    void UpdatePath(PuzzleTile tileWithOffset)
    {
        AddToPath(tileWithOffset);

        if (tileWithOffset == null)
            tileWithOffset = PuzzleTilesManager.instance.GetTile(_path[_path.Count - 1]);
    }

    /// <summary>
    /// Casts a ray of up to 100 units from the main camera. A hit on the tile mask counts only if
    /// its layer is named "Tile". Otherwise a second cast against the entity mask returns the
    /// assigned tile of an IInteractableEntity it hits, and any other outcome gives null.
    /// </summary>
    PuzzleTile GetTileAtInputPosition(Vector2 inputPosition)
    {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(inputPosition);


        if (Physics.Raycast(ray, out hit, 100, _logic.input.layerMask) && LayerMask.LayerToName(hit.collider.gameObject.layer) == "Tile")
        {
            return hit.collider.transform.GetComponent<PuzzleTile>();
        }
        else if (Physics.Raycast(ray, out hit, 100, _logic.input.layerEntityMask))
        {
            if (hit.collider.transform.GetComponent<PuzzleEntity>() is IInteractableEntity)
            {
                PuzzleEntity ent = hit.collider.transform.GetComponent<PuzzleEntity>();
                return ent.assignedTile;
            }
        }

        return null;
    }

    /// <summary>
    /// Same scan as ValidatePressurePadMovementPath, except the first tile is kept even when it is
    /// not walkable. Example: [wall, walkable X, wall] gives [wall, X].
    /// </summary>
    List<PuzzleTile> ValidatePushingPath(List<PuzzleTile> tiles)
    {
        List<PuzzleTile> newValidPathTiles = new List<PuzzleTile>();


        int i = 0;
        foreach (PuzzleTile tile in tiles)
        {
            if (PuzzleHelper.IsWalkable(tile))
            {
                newValidPathTiles.Add(tile);
                if (i > 0 && tile.data.type == PuzzleTileType.PressurePad)
                    break;
            }
            else if (i == 0)
            {
                // We cannot move at all only 1 tile
                newValidPathTiles.Add(tile);
            }
            else
                break;
            i++;
        }

        return newValidPathTiles;
    }

    /// <summary>
    /// tiles must not be empty, because the offset is derived from tiles[0] and the player's
    /// coordinate. Each tile is kept while the tile at that offset exists and is walkable, and the
    /// scan stops after a pad is found at the offset past index 0.
    /// </summary>
    List<PuzzleTile> ValidatePullingPath(List<PuzzleTile> tiles)
    {
        List<PuzzleTile> newValidPathTiles = new List<PuzzleTile>();

        int i = 0;

        PuzzleCoordinate oppositeDirection = PuzzleHelper.GetDirectionCoordinate(tiles[0].data.coordinate, PuzzleEntitiesManager.instance.player.coordinate);

        foreach (PuzzleTile tile in tiles)
        {
            PuzzleTile oppositeTile = PuzzleTilesManager.instance.GetTile(tile.data.coordinate.Add(oppositeDirection));

            if (oppositeTile != null && PuzzleHelper.IsWalkable(oppositeTile))
            {
                newValidPathTiles.Add(tile);

                if (i > 0 && oppositeTile.data.type == PuzzleTileType.PressurePad)
                    break;
            }
            else
                break;

            i++;
        }

        return newValidPathTiles;
    }

    #endregion

    #region Input Methods

    /// <summary>
    /// Resets the per-touch state. _endCoordinate starts equal to the start, so a touch that never
    /// grows its path counts as a stationary release in OnInputEnd.
    /// </summary>
    void OnInputBegin(PuzzleTile tile)
    {
        _startCoordinate = tile.data.coordinate;
        _endCoordinate = tile.data.coordinate;
        _grabbingDirection = PuzzleCoordinate.Zero;
        _timeTouchHeldFor = 0;
        _highlightStarted = false;
        _didInputEnd = false;
        _canDrawPath = true;

        if (TutorialManager.HasTutorial())
        {
            if (LevelManager.currentLevel.chapter.IsTutorial)
            {
                _canDrawPath = TutorialManager.CanDrawPath();
            }


            // Killing the pending call stops a tutorial step scheduled by the previous release
            // from firing during this touch.
            if (_processTutorialCall != null)
            {
                _processTutorialCall.Kill();
                _processTutorialCall = null;
            }

            PuzzleManager.instance.puzzleUI.tutorial.HideGesture();
            PuzzleTilesManager.instance.animations.StopTutorialHighlight();
        }

        if (_canDrawPath)
        {
            // A touch on the grabbed entity's tile also starts a path, but its first entry is kept
            // only if IsPlayerCoordinates accepts that tile. A snapshot is saved before any
            // movement.
            if (PuzzleHelper.IsPlayerCoordinates(tile) || (PuzzleEntitiesManager.instance.player.movableEntity != null && ((PuzzleEntity)PuzzleEntitiesManager.instance.player.movableEntity).assignedTile.data.coordinate == _startCoordinate))
            {
                StartPath(tile);
                LevelManager.SaveSnapshot();
            }
        }
    }

    void OnInputHold(PuzzleTile tile)
    {
    }

    /// <summary>
    /// Order of priority: a carried item can only be dropped on an adjacent, empty item holder,
    /// with a gong dropped on a toggle going through DropGong. A grab is released by any tap.
    /// Otherwise the tile's item gets the tap before its entity, and an elevator responds only when
    /// its entity is active.
    /// </summary>
    void OnInputTap(PuzzleTile tile)
    {
        bool canTap = true;
        if (TutorialManager.HasTutorial() && LevelManager.currentLevel.chapter.IsTutorial)
        {
            canTap = TutorialManager.CanTap(tile);
        }


        if (canTap && !_didInputEnd)
        {
            PuzzleCoordinate playerCoord = PuzzleEntitiesManager.instance.player.coordinate;
            PuzzleCoordinate tappedCoord = tile.data.coordinate;
            bool isAdjacent = playerCoord.IsAdjacent(tappedCoord);

            if (PuzzleEntitiesManager.instance.player.carryingEntity != null)
            {
                if (isAdjacent && PuzzleHelper.IsItemHolder(tile) && !tile.HasItem())
                {
                    LevelManager.SaveSnapshot();
                    if (PuzzleEntitiesManager.instance.player.carryingEntity.carryableType == PuzzleTileType.Gong && tile.data.type == PuzzleTileType.Toggle)
                    {
                        PuzzleEntitiesManager.instance.player.DropGong(tile);
                    }
                    else
                    {
                        PuzzleEntitiesManager.instance.player.Drop(tile);
                    }
                }
            }
            else if (PuzzleEntitiesManager.instance.player.movableEntity != null)
            {
                LevelManager.SaveSnapshot();
                PuzzleEntitiesManager.instance.player.movableEntity.OnRelease();
            }
            else if (tile.data.type != PuzzleTileType.Elevator || (tile.data.type == PuzzleTileType.Elevator && tile.assignedEntity.data.isActive))
            {
                IInteractableEntity item = tile.assignedItem as IInteractableEntity;

                LevelManager.SaveSnapshot();
                if (item != null)
                {
                    item.OnTap(isAdjacent);
                }
                else
                {
                    IInteractableEntity ent = tile.assignedEntity as IInteractableEntity;
                    if (ent != null && !tile.HasItem())
                        ent.OnTap(isAdjacent);
                }
            }
        }
    }

    void OnInputUpdate(PuzzleTile tileWithOffset)
    {
        if (_canDrawPath)
        {
            _timeTouchHeldFor += Time.deltaTime;
            // Once the path has more than one tile, staying on the last highlighted tile skips the
            // path update.
            if (_pathTiles.Count > 1 && tileWithOffset == _pathTiles[_pathTiles.Count - 1])
                return;

            // Holding on the start tile for more than 0.15 s highlights it before the finger
            // moves.
            if (_path.Count == 1 && _pathTiles.Count == 0 && _timeTouchHeldFor > .15f)
                OnInputTileChange(tileWithOffset);

            UpdatePath(tileWithOffset);
        }
    }

    /// <summary>
    /// Rebuilds the tiles from _path rather than from the argument. Redrawing happens only when the
    /// tile count changes or on the first call of a touch. Tiles that dropped out are unhighlighted
    /// first.
    /// </summary>
    void OnInputTileChange(PuzzleTile tile)
    {
        if (_canDrawPath)
        {
            List<PuzzleTile> newPathTiles = new List<PuzzleTile>();
            PuzzleCoordinate[] newPathCoords = GetPath();


            if (newPathCoords.Length > 0)
            {
                _endCoordinate = newPathCoords[newPathCoords.Length - 1];

                for (int i = 0; i < newPathCoords.Length; i++)
                {
                    PuzzleTile t = _logic.GetTile(newPathCoords[i]);
                    newPathTiles.Add(t);
                }

                if (_pathTiles.Count != newPathTiles.Count || !_highlightStarted)
                {
                    _highlightStarted = true;

                    foreach (PuzzleTile t in _pathTiles)
                    {
                        if (newPathTiles.IndexOf(t) == -1)
                        {
                            t.Unhighlight();
                        }
                    }

                    _pathTiles = newPathTiles;



                    // The animations receive a copy, so the _pathTiles.Clear() in OnInputEnd does
                    // not empty the list they hold.
                    List<PuzzleTile> newPathTilesCopy = new List<PuzzleTile>(_pathTiles);

                    if (PuzzleEntitiesManager.instance.player.movableEntity == null)
                    {
                        _logic.animations.HighlightTiles(newPathTilesCopy[0], newPathTilesCopy, PuzzleTile.HighlightType.Path, PuzzleTile.HighlightAnimation.None);
                    }
                    else
                    {
                        PuzzleCoordinate direction = ((PuzzleEntity)PuzzleEntitiesManager.instance.player.movableEntity).assignedTile.data.coordinate.Subtract(PuzzleEntitiesManager.instance.player.coordinate);
                        _logic.animations.HighlightGrabbingTiles(newPathTilesCopy, _grabbingMovement, direction);
                    }

                    // A line needs at least two coordinates, so a one-tile path only clears it.
                    if (newPathCoords.Length > 1)
                        _logic.animations.CreatePathLine(newPathCoords);
                    else
                        _logic.animations.ClearPathLine();



                }
            }
        }

    }

    /// <summary>
    /// When eventHappened is true, movement is skipped and only the path state is reset. Otherwise
    /// a path whose end differs from its start becomes a move: a pull goes toward the
    /// second-to-last tile, a push ends one grab step beyond the last tile, and a plain move needs
    /// at least two tiles. A stationary release schedules tutorial processing one second later.
    /// </summary>
    void OnInputEnd(PuzzleTile tile, bool eventHappened)
    {
        _didInputEnd = false;
        _logic.animations.ClearPathLine();

        if (!eventHappened)
        {
            _logic.animations.UnhighlightTiles(0.0f);

            if (_startCoordinate != _endCoordinate)
            {
                _logic.animations.UnhighlightTiles(0.0f);

                bool didInvalidPathConnect = false;
                if (TutorialManager.HasTutorial() && LevelManager.currentLevel.chapter.IsTutorial)
                {
                    didInvalidPathConnect = TutorialManager.ExecuteInvalidMove(_pathTiles);
                }

                if (didInvalidPathConnect)
                {
                    // The tutorial consumed the path as an invalid move, so input movement is
                    // disabled instead of moving the player.
                    PuzzleTilesManager.instance.input.CanMove(false);
                }
                else
                {
                    bool playerMove = false;
                    //Move the Player
                    if (PuzzleEntitiesManager.instance.player.movableEntity != null)
                    {
                        if (_grabbingMovement == GrabbingMovement.Pulling)
                        {
                            List<PuzzleTile> _validPathTiles = new List<PuzzleTile>(_pathTiles);

                            if (_validPathTiles.Count > 1)
                            {
                                playerMove = true;
                                // Example: for path [P, A, B], Pull receives A together with the
                                // whole list.
                                PuzzleTile pullingTile = _validPathTiles[_validPathTiles.Count - 2];
                                PuzzleEntitiesManager.instance.player.Pull(pullingTile, _validPathTiles);
                            }
                            else
                            {
                                // A grab path of one tile releases the entity instead of moving
                                // it.
                                PuzzleEntitiesManager.instance.player.Release();
                            }
                        }
                        else if (_grabbingMovement == GrabbingMovement.Pushing)
                        {
                            List<PuzzleTile> _validPathTiles = new List<PuzzleTile>(_pathTiles);
                            if (_validPathTiles.Count > 1)
                            {
                                playerMove = true;
                                PuzzleTile nextTile = PuzzleTilesManager.instance.GetTile(_validPathTiles[_validPathTiles.Count - 1].data.coordinate.Add(_grabbingDirection));
                                PuzzleTile endTile = nextTile;
                                PuzzleEntitiesManager.instance.player.Push(endTile, _validPathTiles);
                            }
                            else
                            {
                                PuzzleEntitiesManager.instance.player.Release();
                            }
                        }
                    }
                    else
                    {
                        List<PuzzleTile> _validPathTiles = new List<PuzzleTile>(_pathTiles);
                        if (_validPathTiles.Count > 1)
                        {
                            playerMove = true;
                            PuzzleEntitiesManager.instance.player.Move(_validPathTiles, true);
                        }
                    }

                    if (playerMove)
                    {
                        // Blocks a tap that arrives after this moving release, and counts the
                        // move.
                        _didInputEnd = true;
                        PuzzleManager.instance.AddMove();
                    }
                }
            }
            else
            {
                if (TutorialManager.HasTutorial())
                {
                    _processTutorialCall = DOVirtual.DelayedCall(1f, ExecuteProcessTutorial);

                }

                if (PuzzleEntitiesManager.instance.player.movableEntity != null)
                {
                    _logic.animations.HighlightGrabbing();
                }

            }
        }

        // Runs after every end, so the next touch starts with no path, no highlight list and no
        // grab mode.
        _pathTiles.Clear();
        ClearPath();
        _grabbingMovement = GrabbingMovement.None;
    }

    /// <summary>
    /// Clears the reference first, so the next OnInputBegin does not Kill a tween that has already
    /// finished.
    /// </summary>
    void ExecuteProcessTutorial()
    {
        _processTutorialCall = null;
        TutorialManager.ProcessTutorial();
    }

    #endregion
}
