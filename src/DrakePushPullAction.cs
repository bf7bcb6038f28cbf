/*
 * Describes one push or pull of an entity from startPoint to endPoint, with events for completion,
 * tile changes and the entity entering a tile. TileChange snapshots a from/to coordinate pair and
 * looks up both tiles through PuzzleTilesManager at construction, so that manager instance must
 * already exist when a change is created.
 */
using Malee.Hive.Animation;
using UnityEngine;

public class DrakePushPullAction
{
    public struct TileChange
    {
        public readonly PuzzleCoordinate from;
        public readonly PuzzleCoordinate to;

        public readonly PuzzleTile fromTile;
        public readonly PuzzleTile toTile;

        public TileChange(PuzzleCoordinate from, PuzzleCoordinate to)
        {
            this.from = from;
            this.to = to;

            this.fromTile = PuzzleTilesManager.instance.GetTile(from);
            this.toTile = PuzzleTilesManager.instance.GetTile(to);
        }

        /// <summary>
        /// Returns false when the other change starts where this one ends; for example, if this
        /// moves A to B and the other moves B to C.
        /// </summary>
        public bool CanActivate(TileChange otherChange)
        {
            return !otherChange.from.Equals(to);
        }

        /// <summary>
        /// Returns false when the other change lands on the coordinate this one leaves.
        /// </summary>
        public bool CanDeactivate(TileChange otherChange)
        {
            return !otherChange.to.Equals(from);
        }
    }

    public readonly Transform entity;

    public readonly Vector3 startPoint;
    public readonly Vector3 endPoint;

    public readonly int direction;

    public readonly AnimationBehaviourEvent<bool> onComplete = new AnimationBehaviourEvent<bool>();
    public readonly AnimationBehaviourEvent<TileChange, TileChange> onTileChanged = new AnimationBehaviourEvent<TileChange, TileChange>();
    public readonly AnimationBehaviourEvent<PuzzleTile> onEntityTileEnter = new AnimationBehaviourEvent<PuzzleTile>();

    public DrakePushPullAction(Vector3 startPoint, Vector3 endPoint, int direction, Transform entity)
    {
        this.startPoint = startPoint;
        this.endPoint = endPoint;
        this.direction = direction;
        this.entity = entity;
    }

    /// <summary>
    /// Lets an action be used directly as a condition: null yields false and any instance yields
    /// true.
    /// </summary>
    public static implicit operator bool(DrakePushPullAction action)
    {
        return action == null ? false : true;
    }
}
