/*
 * Provides the shared base for turn-driven traps. It keeps an eight-way flag set of attack
 * directions, a per-frame state machine, and helpers that turn the trap's position into a list of
 * threatened tiles. The authored direction stays in the entity data, while _currentAttackDirection
 * is that set rotated by the TrapAttack child's clamped angle. RotateEnemy turns the TrapAttack,
 * tweens the "RootMain" model and then recomputes the set. SetProperties creates the machine that
 * Update drives, and OnInitialized finds _attack, which every rotation needs. Subclasses override
 * GetAttackZone and can trim it with LimitAttackZone.
 */
using DG.Tweening;
using Calvano.AI;
using System.Collections.Generic;
using UnityEngine;

public class BaseTrap : BaseMachine, IInteractableEntity, ITurnEntity
{
    // Attack direction
    [System.Flags]
    public enum EnemyAttackDirection
    {
        /// <summary>
        /// Bits run clockwise around the eight neighbours starting at UpLeft, so a quarter turn
        /// moves each bit two places: Up (bit 1) becomes Right (bit 3).
        /// </summary>
        None = 0,
        UpLeft = 1 << 0,
        Up = 1 << 1,
        UpRight = 1 << 2,
        Right = 1 << 3,
        DownRight = 1 << 4,
        Down = 1 << 5,
        DownLeft = 1 << 6,
        Left = 1 << 7
    }

    // Attack rotation
    public enum EnemyAttackRotation
    {
        /// <summary>
        /// DartTrap also reads None to decide whether to spawn muzzle smoke when it fires.
        /// </summary>
        None = 0,
        Clockwise = 1,
        CounterClockwise = 2
    }

    // Trap states held in the int data.state; Fixed is the safe state 0 that Resolve sets
    public static class TrapState { public const int Fixed = 0; }

    /// <summary>
    /// The authored direction with the current rotation applied; attack zones and shots use this,
    /// while _data.attackDirection stays the unrotated source.
    /// </summary>
    protected EnemyAttackDirection _currentAttackDirection;
    public EnemyAttackDirection currentAttackDirection
    {
        get { return _currentAttackDirection; }
    }

    /// <summary>
    /// Found among the model's children in OnInitialized; it holds the rotation angle and the
    /// per-direction transforms that DartTrap fires from.
    /// </summary>
    protected TrapAttack _attack;

    //
    // Enemy idle, attack, attacked FSM
    //
    protected StateMachine<BaseTrap> _machine;


    //
    // Methods
    //
    protected virtual void OnLevelPreparing()
    {
        // Only delegates to the OnEnemyReady hook, where subclasses choose their first state.
        OnEnemyReady();
    }

    protected virtual void Update()
    {
        // Runs the current state's per-frame logic; _machine only exists once SetProperties has
        // run.
        _machine.Update();
    }

    /// <summary>
    /// Stub to get attack zone
    /// </summary>
    public virtual List<PuzzleTile> GetAttackZone()
    {
        // With this base version the zone is empty, so IsInAttackZone and IsPlayerInAttackZone
        // return false unless a subclass overrides it.
        return new List<PuzzleTile>();
    }

    // Checks if coordinate is inside enemy attack zone
    public virtual bool IsInAttackZone(PuzzleCoordinate coordinate)
    {
        bool inAttackZone = false;

        // The zone is rebuilt on every call, and tiles are matched by coordinate rather than by
        // reference.
        List<PuzzleTile> zone = GetAttackZone();
        foreach (PuzzleTile t in zone)
        {
            if (t.data.coordinate == coordinate)
            {
                inAttackZone = true;
                break;
            }
        }

        return inAttackZone;
    }

    // Check if player is inside attack zone
    public bool IsPlayerInAttackZone()
    {
        PuzzleCoordinate pCoord = PuzzleEntitiesManager.instance.player.coordinate;
        return IsInAttackZone(pCoord);
    }

