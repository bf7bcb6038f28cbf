using UnityEngine;

/// <summary>
/// repository that stores player's previous positions, used for the undo and restart functionality
/// </summary>
public class PuzzleSnapshot
{
	public string levelString { get; private set; }
	public ICarryableEntity carryingEntity { get; private set; }
	public PuzzlePieceData carryingPiece { get; private set; }
	public bool playerHasArmor { get; private set; }

	//CONSTRUCTOR
	public PuzzleSnapshot(){}

	//UPDATE SIMULATION AND PLAYER REFERENCES
	public void Update(PuzzleBoard board, Player player)
	{
		// The board string is built first because building it also calls SaveSnapshot on every
		// spotlight.
		levelString = GetLevelString(board);
		carryingPiece = board.carryingPiece;
		carryingEntity = player.carryingEntity;
		playerHasArmor = player.hasArmor;
	}

	//GENERATE A STRING THAT CONTAINS A FRESH SNAPSHOT OF THE BOARD
	private string GetLevelString(PuzzleBoard board)
	{
		string value = string.Empty;
		string delimiter = ":";
		string delimiter2 = "|";
		string delimiter3 = ",";

		//BOARD SIZE
		value += (int)board.size + delimiter;

		//PLAYER COORDINATE
		value += PuzzleEntitiesManager.instance.player.coordinate.x + delimiter3 + PuzzleEntitiesManager.instance.player.coordinate.y + delimiter;

		//TILES
		string tiles = string.Empty;
		for (int y = 0; y < board.boardHeight; y++)
		{
			for (int x = 0; x < board.boardWidth; x++)
			{
				PuzzlePieceData piece = board.GetPiece(x, y);
				// Every cell is written, so the tile section always holds width times height
				// entries in row-major order.
				tiles += piece.SaveSnapshot() + delimiter2;
			}
		}

		//REMOVE LAST DELIMITER
		if (tiles.Length > 0 && tiles.LastIndexOf(delimiter2) == tiles.Length - 1)
		{
			tiles = tiles.Substring(0, tiles.Length - 1);
		}

		value += tiles + delimiter;

		//ITEMS
		string items = string.Empty;
		for (int y = 0; y < board.boardHeight; y++)
		{
			for (int x = 0; x < board.boardWidth; x++)
			{
				PuzzlePieceData piece = board.GetItem(x, y);
				// Empty item cells are skipped, so item entries are not positional and rely on
				// each piece's own coordinate.
				if (piece == null) continue;
				items += piece.SaveSnapshot() + delimiter2;
			}
		}
		//REMOVE LAST DELIMITER
		if (items.Length > 0 && items.LastIndexOf(delimiter2) == items.Length - 1)
		{
			items = items.Substring(0, items.Length - 1);
		}
		//APPEND ITEMS
		value += items;

		//SAVE SPOTLIGHT STATES
		foreach (Spotlight spotlight in PuzzleEntitiesManager.instance.spotlights)
		{
			spotlight.SaveSnapshot();
		}

		return value;
	}
}
