/*
 * Drives a push or pull of a puzzle entity along a PlayerMovePath while the animator plays root
 * motion. MoveObject records the starting tile coordinates and, on a pull, picks a ring on the
 * entity. Each OnStateMove then applies root motion, copies that motion onto the entity along one
 * grid axis only, and reports tile crossings through the action's events. OnStateUpdate measures
 * how far is left along the path and calls Stop at the end, which hands off to
 * DrakeReleaseBehaviour. Stop and OnBehaviourExit clear the path, and OnStateUpdate does nothing
 * while it is null.
 */
using UnityEngine;
using Malee.Hive.Animation;
public class DrakePushPullBehaviour : DrakeAnimationBehaviour {
    private DrakePushPullAction action;
    private PlayerMovePath path;
    private Quaternion lookRotation;
    private Vector3 pathDirection;
    /// <summary>
    /// Absolute rounded components of the path's start direction, used to mask root motion onto one
    /// axis; e.g. a direction of (-0.98, 0, 0.1) rounds to (-1, 0, 0) and gives an axis of (1, 0,
    /// 0).
    /// </summary>
    private Vector3 moveAxis;
    private MovableBlockerRing ring;
    private float startTime;
    /// <summary>
    /// Set on state machine enter so that the first grabbing OnStateMove skips moving the entity.
    /// </summary>
    private bool firstFrame;
    private bool moving;

    [SerializeField]
    private float
        ringOrientStartTime = 0.1f,
        ringOrientEndTime = 0.4f;

    /// <summary>
    /// Tile coordinates last reported for the point just ahead of the entity, the entity's center
    /// and the player; CheckTileChanges compares against these and updates them in place.
    /// </summary>
    private PuzzleCoordinate
        entityOffsetCoord,
        entityCenterCoord,
        playerCenterCoord;
    
    public override void Initialize() {
        base.Initialize();
    }
    
    public void MoveObject(PlayerMovePath path, DrakePushPullAction action) {
        // Must run before GetEntityOffset below, because the offset uses the pathDirection that
        // UpdatePath sets.
        UpdatePath(path, action);
        entityOffsetCoord = PuzzleTilesManager.instance.GetCoordinateFromPosition(GetEntityOffset(action.entity.position));
        entityCenterCoord = PuzzleTilesManager.instance.GetCoordinateFromPosition(action.entity.position);
        // A clone is kept because playerCenterCoord is later changed in place with Set.
        playerCenterCoord = player.coordinate.Clone();

        startTime = Time.time;
        moving = false;
        
        // Only pulls (negative direction) look up a ring to orient; pushes leave ring as it was.
        if(action.direction < 0) {
            ring = GetRing(action.entity);
        }
        
        animator.SetFloat(settings.speed, action.direction);
    }

    public void UpdatePath(PlayerMovePath path) {
        if(this.action) {
            UpdatePath(path, action);
        }
        else {
            Debug.LogWarning("DrakePushPullBehaviour tried to update path with no current action");
        }
    }

    /// <summary>
    /// When snapping is asked for and the entity still exists, the entity is placed on the tile
    /// position under its current location; otherwise it is left where it is.
    /// </summary>
    public void Stop(Vector3 standPoint, bool snapEntityToTile, bool lostEntity) {
        if(snapEntityToTile && action.entity) {
            Stop(standPoint, context.GetTilePosition(action.entity.position), lostEntity);
        }
        else {
            Stop(standPoint, null, lostEntity);
        }
    }

    /// <summary>
    /// Releases the pull ring, optionally places the entity, and starts the release animation with
    /// the action's completion event; clearing path makes OnStateUpdate and MoveRing stop. The
    /// action itself stays set until OnBehaviourExit.
    /// </summary>
    public void Stop(Vector3 standPoint, Vector3? entityPoint, bool lostEntity) {
        sounds.blockerMove.Stop();
        sounds.blockerEnd.Play();
        
        if(action.direction < 0 && ring) {
            ring.Release();
            ring = null;
        }
        
        if(entityPoint.HasValue) {
            action.entity.position = entityPoint.Value;
        }
        behaviours.GetBehaviour<DrakeReleaseBehaviour>().Release(standPoint, lostEntity, action.onComplete);
        path = null;
    }
    
