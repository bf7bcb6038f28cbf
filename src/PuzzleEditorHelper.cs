/*
 * Classifies editor pieces by tile type for the level editor: whether a piece can be walked on,
 * counts as a machine, a trap or an item, and how many visual states a type has. It also returns
 * fixed counts for spotlight values, ids and rotations. Types not listed in a switch fall to the
 * default, which is false or zero.
 */
using UnityEngine;
using DG.Tweening;

public static class PuzzleEditorHelper
{
    public static bool IsWalkable(LevelEditorPieceData data)
    {
        bool canWalk = false;

        switch (data.type)
        {
            // Basic.
            case PuzzleTileType.Dock:
            case PuzzleTileType.Path:
            case PuzzleTileType.FallingPath:
            case PuzzleTileType.PressurePad:
            case PuzzleTileType.SpikeTrap:
                canWalk = true;
                break;
            // Gate.
            case PuzzleTileType.Gate:
                // A gate can be walked on only while inactive, while an elevator below can be
                // walked on only while active.
                canWalk = (data.isActive == false);
                break;
            // Elevator.
            case PuzzleTileType.Elevator:
                canWalk = (data.isActive == true);
                break;
            // Item.
            // Tile.
            // Prop.
            // Machine.
            default:
                canWalk = false;
                break;
        }

        return canWalk;
    }

    public static bool IsMachine(LevelEditorPieceData data)
    {
        bool isMachine = false;

        switch (data.type)
        {
            // Exit.
            case PuzzleTileType.Exit:
            // Trap.
            case PuzzleTileType.DartTrap:
            // Gate.
            case PuzzleTileType.Gate:
            // Elevator.
            case PuzzleTileType.Elevator:
                isMachine = true;
                break;
        }

        // Any piece with a spotlight value above zero counts as a machine, whatever its type.
        if (data.spotlight > 0)
        {
            isMachine = true;
        }
            
        return isMachine;
    }

    public static bool IsTrap(LevelEditorPieceData data)
    {
        bool isTrap = false;

        switch (data.type)
        {
            case PuzzleTileType.DartTrap:
                isTrap = true;
                break;
        }

        return isTrap;
    }

    public static bool IsItem(LevelEditorPieceData data)
    {
        bool isItem = false;

        switch (data.type)
        {
            case PuzzleTileType.Explosive:
            case PuzzleTileType.MovableBlocker:
            case PuzzleTileType.Gong:
            case PuzzleTileType.Stone:
                isItem = true;
                break;
        }

        return isItem;
    }

    public static int GetStatesCount(LevelEditorPieceData data)
    {
        return GetStatesCount(data.type);
    }

    /// <summary>
    /// Gives the number of visual states per type, such as 11 for walls and 2 for toggles. Any
    /// unlisted type returns 0, which UpdateInfo in the board item treats as having no states.
    /// </summary>
    public static int GetStatesCount(PuzzleTileType type)
    {
        int count = 0;
        switch (type)
        {
            case PuzzleTileType.Wall:
                count = 11;
                break;
            case PuzzleTileType.SpikeTrap:
                count = 3;
                break;
            case PuzzleTileType.Toggle:
                count = 2;
                break;
            case PuzzleTileType.Dock:
                count = 5;
                break;
            case PuzzleTileType.MovableBlocker:
                count = 5;
                break;
        }

        return count;
    }

    public static int GetSpotlightCount()
    {
        return 9;
    }

    public static int GetSpotlightIdCount()
    {
        return 6;
    }

    public static int GetSpotlightRotationCount()
    {
        return 9;
    }
}
