/*
 * Turns gameplay requests for the player's drake (move, jump, grab, pick up, drop, shoot, die,
 * revive) into animator parameter changes and calls on per-state behaviour objects. Those
 * behaviour objects are fetched in OnEnable, and Initialize must then run with the Player to build
 * the look IK and set the starting gun and journal visibility. Many actions go through
 * DoFacingAction, which runs the action at once when the target lies within 20 degrees of the
 * current facing and otherwise passes it to the turn behaviour as a callback. The Angle parameter
 * sits behind the AngleLocked flag, and tile helpers convert positions through
 * PuzzleTilesManager.instance.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.Events;

public class DrakeAnimator : Malee.Hive.Animation.AnimationBehaviours<DrakeAnimator>
{
    /// <summary>
    /// Result of a facing test. angle is the signed yaw, in degrees in the range (-180, 180], from
    /// the current facing to rotation, and rotation is the world yaw-only rotation the drake should
    /// end at.
    /// </summary>
    public struct FacingAction
    {
        public float angle;
        public Quaternion rotation;

        public FacingAction(float angle, Quaternion rotation)
        {
            this.angle = angle;
            this.rotation = rotation;
        }
    }

    // Properties
    public DrakeAnimationSettings Settings
    {
        get { return settings; }
    }
    public DrakeAnimationSounds Sounds
    {
        get { return sounds; }
    }
    public Player Player
    {
        get; private set;
    }
    public DrakeLookIK LookIk
    {
        get; private set;
    }

    /// <summary>
    /// True both during a turn and just before one starts, so a second Turn request made in that
    /// window is ignored.
    /// </summary>
    public bool IsTurning
    {
        get { return turn.turning || turn.aboutToTurn; }
    }
    public bool AngleLocked
    {
        get; private set;
    }

    public Transform rig;
    public Transform treasureBind;

    public GameObject gunHolstered;
    public GameObject gunUnholstered;
    public GameObject muzzleFlash;
    public GameObject breathEffect;

    public Transform barrelBind;
    public Transform gunBind;
    public Transform lanternBind;
    public Transform grapplingBind;

    public Animator journal;

    [SerializeField] DrakeAnimationSettings settings;
    [SerializeField] DrakeAnimationSounds sounds;

    // Our Behaviours
    DrakeExitBehaviour exit;
    DrakeTurnBehaviour turn;
    DrakeMoveBehaviour move;
    DrakeJumpBehaviour jump;
    DrakeGrabBehaviour grab;
    DrakeShootBehaviour shoot;
    DrakeResolveBehaviour resolve;
    DrakeRevealBehaviour reveal;
    DrakeDeathBehaviour death;
    DrakePushPullBehaviour pushPull;
    DrakePickupBehaviour pickup;
    DrakeHoldBehaviour hold;
    DrakeDropBehaviour drop;
    DrakeSwitchBehaviour @switch;
    DrakeReviveBehaviour revive;

    /// <summary>
    /// Throws when rig is unassigned, before any state is built. It then shows only the holstered
    /// gun, hides the muzzle flash and the journal, and clears the angle lock.
    /// </summary>
    public void Initialize(Player player)
    {
        this.Player = player;

        if (!rig)
            throw new System.ArgumentNullException("DrakeAnimator has no rig Transform");

        LookIk = new DrakeLookIK(this, player);

        muzzleFlash.SetActive(false);
        gunUnholstered.SetActive(false);
        gunHolstered.SetActive(true);
        journal.gameObject.SetActive(false);
        AngleLocked = false;

        InitializeBehaviours();
    }

    /// <summary>
    /// settings.Reset already zeroes Angle. UnlockAngle(0f) is still needed to clear the
    /// AngleLocked flag, which would otherwise keep blocking SetAngle.
    /// </summary>
    public void Reset()
    {
        settings.Reset(animator);
        UnlockAngle(0f);
    }

    /// <summary>
    /// The behaviour fields stay null until this runs. Any public action called before the
    /// component is enabled therefore fails on them.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        exit = GetBehaviour<DrakeExitBehaviour>();
        turn = GetBehaviour<DrakeTurnBehaviour>();
        move = GetBehaviour<DrakeMoveBehaviour>();
        jump = GetBehaviour<DrakeJumpBehaviour>();
        grab = GetBehaviour<DrakeGrabBehaviour>();
        shoot = GetBehaviour<DrakeShootBehaviour>();
        resolve = GetBehaviour<DrakeResolveBehaviour>();
        reveal = GetBehaviour<DrakeRevealBehaviour>();
        death = GetBehaviour<DrakeDeathBehaviour>();
        pushPull = GetBehaviour<DrakePushPullBehaviour>();
        pickup = GetBehaviour<DrakePickupBehaviour>();
        hold = GetBehaviour<DrakeHoldBehaviour>();
        drop = GetBehaviour<DrakeDropBehaviour>();
        @switch = GetBehaviour<DrakeSwitchBehaviour>();
        revive = GetBehaviour<DrakeReviveBehaviour>();
    }

    public Transform GetBone(HumanBodyBones bone)
    {
        return animator.GetBoneTransform(bone);
    }

    // Angle Locking

    public void LockAngle()
    {
        AngleLocked = true;
    }

    /// <summary>
    /// Writes the angle even if it is already locked, then keeps it fixed against later SetAngle
    /// calls until an Unlock call.
    /// </summary>
    public void LockAngle(float angle)
    {
        AngleLocked = true;
        animator.SetFloat(settings.angle, angle);
    }

    public void UnlockAngle()
    {
        AngleLocked = false;
    }

    public void UnlockAngle(float angle)
    {
        AngleLocked = false;
        animator.SetFloat(settings.angle, angle);
    }

    /// <summary>
    /// Has no effect while the angle is locked. Only LockAngle(float) or UnlockAngle(float) can
    /// change Angle during that time.
    /// </summary>
    public void SetAngle(float angle)
    {
        if (!AngleLocked)
            animator.SetFloat(settings.angle, angle);
    }

    // Behaviours
    public void EnterLevel(bool isTutorial)
    {
        // Uses enter type 2 for the tutorial and 1 otherwise.
        animator.SetInteger(settings.enterType, isTutorial ? 2 : 1);
        animator.SetTrigger(settings.enter);
        // Evaluates the animator straight away, so the Enter trigger is acted on in this frame
        // rather than at the next regular update.
        animator.Update(Time.deltaTime);
    }

    public void ExitLevel(Vector3 point, ExitTreasure treasure, UnityAction onComplete)
    {
        // Faces the exit point first. The exit behaviour runs as the turn's completion callback,
        // or immediately when the drake already faces the point.
        DoFacingAction(point, true, null, () => exit.ExitLevel(treasure, onComplete));
    }

    public void Move(Vector3[] points, List<PuzzleTile> userPath, UnityAction onComplete, UnityAction<PuzzleTile> onTileChange)
    {
        bool stopAtEnd;
        PlayerMovePath movePath = this.settings.Path;

        // GetMovePath fills the shared settings path. With fewer than two points it returns false
        // and onComplete is called synchronously, without any movement.
        if (GetMovePath(points, userPath, ref movePath, out stopAtEnd))
            move.Move(movePath, stopAtEnd, onComplete, onTileChange);
        else
            onComplete();
    }

    public void Stumble()
    {
        move.ChangeRunType(1, false);
    }

    public void GetHit()
    {
        move.ChangeRunType(2, true);
    }

    /// <summary>
    /// Acts only while the follow-path bool is set, so it does nothing when the drake is not moving
    /// along a path.
    /// </summary>
    public void Stop(Vector3 point)
    {
        bool followPath = animator.GetBool(settings.followPath);

        if (followPath)
            move.Stop(point);
    }

    public void Switch(BaseTrigger trigger, UnityAction onPress, UnityAction onComplete)
    {
        // Clears any pending journal-reading trigger so it cannot fire in the middle of the
        // switch.
        StopJournal();
        @switch.Switch(trigger, onPress, onComplete);
    }

    public void JumpTo(Vector3 point, UnityAction<PuzzleTile> onJump, UnityAction<PuzzleTile> onTileChange, UnityAction<PuzzleTile> onLand)
    {
        StopJournal();
        jump.Jump(point, onJump, onTileChange, onLand);
    }

    public void Grab(Vector3 point)
    {
        // The grab starts at once using the target rotation. It does not wait for any turn to
        // finish.
        FacingAction action = DoFacingAction(point, true);

        Quaternion orientation = action.rotation;
        grab.Grab(orientation);
    }

    public void MoveObject(DrakePushPullAction action)
    {
        Vector3 startPoint = action.startPoint;
        Vector3 endPoint = action.endPoint;

        // Builds a two-point path from the action's start to its end in the shared settings path
        // and hands it to the push/pull behaviour.
        PlayerMovePath movePath = this.settings.Path.SetPath(startPoint, endPoint);
        pushPull.MoveObject(movePath, action);
    }

    public void StopMoveObject(Vector3 standPoint, bool snapEntityToTile, bool lostEntity)
    {
        pushPull.Stop(standPoint, snapEntityToTile, lostEntity);
    }

    public void UpdateMoveObjectPath(Vector3 endPoint)
    {
        // Keeps the existing path start and replaces only the end point. Nothing happens when no
        // valid path is set.
        if (settings.Path.HasValidPath)
        {
            Vector3 startPoint = settings.Path.Start;
            PlayerMovePath movePath = this.settings.Path.SetPath(startPoint, endPoint);
            pushPull.UpdatePath(movePath);
        }
    }

    public void Release()
    {
        animator.SetBool(settings.grabbing, false);
    }

    public void Pickup(ICarryableEntity entity, UnityAction onPickup, UnityAction onComplete)
    {
        Vector3 point = entity.transform.position;
        // The floor position is read inside the callback, so it is the drake's tile after the turn
        // has finished, not its tile at call time.
        DoFacingAction(point, true, null, () => pickup.Pickup(GetTileFloorPosition(), entity, onPickup, onComplete));
    }

    public void Hold(ICarryableEntity entity, bool instant, bool bind)
    {
        hold.Hold(entity, instant, bind);
    }

    public void Drop(ICarryableEntity entity, Vector3 point, UnityAction onPreDrop, UnityAction onDrop, UnityAction onComplete)
    {
        // The drop point is handed on as a nullable value. Like Pickup, this waits for the turn's
        // completion before the drop behaviour runs.
        DoFacingAction(point, true, null, () => drop.Drop(entity, GetTileFloorPosition(), (Vector3?)point, onPreDrop, onDrop, onComplete));
    }

    public void Place(ICarryableEntity entity, Vector3 point, UnityAction onPlace, UnityAction onComplete)
    {
        DoFacingAction(point, true, null, () => drop.Place(entity, GetTileFloorPosition(), onPlace, onComplete));
    }

    // Actions
    public void Shoot(Vector3 target, UnityAction onShoot, UnityAction onComplete)
    {
        // The drake starts turning at once when needed. The shot itself is delayed by an amount
        // that grows with the turn angle.
        FacingAction action = DoFacingAction(target, true);

        // At 20 degrees or less the delay is 0. For a 90 degree turn, t = (90 - 20) / 160 =
        // 0.4375, giving a delay of 0.2 + 0.2 * 0.4375 ≈ 0.29 s. A full 180 degree turn gives 0.4
        // s.
        float t = Mathf.InverseLerp(20f, 180f, Mathf.Abs(action.angle));
        float delay = t > 0f ? Mathf.Lerp(0.2f, 0.4f, t) : 0f;

        Vector3 position = transform.position;
        Vector3 delta = target - position;
        delta.y = 0f;

        // Horizontal aim point 26 units out toward the target and 6 units up. If the target sits
        // straight above or below the drake, delta is zero and normalized gives zero, so the aim
        // point is just 6 units above the drake.
        Vector3 lookTarget = position + delta.normalized * 26f + Vector3.up * 6f;

        DOVirtual.DelayedCall(delay, () => shoot.Shoot(target, lookTarget, onShoot, onComplete));
    }

    public void Resolve(UnityAction onShoot, UnityAction onComplete)
    {
        // Aims at a point one unit along world -Z. With snapping, this always faces the drake
        // toward yaw 180.
        DoFacingAction(transform.position - Vector3.forward, true, null, () => resolve.Resolve(onShoot, onComplete));
    }

    public void Reveal(UnityAction onThrow, UnityAction onComplete)
    {
        reveal.Reveal(onThrow, onComplete);
    }

    public void ReadJournal(float chance)
    {
        // Random.value lies in [0, 1]. A chance of 0.25 fires on about one call in four, and a
        // chance of 1 or more always fires.
        if (Random.value <= chance)
            animator.SetTrigger(settings.read);
    }

    public void StopJournal()
    {
        animator.ResetTrigger(settings.read);
    }

    public void Die(PuzzleTileType type, UnityAction onComplete)
    {
        death.Die(type, onComplete);
    }

    public void Revive(Vector3 position, UnityAction onComplete)
    {
        revive.Revive(position, onComplete);
    }

    // Muzzle Flash
    public void PlayMuzzleFlash()
    {
        // Saves the parent and local pose first, because detaching changes the local values.
        Transform muzzleParent = muzzleFlash.transform.parent;
        Vector3 muzzlePos = muzzleFlash.transform.localPosition;
        Quaternion muzzleRotation = muzzleFlash.transform.localRotation;

        muzzleFlash.SetActive(true);
        // Detaching to world space keeps the flash where it was fired, even if the gun moves
        // during the tween.
        muzzleFlash.transform.SetParent(null, true);
        muzzleFlash.transform.localScale = Vector3.zero;
        // Grows from 0 to 8 over 0.08 s, then the yoyo second loop shrinks it back, about 0.16 s
        // in total. After that it is reattached with its saved pose and hidden.
        muzzleFlash.transform.DOScale(8f, 0.08f).SetEase(Ease.OutQuad).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
        {
            muzzleFlash.transform.SetParent(muzzleParent, false);
            muzzleFlash.transform.localPosition = muzzlePos;
            muzzleFlash.transform.localRotation = muzzleRotation;
            muzzleFlash.SetActive(false);
        });
    }

    // Facing
    public void Turn(FacingAction action)
    {
        Turn(action, null, null);
    }

    /// <summary>
    /// Does nothing while a turn is under way or about to start. Callbacks passed in that case are
    /// never invoked.
    /// </summary>
    public void Turn(FacingAction action, UnityAction onStart, UnityAction onComplete)
    {
        if (!IsTurning)
        {
            StopJournal();
            turn.Turn(action.rotation, action.angle, onStart, onComplete);
        }
    }

    public FacingAction DoFacingAction(Vector3 point, bool snapTo90)
    {
        return DoFacingAction(point, snapTo90, null, null);
    }

    /// <summary>
    /// When the drake already faces the point, onStart is called if given; otherwise onComplete is
    /// called. If both are given, only onStart runs. When a turn is needed, both callbacks go to
    /// Turn.
    /// </summary>
    public FacingAction DoFacingAction(Vector3 point, bool snapTo90, UnityAction onStart, UnityAction onComplete)
    {
        FacingAction action;

        if (!IsFacingAction(point, snapTo90, out action))
        {
            Turn(action, onStart, onComplete);
        }
        else
        {
            if (onStart != null)
                onStart();
            else if (onComplete != null)
                onComplete();
        }

        return action;
    }

    public bool IsFacingAction(Vector3 point, bool snapTo90, out FacingAction action)
    {
        action = GetFacingAction(point, snapTo90);
        // A drake within 20 degrees either way counts as facing. This matches the point where the
        // Shoot delay begins.
        return Mathf.Abs(action.angle) <= 20f;
    }

    public FacingAction GetFacingAction(Vector3 point, bool snapTo90)
    {
        Vector3 delta = point - transform.position;
        delta.y = 0f;

        float yEuler1 = Quaternion.LookRotation(delta).eulerAngles.y;
        // Rounds the world yaw to the nearest multiple of 90. For example, 230 / 90 ≈ 2.56 rounds
        // to 3, giving 270.
        float yEuler2 = snapTo90 ? Mathf.Round(yEuler1 / 90f) * 90f : yEuler1;

        Quaternion rotation = Quaternion.Euler(0f, yEuler2, 0f);
        // For yaw-only rotations, this product has a yaw equal to the target yaw minus the current
        // yaw. A drake at yaw 0 with a target at 270 gives 270, which the wrap below turns into
        // -90.
        Quaternion inverse = rotation * Quaternion.Inverse(transform.rotation);
        float angle = inverse.eulerAngles.y;

        // Folds the angle into (-180, 180]. A target directly behind stays at +180.
        if (angle > 180)
            angle -= 360f;

        return new FacingAction(angle, rotation);
    }

    public Vector3 GetLookForward(bool snapTo90)
    {
        Quaternion rotation = transform.rotation;

        // Snaps only the yaw of the current rotation. Pitch and roll are kept.
        if (snapTo90)
        {
            Vector3 euler = rotation.eulerAngles;
            euler.y = Mathf.Round(euler.y / 90f) * 90f;
            rotation = Quaternion.Euler(euler);
        }

        return rotation * Vector3.forward;
    }

    public Quaternion GetLookRotationForPoint(Vector3 point, bool snapTo90)
    {
        Vector3 delta = point - transform.position;
        return GetLookRotation(delta, snapTo90);
    }

    public Quaternion GetLookRotation(Vector3 delta, bool snapTo90)
    {
        delta.y = 0f;

        float yEuler = Quaternion.LookRotation(delta).eulerAngles.y;

        if (snapTo90)
            yEuler = Mathf.Round(yEuler / 90f) * 90f;

        return Quaternion.Euler(0f, yEuler, 0f);
    }

    public float GetLookAngleForPoint(Vector3 point, bool snapTo90)
    {
        Vector3 delta = point - transform.position;
        return GetLookAngle(delta, snapTo90);
    }

    public float GetLookAngle(Vector3 delta, bool snapTo90)
    {
        delta.y = 0f;

        // Works in the drake's local space, so the result is relative to the current facing, not a
        // world yaw.
        Vector3 local = transform.InverseTransformDirection(delta);
        float yEuler = Quaternion.LookRotation(local).eulerAngles.y;

        if (yEuler > 180)
            yEuler -= 360f;

        // Snapping happens after the wrap, so the result is -180, -90, 0, 90 or 180. Mathf.Round
        // sends halves to the even number, so 135 / 90 = 1.5 gives 180.
        if (snapTo90)
            yEuler = Mathf.Round(yEuler / 90f) * 90f;

        return yEuler;
    }

    public float GetCarryType(PuzzleTileType type)
    {
        // Returned as a float. Any type not listed falls back to 1, the same value as Explosive.
        switch (type)
        {
            case PuzzleTileType.Explosive:
                return 1;
            case PuzzleTileType.Gong:
                return 2;
            case PuzzleTileType.Stone:
                return 4;

            default:
                return 1;
        }
    }

    // Position Stuff
    public Vector3 GetTilePosition()
    {
        return GetTilePosition(transform.position);
    }

    public Vector3 GetTilePosition(Vector3 position)
    {
        PuzzleCoordinate coordinate = GetTileCoordinate(position);

        return PuzzleTilesManager.instance.GetPositionFromCoordinate(coordinate);
    }

    public Vector3 GetTileFloorPosition()
    {
        return GetTileFloorPosition(transform.position);
    }

    /// <summary>
    /// Takes x and z from the tile centre but always takes y from the drake's own height, even when
    /// another position is passed in.
    /// </summary>
    public Vector3 GetTileFloorPosition(Vector3 position)
    {
        Vector3 pos = GetTilePosition(position);
        pos.y = transform.position.y;

        return pos;
    }

    public PuzzleCoordinate GetTileCoordinate()
    {
        return GetTileCoordinate(transform.position);
    }

    public PuzzleCoordinate GetTileCoordinate(Vector3 position)
    {
        return PuzzleTilesManager.instance.GetCoordinateFromPosition(position);
    }

    public PuzzleTile GetTile()
    {
        return GetTile(GetTileCoordinate(transform.position));
    }

    public PuzzleTile GetTile(Vector3 position)
    {
        return GetTile(GetTileCoordinate(position));
    }

    public PuzzleTile GetTile(PuzzleCoordinate coordinate)
    {
        return PuzzleTilesManager.instance.GetTile(coordinate);
    }

    // Event Stuff
    private void OnStep(int foot)
    {
        // Speed at or below 0.2 plays at volume 0.6 and speed at or above 0.4 plays at 1.0. In
        // between, the volume scales linearly, so 0.3 gives 0.8.
        float speed = animator.GetFloat(settings.speed);
        float t = Mathf.InverseLerp(0.2f, 0.4f, speed);
        float volume = Mathf.Lerp(0.6f, 1f, t);
        sounds.stepSound.Play(volume, 0f, 0f);
    }

    private bool GetMovePath(Vector3[] points, List<PuzzleTile> userPath, ref PlayerMovePath path, out bool stopAtEnd)
    {
        // Two points are the minimum for a path with a start direction. Anything shorter goes to
        // the false branch at the end.
        if (points != null && points.Length >= 2)
        {
            path.SetPath(points);
            float magnitude = path.StartDelta.magnitude;

            // Look Angle
            float angle = GetLookAngle(path.StartDirection, false);
            float angleAbs = Mathf.Abs(angle);
            
            // Beyond 80 degrees the turn angle is written to Angle and the lock is cleared. A
            // target more than 4 units away starts at full speed. Otherwise the drake turns in
            // place (speed 0) when the angle is over 135 degrees, and at speed 0.4 when it is
            // between 80 and 135. For example, 100 degrees over 2 units gives 0.4.
            if (angleAbs > 80f)
            {
                UnlockAngle(angle);

                if (magnitude >= 4f)
                    animator.SetFloat(settings.speed, 1f);
                else
                    animator.SetFloat(settings.speed, angleAbs > 135f ? 0.0f : 0.4f);
            }
            else
            {
                // A small turn starts at full speed and leaves Angle unchanged.
                animator.SetFloat(settings.speed, 1f);
            }

            // Stopping at end
            stopAtEnd = userPath != null && userPath.Count > 0 ? points.Length == userPath.Count : true;

            if (!stopAtEnd)
            {
                PuzzleCoordinate intendedEnd = PuzzleTilesManager.instance.GetCoordinateFromPosition(points[points.Length - 1]);
                PuzzleCoordinate coordinate = null;
                	
                // Scans every user-path tile except the last, from the back. If the intended end
                // appears more than once, the earliest match is the one kept. If it appears
                // nowhere, the drake stops at the end after all.
                for (int i = userPath.Count - 2; i > -1; i--)
                {
                	PuzzleTile tile = userPath[i];
                    PuzzleCoordinate pathCoordinate = tile.data.coordinate;
                	
                    if (pathCoordinate.Equals(intendedEnd))
                    {
                        coordinate = userPath[i + 1].data.coordinate;
                    }
                }
                
                if (coordinate == null)
                    stopAtEnd = true;
            }

            return true;
        }

        stopAtEnd = false;
        return false;
    }
}
