/*
 * Shared tuning constants, highlight colors, a piece-movement enum and a lighting layer mask for
 * the puzzle board.
 */
using UnityEngine;



public static class PuzzleGlobals {

	public const float TILE_SPEED           = 0.75f;
	/// <summary>
	/// World distance between adjacent tiles; the camera multiplies board size by it, so a board 6
	/// tiles wide spans 6 × 2.25 = 13.5 units before buffers.
	/// </summary>
	public const float TILE_GAP             = 2.25f;

	public const float TILE_INPUT_HOLD_TIME = 0.75f;
	public const float TILE_INPUT_TAP_TIME  = 0.25f;

	public static Color32 TILE_HIGHLIGHT_WHITE				    = new Color32 (255, 255, 255, 255);

	public static Color32 TILE_HIGHLIGHT_BLOCKER_MADAGASCAR 	= new Color32 (215, 147, 93, 255);
	public static Color32 TILE_HIGHLIGHT_BLOCKER_SCOTLAND 		= new Color32 (122, 144, 173, 255);
	public static Color32 TILE_HIGHLIGHT_BLOCKER_ISLAND 		= new Color32 (115, 174, 254, 255);

	public static Color32 TILE_HIGHLIGHT_RED 					= new Color32 (200, 100, 100, 255);

	/// <summary>
	/// Built once, when the class is first used, from the six named layers.
	/// </summary>
	public static LayerMask lightMask = LayerMask.GetMask ("Entity", "EntityIgnoreDarts", "Projectile", "Environment", "Tile", "Effect");

	public enum PiecesMovementType {
		AllMoves,
		RegularMachines,
		LockMachines
	}

}
