/*
 * Static rules that classify tiles and entities for movement and interaction, plus geometry
 * helpers for board coordinates and world positions. Most checks switch on the tile type. For
 * gates, spotlight docks, elevators and toggles they also read the entity's active flag or state,
 * so the same type can block in one state and let things through in another. Tile overloads look
 * at the tile's own type, its entity and its item, then hand the data to the matching data
 * overload. Board size and player position come from the PuzzleTilesManager and
 * PuzzleEntitiesManager singletons.
 */
using Malee.Hive.Util;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public static class PuzzleHelper
{

	#region Functions

	/// <summary>
	/// Assumes the tile has an assigned entity; the answer comes from that entity's type.
	/// </summary>
	public static bool IsMovable(PuzzleTile tile)
	{
        return IsMovable(tile.assignedEntity.data);
	}

    /// <summary>
    /// Only explosives and movable blockers can be moved; the entity overload below applies the
    /// same list.
    /// </summary>
    public static bool IsMovable(PuzzlePieceData data)
    {
        bool value = false;
		switch (data.type)
		{
			case PuzzleTileType.Explosive:
			case PuzzleTileType.MovableBlocker:
		        value = true;
                break;				
            default:
                break;
        }
        return value;
    }

    public static bool IsMovable(PuzzleEntityData data)
    {
        bool value = false;
		switch (data.type)
		{
			case PuzzleTileType.Explosive:
			case PuzzleTileType.MovableBlocker:
		        value = true;
                break;				
            default:
                break;
        }
        return value;
    }
    
	/// <summary>
	/// Checked in order: a missing tile, a hole or any item blocks walking, and an entity decides
	/// by its type; a plain tile with none of these is walkable.
	/// </summary>
	public static bool IsWalkable(PuzzleTile tile)
	{
		bool value = true;
		if (tile == null)
		{
			value = false;
		}
		else if (tile.data.type == PuzzleTileType.Hole)
		{
			value = false;
		}
		else if (tile.HasItem())
		{
			value = false;
		}
		else if (tile.HasEntity())
		{
			value = IsWalkable(tile.assignedEntity.data);
		}

		return value;
	}

	/// <summary>
	/// Gates and spotlight docks can be walked over only while inactive, elevators only while
	/// active; any type not listed, such as Wall or Exit, is not walkable.
	/// </summary>
	public static bool IsWalkable(PuzzleEntityData data)
	{
		bool value = false;
		switch (data.type)
		{
			case PuzzleTileType.Dock:
			case PuzzleTileType.Path:
			case PuzzleTileType.FallingPath:
			case PuzzleTileType.PressurePad:
			case PuzzleTileType.SpikeTrap:
				value = true;
				break;
			case PuzzleTileType.Gate:
			case PuzzleTileType.SpotlightDock:
				value = (data.isActive == false);
				break;
			case PuzzleTileType.Elevator:
				value = (data.isActive);
				break;
		}
		return value;
    }

    /// <summary>
    /// Reads the tile's own type but the entity's active flag or state, so those four cases need an
    /// assigned entity. A Toggle holds an item only in state 1, and Dock is walkable yet cannot
    /// hold one.
    /// </summary>
    public static bool IsItemHolder(PuzzleTile tile)
    {
        bool value = false;
		switch (tile.data.type)
		{
			case PuzzleTileType.Path:
			case PuzzleTileType.FallingPath:
			case PuzzleTileType.PressurePad:
			case PuzzleTileType.SpikeTrap:
				value = true;
				break;
			case PuzzleTileType.Gate:
			case PuzzleTileType.SpotlightDock:
				value = (tile.assignedEntity.data.isActive == false);
				break;
			case PuzzleTileType.Elevator:
				value = (tile.assignedEntity.data.isActive);
				break;
			case PuzzleTileType.Toggle:
				value = (tile.assignedEntity.data.state == 1);
				break;
		}
        return value;
    }

    public static bool IsBlocker(PuzzlePieceData data)
    {
        bool value = false;
		switch (data.type)
		{
			case PuzzleTileType.Wall:
			case PuzzleTileType.MovableBlocker:
		        value = true;
                break;				
            default:
                break;
        }
        return value;
    }

    public static bool IsBlocker(PuzzleEntityData data)
    {
        bool value = false;
		switch (data.type)
		{
			case PuzzleTileType.Wall:
			case PuzzleTileType.MovableBlocker:
		        value = true;
                break;				
            default:
                break;
        }
        return value;
    }

    /// <summary>
    /// A blocking entity decides at once; otherwise an item on the tile blocks by its own type,
    /// except an item standing on an inactive elevator, which does not block.
    /// </summary>
    public static bool IsBlocking(PuzzleTile tile)
	{
		bool value = false;
		if (tile.HasEntity())
		{
			value = IsBlocking(tile.assignedEntity.data);
		}
        if (value == false && tile.HasItem())
        {
            if (tile.data.type == PuzzleTileType.Elevator && tile.assignedEntity.data.isActive == false)
            {
                value = false;
            }
            else
            {
                value = IsBlocking(tile.assignedItem.data);
			}
		}
		return value;
	}

	/// <summary>
	/// Active dart traps, gates and spotlight docks block, the reverse of IsWalkable for gates and
	/// docks.
	/// </summary>
	public static bool IsBlocking(PuzzleEntityData data)
	{
		bool value = false;
		switch (data.type)
		{
            case PuzzleTileType.Toggle:
			case PuzzleTileType.Exit:
			case PuzzleTileType.Explosive:
			case PuzzleTileType.Wall:
			case PuzzleTileType.MovableBlocker:
				value = true;
				break;
			case PuzzleTileType.DartTrap:
			case PuzzleTileType.Gate:
			case PuzzleTileType.SpotlightDock:
				value = data.isActive;
				break;
		}
		return value;
	}
    
    public static bool IsTrigger(PuzzleTile tile)
    {
        bool value = false;
        if (tile.HasEntity())
		{
			value = IsTrigger(tile.assignedEntity.data);
		}
        
        return value;
    }

    public static bool IsTrigger(PuzzleEntityData data)
    {
        bool value = false;
		switch (data.type)
		{
			case PuzzleTileType.PressurePad:
			case PuzzleTileType.Toggle:
			case PuzzleTileType.Switch:
				value = true;
				break;
		}
        return value;
    }

	public static int GetStatesCount(PuzzleTileType type)
	{
		return PuzzleEditorHelper.GetStatesCount(type);
	}

	public static bool IsPlayerCoordinates(PuzzleTile tile)
	{
		bool value = false;

		// Uses the overloaded ==, so the coordinates match by x and y rather than by reference.
		if (tile.data.coordinate == PuzzleEntitiesManager.instance.player.coordinate)
		{
			value = true;
		}
		return value;
	}

	/// <summary>
	/// True on the outer ring: on a board 5 wide that is x of 0 or 4, and y is checked the same way
	/// against the height.
	/// </summary>
	public static bool IsEdgeOfBoard(PuzzleTile tile)
	{
		bool value = false;

		if (tile.data.coordinate.x == 0 || tile.data.coordinate.x == PuzzleTilesManager.instance.boardWidth - 1)
		{
			value = true;
		}
		else if (tile.data.coordinate.y == 0 || tile.data.coordinate.y == PuzzleTilesManager.instance.boardHeight - 1)
		{
			value = true;
		}

		return value;
	}

	public static Vector3 GetDirectionVector(PuzzleTile tile1, PuzzleTile tile2)
	{
		return GetDirectionVector(tile1.transform.position, tile2.transform.position);
	}

	/// <summary>
	/// The direction is in world space and of unit length; for equal positions Unity's normalized
	/// returns the zero vector.
	/// </summary>
	public static Vector3 GetDirectionVector(Vector3 position1, Vector3 position2)
	{
		return (position2 - position1).normalized;
	}

	public static Vector3 GetDirectionVector(PuzzleCoordinate coordinate1, PuzzleCoordinate coordinate2)
	{
		return GetDirectionVector(PuzzleTilesManager.instance.GetPositionFromCoordinate(coordinate1), PuzzleTilesManager.instance.GetPositionFromCoordinate(coordinate2));
	}

	/// <summary>
	/// Not normalized: from (1,1) to (1,4) gives (0,3).
	/// </summary>
	public static PuzzleCoordinate GetDirectionCoordinate(PuzzleCoordinate coordinate1, PuzzleCoordinate coordinate2)
	{
		return coordinate2.Subtract(coordinate1);
	}

	/// <summary>
	/// Gives the absolute gap on each axis rather than one distance: (0,0) to (3,-2) gives (3,2).
	/// </summary>
	public static Vector2 GetCoordinateDistance(PuzzleTile tile1, PuzzleTile tile2)
	{
		return new Vector2(Mathf.Abs((tile2.data.coordinate.x - tile1.data.coordinate.x)), Mathf.Abs((tile2.data.coordinate.y - tile1.data.coordinate.y)));
	}

	/// <summary>
	/// The box starts at zero size at the renderers' centre and grows to enclose each child
	/// MeshRenderer, so an object origin outside the meshes is not pulled in.
	/// </summary>
	public static Bounds GetBounds(GameObject gameObject)
	{
		MeshRenderer[] renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
		Bounds bounds = new Bounds(MathUtil.GetCenterOf(renderers, false), Vector3.zero);
		for (int i = 0, len = renderers.Length; i < len; i++)
		{
			bounds.Encapsulate(renderers[i].bounds);
		}
		return bounds;
	}

	#endregion
}
