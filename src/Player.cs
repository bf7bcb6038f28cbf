/*
 * Drives the grid-puzzle player character: it turns tile paths and grab, carry, shoot and jump
 * requests into animator actions, and updates the board, triggers, tokens and turn rounds from the
 * animator's callbacks. Initialize must run first, since it fetches the animator, armor and light
 * and reads the starting tile from the world position. Each frame Update maps the transform to a
 * grid coordinate; on a change it fires the tile walk-off and walk-on hooks and, while walking,
 * advances a round. _currentPath and _pathIndex are shared by the walking, jumping and push/pull
 * flows, and each flow resets or advances the index as the animation crosses tiles. Most actions
 * lock input when they start and unlock it in a completion callback.
 */
using System.Collections.Generic;
using UnityEngine;

using Malee.Hive.Util;

using DG.Tweening;

public class Player : GameBehaviour
{
    /// <summary>
    /// Index into _currentPath of the tile the player is on along the active path. It is -1 after
    /// SetInitialState until a move sets it to 0.
    /// </summary>
    private int _pathIndex;
    /// <summary>
    /// Set from OnMovementStart until the walk ends or another action starts. OnCoordinateUpdate
    /// advances _pathIndex and rounds only while this is set.
    /// </summary>
    private bool _isWalking;
    /// <summary>
    /// Set while a push or pull runs. Release does nothing while it is set; OnPushPullComplete and
    /// Death clear it.
    /// </summary>
    private bool _isMovingObject;
    private bool _isDead;
    /// <summary>
    /// _isDying is set as soon as Death starts, while _isDead waits for the death animation's
    /// callback. IsDead(true) treats either flag as dead.
    /// </summary>
    private bool _isDying;
    /// <summary>
    /// Mask for the Entity and EntityIgnoreDarts layers, used by the shot raycast in OnShoot.
    /// </summary>
    private int _layerMask;

    /// <summary>
    /// Set in Grab when the player and the grabbed entity share a y coordinate.
    /// </summary>
    private bool _isGrabbingHorizontal;

    private bool _hasCollectedTreasure;

    private bool _hasArmor;

    /// <summary>
    /// Grab mode and direction copied from the tiles event system when a push or pull starts. The
    /// path checks use them to find the object's tile relative to the player's tile.
    /// </summary>
    private PuzzleTilesEvent.GrabbingMovement _grabbingMovement;
    private PuzzleCoordinate _grabbingDirection;

    private DrakeAnimator _animator;
    private Light _flashlight;

    private PuzzleCoordinate _coordinate;
    private PuzzleTile _currentTile;
    private List<PuzzleTile> _currentPath;

    /// <summary>
    /// Set by PickUp and Hold. Drop and DropGong clear it, as does Revive when the snapshot carries
    /// nothing.
    /// </summary>
    private ICarryableEntity _carryingEntity;
    private IMovableEntity _movableEntity;

    private PlayerArmor _armor;

    public bool isMovingObject
    {
        get { return _isMovingObject; }
    }

    public bool isGrabbingHorizontal
    {
        get { return _isGrabbingHorizontal; }
    }

    public bool hasCollectedTreasure
    {
        get { return _hasCollectedTreasure;}
    }

    public bool hasArmor
    {
        get { return _hasArmor; }
    }

    public DrakeAnimator animator
    {
        get { return _animator; }
    }

    public PuzzleCoordinate coordinate
    {
        get { return _coordinate; }
    }

    public PuzzleTile currentTile
    {
        get { return _currentTile; }
    }

    public ICarryableEntity carryingEntity
    {
        get { return _carryingEntity; }
    }

    public IMovableEntity movableEntity
    {
        get { return _movableEntity; }
    }
    
    #region Public Methods
    
    // Monobehavior
    void Update()
	{
        // Coordinate tracking stops once dying starts, so movement during the death animation
        // fires no tile hooks.
        if (IsDead(true))
        {
            return;
        }

        UpdateCoordinate();
	}
    
    // Player  
    public void Initialize()
    {
        // Order matters: SetProperties fetches the animator the later steps use, and
        // CheckInitialActivation needs the _currentTile that SetInitialState looks up.
        SetProperties();
        SetInitialState();
        CheckInitialActivation();
    }

    public void EnterLevel(bool isTutorial)
    {
        // Animator behaviours are set up here only for tutorial levels.
        if (isTutorial)
        {
            _animator.InitializeBehaviours();
        }

        _animator.EnterLevel(isTutorial);
    }

    /// <summary>
    /// With includeDying false, a player still in the death animation counts as alive and only
    /// _isDead is checked. Every caller in this class uses the default.
    /// </summary>
    public bool IsDead(bool includeDying = true)
    {
        bool isDead = false;

        if (includeDying && _isDying)
        {
            isDead = true;
        }
        else if (_isDead)
        {
            isDead = true;
        }

        return isDead;
    }

    /// <summary>
    /// countAsMove true restarts at index 0; false keeps the current _pathIndex, which is how
    /// OnJumpComplete resumes a walk after a jump. The path is cut at the first unwalkable tile
    /// from the index on, and points are then gathered up to the first pressure pad.
    /// </summary>
    public void Move(List<PuzzleTile> path, bool countAsMove = true)
    {
        _currentPath = path;

        if (countAsMove)
        {
            _pathIndex = 0;
        }

        _currentPath = ValidateCurrentPath(_pathIndex);
        Vector3[] points = GetPathPoints(_currentPath, _pathIndex);

        OnMovementStart();

        // Points are empty when the tile at _pathIndex is itself a pressure pad. In that case the
        // walk flag drops and ProcessFirstInteraction jumps onto the next tile instead of walking.
        if (points.Length == 0)
        {
            _isWalking = false;
            ProcessFirstInteraction();
        }
        else
        {
            // The animator reports each tile entered to OnMovementTileChange and calls
            // OnMovementEnd when the walk stops.
            _animator.Move(points, _currentPath, OnMovementEnd, OnMovementTileChange);
        }
    }