    /// <summary>
    /// Removes null entries in place and returns the same list instance; stepping i back after
    /// RemoveAt re-checks the element that slid into slot i, so [a, null, null, b] becomes [a, b].
    /// </summary>
    public List<PuzzleTile> CleanTilesList(List<PuzzleTile> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == null)
            {
                list.RemoveAt(i);
                i--;
            }
        }

        return list;
    }

    //
    // ITurnEntity
    //
    public virtual void ExecuteTurn()
    {
        // nothing to do in ExecuteTurn methods
    }

    // Called by animation at the end of LaserBeam animation
    public virtual void FireWeapon(ParticleSystem particle)
    {
        // nothing to do. Here cause virtual attack animation
    }

    public override void Reset(PuzzleEntityData entityData)
    {
        base.Reset(entityData);

        // Re-applies the authored direction after the base reset; this unrotated value is what
        // UpdateAttackDirection starts from.
        _data.SetAttackDirection(entityData.attackDirection);
    }

    protected override void SetProperties()
    {
        base.SetProperties();

        // Update and the subclasses' state changes depend on this machine existing.
        _machine = new StateMachine<BaseTrap>(this);
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Starts unrotated; only UpdateAttackDirection later rebuilds it from the rotation.
        _currentAttackDirection = _data.attackDirection;
        _attack = _assetModel.GetComponentInChildren<TrapAttack>();
        // The model part that RotateEnemy tweens; RotateEnemy skips the tween when this is null.
        _rotatorChild = _assetModel.FindDeepChild("RootMain");
    }

    protected virtual void OnEnemyReady()
    {
        //nothing
    }

    protected override void OnActivated(bool initialState = false)
    {
        base.OnActivated(initialState);
    }

    protected override void OnDeactivated(bool initialState = false)
    {
        base.OnDeactivated(initialState);
    }

    // Limit attack zone taking into account block objects
    protected virtual List<PuzzleTile> LimitAttackZone(List<PuzzleTile> zone)
    {
        // Works in two passes. First the nearest blocking tile on each side (left and right by x,
        // top and bottom by y) is measured with the rounded coordinate distance, where 100 means
        // no blocker. Then every tile on a side at that distance or farther is removed, the
        // blocker included. Example: a trap at (5,5) and a blocker at (3,5) give minLeft 2, so
        // (4,5) at distance 1 stays while (3,5) and (2,5) are dropped. The list passed in is
        // modified and returned.
        PuzzleCoordinate bCoord = _assignedTile.data.coordinate;
        PuzzleTile t;

        int dist = 0;
        int minLeft = 100; int minRight = 100; int minTop = 100; int minBot = 100;

        for (int i = 0; i < zone.Count; i++)
        {
            t = zone[i];

            if (PuzzleHelper.IsBlocking(t))
            {
                // A tile can count for one x side and one y side at once, so a diagonal blocker
                // tightens two limits.
                if (t.data.coordinate.x < bCoord.x)
                {
                    dist = Mathf.RoundToInt(PuzzleHelper.GetCoordinateDistance(t, _assignedTile).magnitude);
                    if (dist < minLeft)
                        minLeft = dist;
                }
                else if (t.data.coordinate.x > bCoord.x)
                {
                    dist = Mathf.RoundToInt(PuzzleHelper.GetCoordinateDistance(t, _assignedTile).magnitude);
                    if (dist < minRight)
                        minRight = dist;
                }
                if (t.data.coordinate.y < bCoord.y)
                {
                    dist = Mathf.RoundToInt(PuzzleHelper.GetCoordinateDistance(t, _assignedTile).magnitude);
                    if (dist < minTop)
                        minTop = dist;
                }
                else if (t.data.coordinate.y > bCoord.y)
                {
                    dist = Mathf.RoundToInt(PuzzleHelper.GetCoordinateDistance(t, _assignedTile).magnitude);
                    if (dist < minBot)
                        minBot = dist;
                }
            }
        }

        dist = 0;
        for (int i = 0; i < zone.Count; i++)
        {
            t = zone[i];
            dist = Mathf.RoundToInt(PuzzleHelper.GetCoordinateDistance(t, _assignedTile).magnitude);

            // If one tile matches both an x check and a y check, it is removed only once.
            bool removed = false;
            if (t.data.coordinate.x < bCoord.x)
            {
                if (dist >= minLeft)
                {
                    // Remove followed by i-- makes the tile that shifts into slot i get visited
                    // next.
                    zone.Remove(t);
                    i--;
                    removed = true;
                }
            }
            else if (t.data.coordinate.x > bCoord.x)
            {
                if (dist >= minRight)
                {
                    zone.Remove(t);
                    i--;
                    removed = true;
                }
            }
            if (t.data.coordinate.y < bCoord.y)
            {
                if (!removed && dist >= minTop)
                {
                    zone.Remove(t);
                    i--;
                }
            }
            else if (t.data.coordinate.y > bCoord.y)
            {
                if (!removed && dist >= minBot)
                {
                    zone.Remove(t);
                    i--;
                }
            }
        }

        return zone;
    }

    // Determine if current enemy direction setup is attack direction parameter
    protected bool IsAttackingInDirection(EnemyAttackDirection direction)
    {
        // True if any of the given bits is set, so a combined mask such as Up | Down matches
        // either one.
        return (_currentAttackDirection & direction) != 0;
    }

    protected virtual void RotateEnemy(EnemyAttackRotation direction)
    {
        // TrapAttack advances its own angle; the visual tween below only follows _attack.rotation.
        _attack.Rotate(direction);

        if (_rotatorChild != null)
        {
            // Killing the running tween first stops an earlier 0.1 s turn from fighting the new
            // target when rotations come in quick succession.
            _rotatorChild.DOKill();
            _rotatorChild.DOLocalRotate(new Vector3(0f, _attack.rotation, 0f), 0.1f).SetEase(Ease.OutQuad);
        }

        // Must come after _attack.Rotate because the direction set is derived from the new clamped
        // angle.
        UpdateAttackDirection();
    }

    // Update _currentAttackDirection to properly
    // indicate actual attack direction
    protected void UpdateAttackDirection()
    {
        // Each case rebuilds the set from the unrotated data direction. Every set bit maps to the
        // bit 2, 4 or 6 places further clockwise for 90, 180 or 270 degrees, so Up | Right at 90
        // becomes Right | Down. Angles are compared exactly, and any other angle leaves the
        // previous set untouched.
        EnemyAttackDirection target = _data.attackDirection;
        float rot = _attack.GetClampedRotation();

        if (rot == 0f || rot == 360f)
        {
            _currentAttackDirection = target;
            return;
        }

        if (rot == 90f)
        {
            // Cleared first because InvertDirection only ORs bits in.
            _currentAttackDirection = EnemyAttackDirection.None;
            InvertDirection(EnemyAttackDirection.UpLeft, EnemyAttackDirection.UpRight);
            InvertDirection(EnemyAttackDirection.Up, EnemyAttackDirection.Right);
            InvertDirection(EnemyAttackDirection.UpRight, EnemyAttackDirection.DownRight);
            InvertDirection(EnemyAttackDirection.Right, EnemyAttackDirection.Down);
            InvertDirection(EnemyAttackDirection.DownRight, EnemyAttackDirection.DownLeft);
            InvertDirection(EnemyAttackDirection.Down, EnemyAttackDirection.Left);
            InvertDirection(EnemyAttackDirection.DownLeft, EnemyAttackDirection.UpLeft);
            InvertDirection(EnemyAttackDirection.Left, EnemyAttackDirection.Up);
        }
        else if (rot == 180f)
        {
            _currentAttackDirection = EnemyAttackDirection.None;
            InvertDirection(EnemyAttackDirection.UpLeft, EnemyAttackDirection.DownRight);
            InvertDirection(EnemyAttackDirection.Up, EnemyAttackDirection.Down);
            InvertDirection(EnemyAttackDirection.UpRight, EnemyAttackDirection.DownLeft);
            InvertDirection(EnemyAttackDirection.Right, EnemyAttackDirection.Left);
            InvertDirection(EnemyAttackDirection.DownRight, EnemyAttackDirection.UpLeft);
            InvertDirection(EnemyAttackDirection.Down, EnemyAttackDirection.Up);
            InvertDirection(EnemyAttackDirection.DownLeft, EnemyAttackDirection.UpRight);
            InvertDirection(EnemyAttackDirection.Left, EnemyAttackDirection.Right);
        }
        else if (rot == 270f)
        {
            _currentAttackDirection = EnemyAttackDirection.None;
            InvertDirection(EnemyAttackDirection.UpLeft, EnemyAttackDirection.DownLeft);
            InvertDirection(EnemyAttackDirection.Up, EnemyAttackDirection.Left);
            InvertDirection(EnemyAttackDirection.UpRight, EnemyAttackDirection.UpLeft);
            InvertDirection(EnemyAttackDirection.Right, EnemyAttackDirection.Up);
            InvertDirection(EnemyAttackDirection.DownRight, EnemyAttackDirection.UpRight);
            InvertDirection(EnemyAttackDirection.Down, EnemyAttackDirection.Right);
            InvertDirection(EnemyAttackDirection.DownLeft, EnemyAttackDirection.DownRight);
            InvertDirection(EnemyAttackDirection.Left, EnemyAttackDirection.Down);
        }
    }

    private void InvertDirection(EnemyAttackDirection d1, EnemyAttackDirection d2)
    {
        // Reads the unrotated data direction rather than the set being built, so one mapping
        // cannot feed into another in the same pass; it only adds d2 and never clears bits.
        if ((_data.attackDirection & d1) != 0)
        {
            _currentAttackDirection |= d2;
        }
    }

    // Automatically called on tap input (by InputHelper)
    public void OnTap(bool isPlayerAdjacent)
    {
        // nothing to interact
    }
}

//
// Trap state machine
//
public class BaseTrapState : State<BaseTrap>
{
    protected StateMachine<BaseTrap> _machine;
    protected BaseTrap _context;

    /// <summary>
    /// Caches the machine and the trap it drives; the other members of this state rely on both
    /// being set.
    /// </summary>
    public override void Initialize(StateMachine<BaseTrap> machine)
    {
        _machine = machine;
        _context = _machine.context;
    }

    public override void Enter()
    {
    }

    public override void Update()
    {
    }

    public override void Exit()
    {
    }

    protected T GetTrap<T>() where T : BaseTrap
    {
        // Uses an as-cast, so the result is null when the context is not a T.
        return _context as T;
    }
}
