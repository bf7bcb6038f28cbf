using UnityEngine;

/// <summary>
/// handler to help instantiate any pieces for a puzzle during atlas creation, runtime and serialization
/// </summary>
public class PuzzlePieces
{
	public PuzzlePieces ()
	{
	}
	public static PuzzlePieceData CreatePiece(PuzzleTileType type)
	{
		return new PuzzlePieceData(type);
	}
}