    public void Grab(PuzzleEntity entity)
    {
        _movableEntity = entity as IMovableEntity;
        // For example, a player at (2,3) grabbing an entity at (3,3) gives true.
        _isGrabbingHorizontal = (_coordinate.y == entity.assignedTile.data.coordinate.y);

        Vector3 targetPosition = PuzzleTilesManager.instance.GetPositionFromCoordinate(entity.assignedTile.data.coordinate);
        Transform handle = entity.transform;

        _animator.Grab(targetPosition);
        // Grab moves the camera top-down and highlights the grab tiles; Release reverses both.
        PuzzleManager.instance.gameCamera.MoveTopDown();
        PuzzleTilesManager.instance.animations.HighlightGrabbing();
    }

    public void Release()
    {
        // While an object is moving the grab is kept, so the running action still has its entity.
        if (!_isMovingObject)
        {
            _movableEntity = null;

            _animator.Release();
            PuzzleManager.instance.gameCamera.MoveNormal();
            PuzzleTilesManager.instance.animations.UnhighlightTiles();
        }
    }

    public void Push(PuzzleTile endTile, List<PuzzleTile> path)
    {
        // Mode and direction are captured before MoveObject starts, so path checks during this
        // push use the values from when it began.
        _grabbingMovement = PuzzleTilesManager.instance.events.grabbingMovement;
        _grabbingDirection = PuzzleTilesManager.instance.events.grabbingDirection;

        // 1 marks a push and -1 a pull for the push/pull action.
        MoveObject(endTile, 1, path);
    }

    public void Pull(PuzzleTile endTile, List<PuzzleTile> path)
    {
        _grabbingMovement = PuzzleTilesManager.instance.events.grabbingMovement;
        _grabbingDirection = PuzzleTilesManager.instance.events.grabbingDirection;

        MoveObject(endTile, -1, path);
    }

    /// <summary>
    /// Locks input and ends the player turn, then builds an action that moves the grabbed entity
    /// from its current tile's position to endTile's position. The action's three events route back
    /// into this class, and _pathIndex restarts at 0 and rises once per step in
    /// OnPushPullTileChange.
    /// </summary>
    public void MoveObject(PuzzleTile endTile, int direction, List<PuzzleTile> path)
    {
        _isWalking = false;
        _isMovingObject = true;

        _currentPath = path;
        _pathIndex = 0;

        PuzzleTilesManager.instance.input.CanMove(false);

        PuzzleTurnManager.instance.EndPlayerTurn();

        // _movableEntity must have been set by Grab; the cast reaches the entity's tile and
        // transform.
        PuzzleEntity entity = _movableEntity as PuzzleEntity;
        PuzzleTile startTile = entity.assignedTile;

        Vector3 startPosition = PuzzleTilesManager.instance.GetPositionFromCoordinate(startTile.data.coordinate);
        Vector3 endPosition = PuzzleTilesManager.instance.GetPositionFromCoordinate(endTile.data.coordinate);
        Transform entityHandle = entity.transform;

        DrakePushPullAction action = new DrakePushPullAction(startPosition, endPosition, direction, entityHandle);
        action.onEntityTileEnter.AddListener(OnPushPullEntityTileEnter);
        action.onTileChanged.AddListener(OnPushPullTileChange);
        action.onComplete.AddListener(OnPushPullComplete);
        
        _animator.MoveObject(action);
    }

    public void StopMoveObject()
    {
        if (_isMovingObject)
        {
            // Stops the push or pull at the animator's current floor position.
            _animator.StopMoveObject(_animator.GetTileFloorPosition(), true, true);
        }
    }

    public void PickUp(PuzzleEntity entity)
    {
        Vector3 startPosition = PuzzleTilesManager.instance.GetPositionFromCoordinate(entity.assignedTile.data.coordinate);

        // Nothing happens while something is already carried. OnPickup runs at the animation's
        // pickup point and clears the item from its tile; OnPickupComplete restores input.
        if (_carryingEntity == null)
        {
            PuzzleTilesManager.instance.input.CanMove(false);
            entity.StopGlow();

            _carryingEntity = entity as ICarryableEntity;
            _animator.Pickup(_carryingEntity, () => 
            {
                OnPickup(entity);
            }, 
            () => 
            {
                OnPickupComplete(entity);
            });
        }
    }

    /// <summary>
    /// Attaches the entity at once with no pickup animation, then applies the same board and tile
    /// removal as a pickup. Revive uses it to restore a carried item.
    /// </summary>
    public void Hold(PuzzleEntity entity)
    {
        entity.StopGlow();

        _carryingEntity = entity as ICarryableEntity;
        _animator.Hold(_carryingEntity, true, true);

        OnPickup(entity);
    }

    public void Drop(PuzzleTile tile)
    {
        Vector3 targetPosition = PuzzleTilesManager.instance.GetPositionFromCoordinate(tile.data.coordinate);

        if (_carryingEntity != null)
        {
            PuzzleTilesManager.instance.input.CanMove(false);
            PuzzleEntity entity = _carryingEntity as PuzzleEntity;

            // OnPreDrop runs before the item lands, OnDrop registers it on the tile, and the last
            // callback restores input.
            _animator.Drop(_carryingEntity, targetPosition, () => 
            {
                OnPreDrop(tile);
            }, 
            () => 
            {
                OnDrop(tile, entity);
            },
            () =>
            {
                PuzzleTilesManager.instance.input.CanMove(true);
            });
            // Cleared right after the animation starts, so a second Drop before it ends does
            // nothing.
            _carryingEntity = null;
        }
    }