    /// <summary>
    /// Direction, axis and look rotation are only recomputed for a valid path; an invalid path is
    /// still stored, so the next OnStateUpdate sees it and stops.
    /// </summary>
    private void UpdatePath(PlayerMovePath path, DrakePushPullAction action) {
        if(path.HasValidPath) {
            pathDirection = path.StartDirection;
            float x = Mathf.Round(pathDirection.x);
            float z = Mathf.Round(pathDirection.z);
            moveAxis = new Vector3(
                Mathf.Abs(x),
                0,
                Mathf.Abs(z)
            );
            lookRotation = context.GetLookRotationForPoint(action.entity.position, true);
        }
        
        this.path = path;
        this.action = action;
    }
    
    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {
        context.UnlockAngle();
        firstFrame = true;
    }

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash) {
        OnBehaviourExit();
    }

    public override void OnBehaviourExit() {
        sounds.blockerMove.Stop();
        // Releases the ring only if Stop has not already done so and cleared it.
        if(action && action.direction < 0 && ring) {
            ring.Release();
        }
        path = null;
        action = null;
        ring = null;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

        if(!path) {
            return;
        }

        if(!path.HasValidPath) {
            Stop(GetEndPosition(), context.GetTilePosition(action.entity.position), false);
            return;
        }

        Vector3 entityPosition = action.entity.position;
        // Signed distance left to travel: the gap between the entity and the point ProjectPoint
        // returns, flattened to the ground, measured along pathDirection; e.g. entity at x 2,
        // projected point at x 3, direction (1, 0, 0) gives 1.
        Vector3 pathPoint = path.ProjectPoint(entityPosition);
        Vector3 difference = pathPoint - entityPosition;
        difference.y = 0;
        float distance = Vector3.Dot(difference, pathDirection);
        float moveDistance = animator.deltaPosition.magnitude;
        
        // Movement sounds start once, on the first frame whose root motion exceeds 0.01 units.
        if(!moving && moveDistance > 0.01f) {
            sounds.exertionItemPush.Play();
            sounds.blockerMove.Play();
            moving = true;
        }
        
        // Stops when this frame's root motion would cover what is left, e.g. 0.04 remaining with a
        // 0.05 step; the entity is then placed exactly on path.End.
        if(distance <= moveDistance) {
            Stop(GetEndPosition(), path.End, false);
        }

    }

    /// <summary>
    /// Stand point 2.25 units back from the path end against the travel direction, scaled by
    /// action.direction; e.g. end (5, 0, 0), direction (1, 0, 0) and action.direction 1 give (2.75,
    /// 0, 0) before snapping to the tile floor.
    /// </summary>
    private Vector3 GetEndPosition() {
        return context.GetTileFloorPosition(path.End - pathDirection * 2.25f * action.direction);
    }

    public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        
        animator.ApplyBuiltinRootMotion();
        
        if(path && ring) {
            // Ease goes from 0 to 1 between 0.1 s and 0.4 s after MoveObject and is clamped
            // outside that range; at 0.25 s it is 0.5.
            MoveRing(ring, Mathf.InverseLerp(ringOrientStartTime, ringOrientEndTime, Time.time - startTime));
        }
        
        if(action && action.entity && animator.GetBool(settings.grabbing)) {
            if(firstFrame) {
                firstFrame = false;
                return;
            }
            // Eases the character toward the entity-facing rotation at 1.5 times deltaTime per
            // frame.
            transform.rotation = Quaternion.Slerp(
                transform.rotation, 
                lookRotation,
                Time.deltaTime * 1.5f
            );
            // Only the component of root motion along the move axis moves the entity, so sideways
            // drift of the character is not passed on.
            Vector3 entityMotion = Vector3.Scale(animator.deltaPosition, moveAxis);
            action.entity.Translate(entityMotion, Space.World);
            CheckTileChanges(action, action.entity.position);
        }
    }

    /// <summary>
    /// Projects the gun hand onto the character's local plane at x 0 before orienting the ring, so
    /// the ring only follows the hand's height and depth and not its sideways offset.
    /// </summary>
    private void MoveRing(MovableBlockerRing ring, float ease) {
        Vector3 hand = context.gunBind.position;
        Vector3 handLocal = transform.InverseTransformPoint(hand);
        handLocal.x = 0;
        hand = transform.TransformPoint(handLocal);
        ring.OrientToHand(hand, ease);
    }
    
    /// <summary>
    /// onEntityTileEnter fires whenever the point ahead of the entity crosses into a new tile.
    /// onTileChanged fires only once both the entity center and the player have left their last
    /// reported tiles. If only the entity has moved, the stored coordinates stay unchanged and the
    /// change is reported later together with the player's.
    /// </summary>
    private void CheckTileChanges(DrakePushPullAction action, Vector3 entityPosition) {

        int entityX, entityY, playerX, playerY;

        Vector3 entityOffset = GetEntityOffset(entityPosition);
        PuzzleTilesManager.instance.GetCoordinateFromPosition(entityOffset, out entityX, out entityY);

        if(entityX != this.entityOffsetCoord.x || entityY != this.entityOffsetCoord.y) {
            action.onEntityTileEnter.Invoke(PuzzleTilesManager.instance.GetTile(entityX, entityY));
            this.entityOffsetCoord.Set(entityX, entityY);
        }

        PuzzleCoordinate playerCoord = player.coordinate;
        
        PuzzleTilesManager.instance.GetCoordinateFromPosition(entityPosition, out entityX, out entityY);

        if(entityX != this.entityCenterCoord.x || entityY != this.entityCenterCoord.y) {
            if(playerCoord.x != playerCenterCoord.x || playerCoord.y != playerCenterCoord.y) {

                var entityTileChange = new DrakePushPullAction.TileChange(
                    this.entityCenterCoord,
                    new PuzzleCoordinate(entityX, entityY)
                );

                var playerTileChange = new DrakePushPullAction.TileChange(this.playerCenterCoord, playerCoord);

                action.onTileChanged.Invoke(playerTileChange, entityTileChange);

                this.entityCenterCoord.Set(entityX, entityY);
                this.playerCenterCoord.Set(playerCoord);
            }
        }
    }
    
    /// <summary>
    /// Point 0.9 units ahead of the entity along the path direction, used to detect the tile it is
    /// about to enter.
    /// </summary>
    private Vector3 GetEntityOffset(Vector3 entityPosition) {
        return entityPosition + pathDirection * 0.9f;
    }

    /// <summary>
    /// Returns the first child ring whose forward lies within about 18 degrees of the character's
    /// forward (dot at least 0.95), or null if none does.
    /// </summary>
    private MovableBlockerRing GetRing(Transform entity) {
        MovableBlockerRing[] rings = entity.GetComponentsInChildren<MovableBlockerRing>();
        Vector3 forward = transform.forward;
        foreach(MovableBlockerRing ring in rings) {
            if(Vector3.Dot(ring.transform.forward, forward) >= 0.95f) {
                return ring;
            }
        }
        return null;
    }
}
