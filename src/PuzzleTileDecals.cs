using UnityEngine;

public class PuzzleTileDecals : Decals {
	/// <summary>
	/// Only Path and Explosive pieces get decals. Any other type, or no piece at the coordinate,
	/// turns the object off.
	/// </summary>
	public override void ApplyDecals (PuzzleCoordinate coordinate)
	{
		//Since this decal renderer is also used for exploders, we need to manually filter out non path pieces
		PuzzlePieceData piece = PuzzleTilesManager.instance.board.GetPiece(coordinate);
		
		//Safety first
		if(piece != null)
		{		
			//Only apply decals to Path and Exploders (other tiles are specifically excluded from path finding)
			switch (piece.type) {
			case PuzzleTileType.Path:
			case PuzzleTileType.Explosive:
				base.ApplyDecals(coordinate);
				break;
			default:
				gameObject.SetActive(false);
				break;
			}
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