    /// <summary>
    /// Places the carried entity onto the tile's entity, used as a Toggle. At the placement point
    /// it calls SetGong and removes the carried entity from the board, the tiles manager and the
    /// entities manager, instead of adding it to the tile.
    /// </summary>
    public void DropGong(PuzzleTile tile)
    {
        Vector3 targetPosition = PuzzleTilesManager.instance.GetPositionFromCoordinate(tile.data.coordinate);

        if (_carryingEntity != null)
        {
            PuzzleTilesManager.instance.input.CanMove(false);
            Toggle toggle = tile.assignedEntity as Toggle;
            PuzzleEntity entity = _carryingEntity as PuzzleEntity;

            _animator.Place(_carryingEntity, targetPosition, () => 
            {
                toggle.SetGong();
                entity.ToggleSplashPlane(false);

                LevelManager.currentLevelData.board.RemoveItem(entity.assignedTile.data.coordinate);

                PuzzleTilesManager.instance.RemoveItem(entity.assignedTile);
                PuzzleEntitiesManager.instance.RemoveItem(entity);
            },
            () =>
            {
                PuzzleTilesManager.instance.input.CanMove(true);
            });
            _carryingEntity = null;
        }
    }

    /// <summary>
    /// Locks input. OnShoot runs the hit test at the firing point of the animation and
    /// OnShootComplete unlocks input.
    /// </summary>
    public void Shoot(PuzzleEntity entity)
    {
        PuzzleTilesManager.instance.input.CanMove(false);

        _animator.Shoot(entity.GetShootTarget(), () => 
        {
            OnShoot(entity);
        }, 
        () => 
        {
            OnShootComplete(entity);
        });
    }

    public void Resolve(UnityEngine.Events.UnityAction onShoot, UnityEngine.Events.UnityAction onComplete)
    {
        _animator.Resolve(onShoot, onComplete);
    }

    public void Reveal()
    {
        PuzzleTilesManager.instance.input.CanMove(false);
        // There is no mid-animation callback; completion restores input and shows all symbols.
        _animator.Reveal(null, OnRevealComplete);
    }

    /// <summary>
    /// Used to cross pressure pads, which the walk stops short of. Chained jumps inside a path pass
    /// countAsMove false, so only a jump the player starts adds to the move count. Returns at once
    /// if the player is dead or dying.
    /// </summary>
    public void JumpTo(PuzzleTile tile, bool countAsMove = true)
    {
        if (IsDead())
        {
            return;
        }

        _isWalking = false;

        if (countAsMove)
        {
            PuzzleManager.instance.AddMove();
        }

        PuzzleTilesManager.instance.input.CanMove(false);
        PuzzleTurnManager.instance.EndPlayerTurn();

        Vector3 targetPosition = PuzzleTilesManager.instance.GetPositionFromCoordinate(tile.data.coordinate);

        // OnJump gets the tile being left, OnJumpTileChange the landing tile, and OnJumpComplete
        // runs at the end.
        _animator.JumpTo(targetPosition, OnJump, OnJumpTileChange, OnJumpComplete);
    }

    public void SetArmor(bool value)
    {
        // The armor resets only on an actual change, so repeated calls with the same value leave
        // it alone.
        if (_hasArmor != value)
        {
            _hasArmor = value;
            ResetArmor();
        }
    }

    public void ResetArmor()
    {
        _armor.Reset();
    }

    public void RemoveArmor()
    {
        _hasArmor = false;
        _armor.AnimateArmorOff();
    }

    public void Death(PuzzleTileType type)
    {
        Death(type, true, null);
    }

    /// <summary>
    /// Does nothing if dying has already started. _isDying is set at once, which stops Update and
    /// further calls; _isDead and onComplete wait for the animation callback. Grab state is cleared
    /// right after the animation starts, and GameOver runs immediately rather than after the
    /// animation.
    /// </summary>
    public void Death(PuzzleTileType type, bool gameOver, UnityEngine.Events.UnityAction onComplete)
    {
        if (IsDead())
        {
            return;
        }

        _isDying = true;
        DialogueManager.instance.StopDialogues(true);

        Debug.Log("Die");
        _animator.Die(type, () =>
        {
            _isDead = true;

            if (onComplete != null)
            {
                onComplete();
            }
        });
        _movableEntity = null;
        _isMovingObject = false;
        _grabbingMovement = PuzzleTilesEvent.GrabbingMovement.None;
        _grabbingDirection = PuzzleCoordinate.Zero;

        if (gameOver)
        {
            PuzzleManager.instance.GameOver();
        }
    }

    /// <summary>
    /// Animates back to the coordinate, and OnReviveComplete then rebuilds state from that
    /// position. Input stays locked until the revive completes.
    /// </summary>
    public void Revive(PuzzleCoordinate coordinate, PuzzleSnapshot snapshot)
    {
        _animator.Revive(PuzzleTilesManager.instance.GetPositionFromCoordinate(coordinate), () =>
        {
            OnReviveComplete(coordinate);
        });

        if (snapshot != null && snapshot.carryingEntity != null)
        {
            PuzzleEntity entity = snapshot.carryingEntity as PuzzleEntity;
            // The snapshot entity only locates a tile; the item now assigned to that tile is the
            // one held again.
            PuzzleEntity carryingEntity = entity.assignedTile.assignedItem;
            
            Hold(carryingEntity);
        }
        else
        {
            _carryingEntity = null;
        }

        PuzzleTilesManager.instance.input.CanMove(false);
    }

    /// <summary>
    /// The trigger's Activate or Deactivate runs at the animation's switch point, and input unlocks
    /// at the end.
    /// </summary>
    public void Switch(BaseTrigger trigger, bool toOn)
    {
        PuzzleTilesManager.instance.input.CanMove(false);

        _animator.Switch(trigger, () => 
        {
            if (toOn)
            {
                trigger.Activate();
            }
            else
            {
                trigger.Deactivate();
            }
        }, 
        () => 
        {
            PuzzleTilesManager.instance.input.CanMove(true);
        });
        
    }

    // Exit
    public void JumpToExit(Exit entity, ExitTreasure treasure)
    {
        // By default, completing the exit wins the level.
        JumpToExit(entity, treasure, PuzzleManager.instance.LevelWin);
    }

    public void JumpToExit(Exit entity, ExitTreasure treasure, UnityEngine.Events.UnityAction onComplete)
    {
        PuzzleTile tile = entity.assignedTile;
        Vector3 targetPosition = PuzzleTilesManager.instance.GetPositionFromCoordinate(tile.data.coordinate);

        PuzzleTilesManager.instance.input.CanMove(false);
        PuzzleTurnManager.instance.EndPlayerTurn();

        // Ascend tweens the model back to local y 0, undoing Descend's -0.2, before the exit
        // animation.
        Ascend();
        _animator.ExitLevel(targetPosition, treasure, onComplete);
    }

    /// <summary>
    /// Only adjacent tiles holding an item are affected; StopGlowAdjacentItems mirrors this.
    /// </summary>
    public void StartGlowAdjacentItems()
    {
        List<PuzzleTile> adjacentTiles = PuzzleTilesManager.instance.GetAdjacentTiles(_coordinate);
        foreach (PuzzleTile t in adjacentTiles)
        {
            if (t.HasItem())
            {
                t.assignedItem.StartGlow();   
            }
        }
    }

    public void StopGlowAdjacentItems()
    {
        List<PuzzleTile> adjacentTiles = PuzzleTilesManager.instance.GetAdjacentTiles(_coordinate);
        foreach (PuzzleTile t in adjacentTiles)
        {
            if (t.HasItem())
            {
                t.assignedItem.StopGlow();   
            }
        }
    }

    public void Ascend()
    {
        // Tweens local y to 0 over 0.25 s after a 0.05 s delay.
        transform.DOLocalMoveY(0, 0.25f).SetEase(Ease.OutQuart).SetDelay(0.05f);
    }

    public void Descend()
    {
        // Kills running tweens on the transform, so a pending Ascend cannot override the descent.
        transform.DOKill();

        transform.DOLocalMoveY(-0.2f, 0.25f).SetEase(Ease.OutQuart);
    }
    
    #endregion

    #region Private Methods
    private void SetProperties()
    {
        name = "Player";
        // Armor starts on when the selected costume grants an extra hit.
        _hasArmor = CostumesManager.IsCostumeExtraHit();
        _layerMask = LayerMask.GetMask("Entity", "EntityIgnoreDarts");

        _animator = GetComponentInChildren<DrakeAnimator>();
        _animator.Initialize(this);

        _armor = GetComponent<PlayerArmor>();
        // PlayerArmor is optional, so Initialize runs only when the component exists.
        if (_armor != null)
        {
            _armor.Initialize();
        }

        _flashlight = transform.FindDeepChild("Flashlight").GetComponent<Light>();

        // In the level editor the world comes from the editor setting; otherwise it comes from the
        // current level.
        World world = (ApplicationGlobals.isLevelEditor) ? ApplicationGlobals.levelEditorWorld : LevelManager.currentLevel.world;
        // Cave turns the flashlight on, hides breath and grappling, and attaches a lantern prefab
        // to the lantern bind with an identity local transform. Scotland shows only the breath
        // effect, and any other world turns both off.
        if (world == World.Cave)
        {
            _flashlight.gameObject.SetActive(true);
            _flashlight.cullingMask = PuzzleGlobals.lightMask;
            _animator.breathEffect.SetActive(false);
            _animator.grapplingBind.gameObject.SetActive(false);

            GameObject lantern = Instantiate<GameObject>(Resources.Load<GameObject>("Environment/Cave/Cave Lantern"));
            lantern.transform.SetParent(_animator.lanternBind);
            lantern.transform.localPosition = Vector3.zero;
            lantern.transform.localScale = Vector3.one;
            lantern.transform.localRotation = Quaternion.identity;
        }
        else if (world == World.Scotland)
        {
            _flashlight.gameObject.SetActive(false);
            _animator.breathEffect.SetActive(true);
        }
        else
        {
            _flashlight.gameObject.SetActive(false);
            _animator.breathEffect.SetActive(false);
        }
    }

    private void SetInitialState()
    {
        // -1 means no active path; Move sets it to 0.
        _pathIndex = -1;
        _isWalking = false;
        _isDead = false;
        _isDying = false;
        _hasCollectedTreasure = false;

        // The coordinate comes from the world position, so the transform must already sit on the
        // start tile.
        _coordinate = PuzzleTilesManager.instance.GetCoordinateFromPosition(transform.position);
        _currentTile = PuzzleTilesManager.instance.GetTile(_coordinate);
        _currentPath = new List<PuzzleTile>();
    }

    /// <summary>
    /// Runs the walk-on hook for the start tile. Starting on a pressure pad activates its trigger
    /// at once and resets its just-activated machines.
    /// </summary>
    private void CheckInitialActivation()
    {
        _currentTile.OnPlayerWalkedOn();

        // Init Active pressure pad
        if (_currentTile.data.type == PuzzleTileType.PressurePad)
        {
            BaseTrigger trigger = _currentTile.assignedEntity as BaseTrigger;
            trigger.Activate(true, true);
            trigger.ResetJustActiveMachines();
        }
    }

    /// <summary>
    /// Acts only when the transform enters another grid cell while the game is not paused. A
    /// crossing during a pause is handled on the first unpaused frame, because _coordinate is not
    /// updated until then.
    /// </summary>
    private void UpdateCoordinate()
    {
        PuzzleCoordinate coord = PuzzleTilesManager.instance.GetCoordinateFromPosition(transform.position);

        if (coord != _coordinate && !PuzzleManager.instance.isPaused)
        {
            _currentTile.OnPlayerWalkedOff();
            
            _coordinate = coord;
            _currentTile = PuzzleTilesManager.instance.GetTile(_coordinate);

            _currentTile.OnPlayerWalkedOn();

            // The level data's board records the player's new cell.
            LevelManager.currentLevelData.board.SetPlayer(_coordinate);

            OnCoordinateUpdate();
        }
    }

    /// <summary>
    /// Copies _currentPath up to, but not including, the first unwalkable tile at or after
    /// startIndex. Tiles before startIndex are kept unchecked so indices stay aligned with
    /// _pathIndex. Example: [A,B,C,D] with startIndex 1 and C unwalkable gives [A,B].
    /// </summary>
    private List<PuzzleTile> ValidateCurrentPath(int startIndex = 0)
    {
        List<PuzzleTile> path = new List<PuzzleTile>();

        int count = _currentPath.Count;
        for (int i = 0; i < count; i++)
        {
            PuzzleTile tile = _currentPath[i];

            if (i >= startIndex && !PuzzleHelper.IsWalkable(tile))
            {
                break;
            }

            path.Add(tile);
        }

        return path;
    }

    /// <summary>
    /// Uses the same truncation rule for push and pull. When pulling, the player's tile itself must
    /// be walkable. When pushing, it looks two steps ahead in the grab direction, past the object's
    /// tile; if that tile is missing or unwalkable, the current tile is kept as the last one.
    /// </summary>
    private List<PuzzleTile> ValidateMovingObjectCurrentPath(int startIndex = 0)
    {
        List<PuzzleTile> path = new List<PuzzleTile>();

        int count = _currentPath.Count;
        for (int i = 0; i < count; i++)
        {
            PuzzleTile tile = _currentPath[i];

            if (i >= startIndex)
            {
                if (_grabbingMovement == PuzzleTilesEvent.GrabbingMovement.Pulling)
                {
                    if (!PuzzleHelper.IsWalkable(tile))
                    {
                        break;
                    }
                }
                else if (_grabbingMovement == PuzzleTilesEvent.GrabbingMovement.Pushing)
                {
                    PuzzleTile objectTile = PuzzleTilesManager.instance.GetTile(tile.data.coordinate.Add(_grabbingDirection));
                    PuzzleTile nextObjectTile = PuzzleTilesManager.instance.GetTile(objectTile.data.coordinate.Add(_grabbingDirection));

                    if (nextObjectTile == null || !PuzzleHelper.IsWalkable(nextObjectTile))
                    {
                        // The break skips the add below, so the tile appears once. Example:
                        // pushing along (1,0) from (1,0) with the object at (2,0) and (3,0)
                        // blocked ends the path at (1,0).
                        path.Add(tile);
                        break;
                    }
                }
            }

            path.Add(tile);
        }

        return path;
    }

    /// <summary>
    /// Returns world positions from startIndex on, stopping before the first pressure pad. The walk
    /// therefore ends on the tile before a pad, and OnMovementEnd or ProcessFirstInteraction jumps
    /// onto the pad.
    /// </summary>
    private Vector3[] GetPathPoints(List<PuzzleTile> path, int startIndex = 0)
    {
        List<Vector3> points = new List<Vector3>();

        int count = path.Count;
        for (int i = startIndex; i < count; i++)
        {
            PuzzleTile tile = path[i];

            if (tile.data.type == PuzzleTileType.PressurePad)
            {
                break;
            }
            points.Add(PuzzleTilesManager.instance.GetPositionFromCoordinate(tile.data.coordinate));
        }

        return points.ToArray();
    }

    /// <summary>
    /// Comparator that orders raycast hits by distance from a point 2.8 units above the player,
    /// nearest first.
    /// </summary>
    private int SortHits(RaycastHit a, RaycastHit b)
    {
        Vector3 pos = transform.position + new Vector3(0, 2.8f, 0);

        float distA = Vector3.Distance(pos, a.point);
        float distB = Vector3.Distance(pos, b.point);

        if (distA < distB)
        {
            return -1;
        }
        else if (distA > distB)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// When the tile at _pathIndex is a pressure pad, advances the index and jumps to the next path
    /// tile without counting a move.
    /// </summary>
    private void ProcessFirstInteraction()
    {
        PuzzleTile firstTile = _currentPath[_pathIndex];

        if (firstTile.data.type == PuzzleTileType.PressurePad)
        {
            _pathIndex++;
            JumpTo(_currentPath[_pathIndex], false);
        }
    }

    /// <summary>
    /// A gate waiting to activate is toggled away from its start state: a gate that starts active
    /// is deactivated, and any other gate is activated.
    /// </summary>
    private void CheckGateActivation(PuzzleTile tile)
    {
        if (tile.assignedEntity && tile.assignedEntity.data.type == PuzzleTileType.Gate)
        {
            Gate gate = tile.assignedEntity as Gate;

            if (gate.waitingToActivate)
            {
                if (gate.startActive)
                {
                    gate.Deactivate(null, false, true, false);
                }
                else
                {
                    gate.Activate(null, false, true, false);
                }
            }
        }
    }

    /// <summary>
    /// A treasure token sets the treasure flag, and any floating token at the coordinate plays its
    /// collect effect. The tile's token is cleared either way, so it cannot be collected twice.
    /// </summary>
    private void CollectToken(PuzzleTile tile)
    {
        if (tile.data.token == PuzzleTileToken.TREASURE)
        {
            _hasCollectedTreasure = true;
        }

        FloatingToken token = PuzzleEntitiesManager.instance.GetToken(tile.data.coordinate);
        if (token != null)
        {
            token.Collect();
        }

        tile.data.SetToken(PuzzleTileToken.NONE);
    }

    /// <summary>
    /// Does nothing unless the entity is a BaseTrigger; TryDeactivateTrigger follows the same rule.
    /// </summary>
    private void TryActivateTrigger(PuzzleEntity entity)
    {
        BaseTrigger trigger = entity as BaseTrigger;
        if (trigger != null)
        {
            trigger.Activate();
        }
    }

    private void TryDeactivateTrigger(PuzzleEntity entity)
    {
        BaseTrigger trigger = entity as BaseTrigger;
        if (trigger != null)
        {
            trigger.Deactivate();
        }
    }

    /// <summary>
    /// Locks input and ends the player turn before the walk animates.
    /// </summary>
    private void OnMovementStart()
    {
        _isWalking = true;

        PuzzleTilesManager.instance.input.CanMove(false);

        PuzzleTurnManager.instance.EndPlayerTurn();
    }

    /// <summary>
    /// Looks one tile ahead of _pathIndex. If that tile has become unwalkable, the animator stops
    /// on the tile just entered; otherwise a falling-path tile at the current index makes the
    /// character stumble. Nothing happens on the last path tile.
    /// </summary>
    private void OnMovementTileChange(PuzzleTile tile)
    {
        if (_pathIndex < _currentPath.Count - 1)
        {
            PuzzleTile nextTile = _currentPath[_pathIndex + 1];

            if (!PuzzleHelper.IsWalkable(nextTile))
            {
                _animator.Stop(PuzzleTilesManager.instance.GetPositionFromCoordinate(tile.data.coordinate));
            }
            else if (_currentPath[_pathIndex].data.type == PuzzleTileType.FallingPath)
            {
                _animator.Stumble();
            }
        }
    }

    /// <summary>
    /// If the walk stopped before the path's end, the index advances. A pad next is jumped onto
    /// without counting a move; otherwise, if still alive, the turn manager runs the next turn.
    /// When the index is already on the last tile, only the tutorial step may run.
    /// </summary>
    private void OnMovementEnd()
    {
        _isWalking = false;

        bool isLast = (_pathIndex == _currentPath.Count - 1);

        if (_pathIndex < _currentPath.Count - 1)
        {
            _pathIndex++;

            // Next tile is a pressure pad that's why it needs to be "finalized" right away
            PuzzleTile nextTile = _currentPath[_pathIndex];

            if (nextTile.data.type == PuzzleTileType.PressurePad)
            {
                JumpTo(nextTile, false);
            }
            else if (!IsDead())
            {
                if (isLast)
                {
                    PuzzleTurnManager.instance.ExecuteFinalRound();
                }
                else
                {
                    PuzzleTurnManager.instance.ExecutePlayerTurn();
                }
            }
        }

        if (TutorialManager.HasTutorial())
        {
            TutorialManager.ProcessTutorial();
        }
    }

    /// <summary>
    /// Collects a token on the new cell. In the level editor it always collects. Otherwise, with no
    /// saved state for the level it collects; with saved state it collects a treasure not yet
    /// saved, or any token while the level's orb is not yet saved.
    /// </summary>
    private void OnCoordinateUpdate()
    {
        if (_currentTile.data.HasToken())
        {
            if (!ApplicationGlobals.isLevelEditor)
            {
                LevelState state = User.Instance.GetChapterState(LevelManager.currentLevel.chapter).GetLevelState(LevelManager.currentLevel.index);

                if (state == null)
                {
                    CollectToken(_currentTile);
                }
                else
                {
                    if (_currentTile.data.token == PuzzleTileToken.TREASURE && !state.treasure ||
                        !state.orb)
                    {
                        CollectToken(_currentTile);
                    }
                }
            }
            else
            {
                CollectToken(_currentTile);
            }
        }

        // Each new cell while walking advances the index. Example: on a 4-tile path, index 2
        // leaves 2 tiles and runs a normal round, while index 3 leaves 1 and runs the final round
        // after 0.25 s.
        if (_isWalking)
        {
            _pathIndex++;

            if (_currentPath.Count - _pathIndex > 1)
            {
                PuzzleTurnManager.instance.ExecuteRound();
            }
            else
            {
                PuzzleTurnManager.instance.ExecuteFinalRound(0.25f);
            }
        }
    }

    /// <summary>
    /// Each time the entity enters a tile, the path is rechecked from the current index. If it got
    /// shorter and the player is on its new last tile, the shorter path replaces the old one and
    /// the push or pull stops.
    /// </summary>
    private void OnPushPullEntityTileEnter(PuzzleTile tile)
    {
        if (_pathIndex < _currentPath.Count - 1)
        {
            List<PuzzleTile> validatedPath = ValidateMovingObjectCurrentPath(_pathIndex);

            if (_currentPath.Count != validatedPath.Count && _pathIndex == validatedPath.Count - 1)
            {
                _currentPath = validatedPath;
                StopMoveObject();
            }
        }
    }

    /// <summary>
    /// Runs once per step. It moves the item in the tiles manager and advances the index, then
    /// toggles triggers: pads the player enters or leaves, subject to CanActivate and CanDeactivate
    /// against the entity's change, and the entity's source and destination triggers, where docks
    /// are always toggled. Gates are checked on the entity's source tile and on the player's new
    /// tile.
    /// </summary>
    private void OnPushPullTileChange(DrakePushPullAction.TileChange playerChange, DrakePushPullAction.TileChange entityChange)
    {
        PuzzleTilesManager.instance.MoveItem(entityChange.fromTile, entityChange.toTile);

        _pathIndex++;

        if (playerChange.toTile.data.type == PuzzleTileType.PressurePad && playerChange.CanActivate(entityChange))
        {
            TryActivateTrigger(playerChange.toTile.assignedEntity);
        }

        if (playerChange.fromTile.data.type == PuzzleTileType.PressurePad && playerChange.CanDeactivate(entityChange))
        {
            TryDeactivateTrigger(playerChange.fromTile.assignedEntity);
        }

        if (entityChange.CanActivate(playerChange))
        {
            TryActivateTrigger(entityChange.toTile.assignedEntity);
        }
        else if (entityChange.toTile.data.type == PuzzleTileType.Dock)
        {
            TryActivateTrigger(entityChange.toTile.assignedEntity);
        }

        if (entityChange.CanDeactivate(playerChange))
        {
            CheckGateActivation(entityChange.fromTile);
            TryDeactivateTrigger(entityChange.fromTile.assignedEntity);
        }
        else if (entityChange.fromTile.data.type == PuzzleTileType.Dock)
        {
            TryDeactivateTrigger(entityChange.fromTile.assignedEntity);
            CheckGateActivation(entityChange.fromTile);
        }

        PuzzleTile nextTile = playerChange.toTile;
        CheckGateActivation(nextTile);

        // Rechecks the path and retargets the animator to the tile beside the last path tile:
        // ahead by the direction when pushing, behind it when pulling. Example: pushing along
        // (1,0) with the last tile at (4,2) gives (5,2).
        if (_pathIndex < _currentPath.Count - 1)
        {
            _currentPath = ValidateMovingObjectCurrentPath(_pathIndex);

            PuzzleTile endTile = _currentPath[_pathIndex];
            PuzzleTile lastTile = _currentPath[_currentPath.Count - 1];

            PuzzleCoordinate nextCoord, lastCoord;
            if (_grabbingMovement == PuzzleTilesEvent.GrabbingMovement.Pushing)
            {
                nextCoord = endTile.data.coordinate.Add(_grabbingDirection);
                lastCoord = lastTile.data.coordinate.Add(_grabbingDirection);
            }
            else
            {
                nextCoord = endTile.data.coordinate.Subtract(_grabbingDirection);
                lastCoord = lastTile.data.coordinate.Subtract(_grabbingDirection);
            }

            PuzzleTile nextTilePosition = PuzzleTilesManager.instance.GetTile(nextCoord);
            PuzzleTile lastNextTile = PuzzleTilesManager.instance.GetTile(lastCoord);

            Vector3 origin = PuzzleTilesManager.instance.GetPositionFromCoordinate(nextTilePosition.data.coordinate);
            Vector3 destination = PuzzleTilesManager.instance.GetPositionFromCoordinate(lastNextTile.data.coordinate);

            _animator.UpdateMoveObjectPath(destination);
        }

        // While more than one tile remains a normal round runs; otherwise the final round lasts
        // 1.25 s, or 2 s in a tutorial chapter that has a tutorial.
        if (_currentPath.Count - _pathIndex > 1)
        {
            PuzzleTurnManager.instance.ExecuteRound();
        }
        else
        {
            float duration = 1.25f;
            
            if (TutorialManager.HasTutorial() && LevelManager.currentLevel.chapter.IsTutorial)
            {
                duration = 2;
            }

            PuzzleTurnManager.instance.ExecuteFinalRound(duration);
        }
    }

    /// <summary>
    /// Clears the grab and restores the camera. Input is restored here only when the entity was
    /// lost, and the tutorial step runs after 0.5 s.
    /// </summary>
    private void OnPushPullComplete(bool lostEntity)
    {
        _isWalking = false;
        _isMovingObject = false;
        _movableEntity = null;

        PuzzleManager.instance.gameCamera.MoveNormal();

        if (lostEntity)
        {
            PuzzleTilesManager.instance.input.CanMove(true);
        }

        if (TutorialManager.HasTutorial())
        {
            DOVirtual.DelayedCall(0.5f, TutorialManager.ProcessTutorial);
        }
    }

    /// <summary>
    /// Deactivates a pressure pad under the item and resets its machines, removes the item from the
    /// board and the tile, and then checks that tile's gate.
    /// </summary>
    private void OnPickup(PuzzleEntity entity)
    {
        if (entity.assignedTile.data.type == PuzzleTileType.PressurePad)
        {
            BaseTrigger trigger = entity.assignedTile.assignedEntity as BaseTrigger;

            if (trigger != null)
            {
                trigger.Deactivate();
                trigger.ResetJustActiveMachines();
            }
        }

        LevelManager.currentLevelData.board.PickUpItem(entity.assignedTile.data.coordinate);

        PuzzleTilesManager.instance.RemoveItem(entity.assignedTile);
        CheckGateActivation(entity.assignedTile);
    }

    /// <summary>
    /// If the item stood on a spotlight dock, spotlights at that coordinate recheck their
    /// activation. Input is then restored.
    /// </summary>
    private void OnPickupComplete(PuzzleEntity entity)
    {
        if (entity.assignedTile.data.type == PuzzleTileType.SpotlightDock)
        {
            SpotlightDock dock = entity.assignedTile.assignedEntity as SpotlightDock;
            if (dock != null)
            {
                List<Spotlight> spotlights = PuzzleEntitiesManager.instance.spotlights;
                foreach (Spotlight s in spotlights)
                {
                    if (s.coordinate == dock.assignedTile.data.coordinate)
                    {
                        s.CheckTileActivation(dock.assignedTile.data.coordinate);
                    }
                }
            }
        }

        PuzzleTilesManager.instance.input.CanMove(true);
    }

    /// <summary>
    /// The pad's animator is shown before the item lands on it.
    /// </summary>
    private void OnPreDrop(PuzzleTile tile)
    {
        if (tile.data.type == PuzzleTileType.PressurePad)
        {
            BaseTrigger trigger = tile.assignedEntity as BaseTrigger;

            if (trigger)
            {
                trigger.animator.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The item glows again and is registered on the board and tile, and a pressure pad under it is
    /// activated with its machines reset.
    /// </summary>
    private void OnDrop(PuzzleTile tile, PuzzleEntity entity)
    {
        entity.StartGlow();

        LevelManager.currentLevelData.board.DropItem(tile.data.coordinate);

        PuzzleTilesManager.instance.AddItem(tile, entity);

        if (tile.data.type == PuzzleTileType.PressurePad)
        {
            BaseTrigger trigger = tile.assignedEntity as BaseTrigger;

            if(trigger != null)
            {
                trigger.Activate();
                trigger.ResetJustActiveMachines();
            }
        }
    }

    /// <summary>
    /// Builds a shot origin from the yaw toward the target: the horizontal facing, the player's
    /// position and the gun bind's position go to GeomUtil.ProjectPointOnPlane, and the result is
    /// lifted 0.2 units. It then casts a 40-unit ray through the entity layers, filters and sorts
    /// the hits, and only the nearest one counts.
    /// </summary>
    private void OnShoot(PuzzleEntity entity)
    {
        IShootableEntity shootableEntity = entity as IShootableEntity;
        Vector3 target = entity.GetShootTarget();

        Vector3 rot = Quaternion.LookRotation(target - transform.position).eulerAngles;
        Vector3 projectedDir = Quaternion.Euler(0, rot.y, 0) * Vector3.forward;
        Vector3 dirOrigin = GeomUtil.ProjectPointOnPlane(projectedDir, transform.position, _animator.gunBind.position) + (Vector3.up *  0.2f);

        Vector3 dir = target - dirOrigin;
        Vector3 dirNormalized = dir.normalized;
        RaycastHit hit;
        RaycastHit[] hits = Physics.RaycastAll(dirOrigin, dirNormalized, 40f, _layerMask);

        List<RaycastHit> validHits = new List<RaycastHit>();
        for (int i = 0; i < hits.Length; i++)
        {
            PuzzleEntity hitEntity = hits[i].collider.GetComponentInParent<PuzzleEntity>();
            // Hits on the player's own colliders are skipped.
            if (hitEntity == this)
            {
                continue;
            }
            else if (hitEntity != entity && (hitEntity.data.type == PuzzleTileType.Explosive || hitEntity.data.type == PuzzleTileType.Gong))
            {
                continue;
            }
            else
            {
                validHits.Add(hits[i]);
            }
        }
        validHits.Sort(SortHits);
        
        if (validHits.Count > 0)
        {
            hit = validHits[0];
            PuzzleEntity hitEntity = hit.collider.GetComponentInParent<PuzzleEntity>();

            if (hitEntity != null)
            {
                // Hitting the target gives a spark and calls Shot; hitting anything else gives the
                // fail spark.
                PuzzleLocation.Effect impactEffect = (hitEntity == entity) ? PuzzleLocation.Effect.BulletSpark : PuzzleLocation.Effect.BulletSparkFail;

                if (hitEntity == entity)
                {
                    shootableEntity.Shot();
                }

                PuzzleEffectsManager.instance.SpawnEffect(impactEffect, hitEntity.GetHitPoint(hit.point, hitEntity != entity), Quaternion.identity);
            }
        }
    }

    private void OnShootComplete(PuzzleEntity entity)
    {
        PuzzleTilesManager.instance.input.CanMove(true);
    }

    /// <summary>
    /// When the tile being left holds an entity, the trigger assigned to currentTile is
    /// deactivated.
    /// </summary>
    private void OnJump(PuzzleTile fromTile)
    {
        if (fromTile.HasEntity())
        {
            BaseTrigger trigger = currentTile.assignedEntity as BaseTrigger;

            if (trigger != null)
            {
                trigger.Deactivate();
            }
        }
    }

    /// <summary>
    /// Activates a trigger on the landing tile, if it has one.
    /// </summary>
    private void OnJumpTileChange(PuzzleTile tile)
    {
        if (tile.HasEntity())
        {
            BaseTrigger trigger = tile.assignedEntity as BaseTrigger;

            if (trigger != null)
            {
                trigger.Activate();
            }
        }
    }

    /// <summary>
    /// Landing on an inactive elevator or an active gate kills the player and ends processing.
    /// Otherwise the path is rechecked from _pathIndex: at its end the final round runs, a pad is
    /// jumped onto again at once, and in any other case a round runs and the walk resumes through
    /// Move with countAsMove false if path remains.
    /// </summary>
    private void OnJumpComplete(PuzzleTile tile)
    {
        _isWalking = false;

        switch (tile.data.type)
        {
            case PuzzleTileType.Elevator:
                if (!tile.assignedEntity.data.isActive)
                {
                    Death(PuzzleTileType.Elevator);
                    return;
                }
                break;

            case PuzzleTileType.Gate:
                if (tile.assignedEntity.data.isActive)
                {
                    Death(PuzzleTileType.Gate);
                    return;
                }
                break;
        }

        _currentPath = ValidateCurrentPath(_pathIndex);
        if (_pathIndex >= _currentPath.Count - 1)
        {
            PuzzleTurnManager.instance.ExecuteFinalRound();
        }
        else if (tile.data.type == PuzzleTileType.PressurePad)
        {
            // Jump right away
            _pathIndex++;
            JumpTo(_currentPath[_pathIndex], false);
            PuzzleTurnManager.instance.ExecuteRound();
        }
        else
        {
            // Validate again to see if it is still a valid jump
            PuzzleTurnManager.instance.ExecuteRound();
            _currentPath = ValidateCurrentPath(_pathIndex);
            if (_pathIndex < _currentPath.Count - 1)
            {
                Move(_currentPath, false);
            }
            else
            {
                PuzzleTurnManager.instance.ExecutePlayerTurn();
            }

        }

        if (TutorialManager.HasTutorial())
        {
            TutorialManager.ProcessTutorial();
        }
    }

    /// <summary>
    /// Restores input, resets the animator and rebuilds state from the revive position, rerunning
    /// the start tile hooks. A carried item is then reattached to the model.
    /// </summary>
    private void OnReviveComplete(PuzzleCoordinate coordinate)
    {
        PuzzleTilesManager.instance.input.CanMove(true);

        _animator.Reset();
        SetInitialState();
        CheckInitialActivation();
        
        if (_carryingEntity != null)
        {
            _animator.Hold(_carryingEntity, true, false);
        }
    }

    /// <summary>
    /// Restores input and shows all entity symbols once the reveal animation ends.
    /// </summary>
    private void OnRevealComplete()
    {
        PuzzleTilesManager.instance.input.CanMove(true);
        PuzzleEntitiesManager.instance.ShowAllSymbols();
    }

    #endregion
}
