/*
 * Turns a board into a colon-separated level string and back. The string holds the board size, the
 * player's x,y, every piece row by row joined by '|', then the items joined by '|'. Parsing
 * rebuilds a PuzzleBoard of the stored size and overwrites its default pieces and items. Only
 * after all pieces exist does it resolve each piece's stored links as x,y coordinates.
 * SaveSnapshot writes the same layout from the live player and per-piece snapshot strings. The
 * snapshot constructor reads it back, putting a carried item back on the board and restoring the
 * player's armor.
 */
using UnityEngine;

public class PuzzleLevelData
{
	#region Variables
	private PuzzleBoard _board;
	#endregion

	#region Constructor
	public PuzzleLevelData(LevelManager.BoardSize size)
	{
		_board = new PuzzleBoard(size);
	}

	public PuzzleLevelData(string config)
	{
		ConvertFromString(config);
	}

	public PuzzleLevelData(PuzzleSnapshot snapshot)
	{
		ConvertFromString(snapshot.levelString);
		// A carried item is placed back as a board item at the coordinate it was picked up from,
		// so the rebuilt board has nothing in its carried slot.
		if (snapshot.carryingPiece != null)
		{
			_board.SetItem(snapshot.carryingPiece, snapshot.carryingPiece.coordinate);
		}

		// Writes straight to the live player, so this constructor needs PuzzleEntitiesManager to
		// be set up already.
		PuzzleEntitiesManager.instance.player.SetArmor(snapshot.playerHasArmor);
	}
	#endregion

	#region Getters
	public PuzzleBoard board { get { return _board; } }
	#endregion

	#region Functions

	public string ConvertToString()
	{
		string config = string.Empty;

		string separator1 = ":";
		string separator2 = "|";
		string separator3 = ",";

		// The size is written as its enum number, so a size of 1 with the player at (2,3) starts
		// the string with "1:2,3:".
		config += (int)_board.size + separator1;
		config += _board.playerCoordinate.x + separator3 + _board.playerCoordinate.y + separator1;
		string pieces = string.Empty;
		for (int y = 0; y < _board.boardHeight; y++)
		{
			for (int x = 0; x < _board.boardWidth; x++)
			{
				PuzzlePieceData piece = _board.GetPiece(x, y);
				pieces += piece.ConvertToString() + separator2;
			}
		}
		// Drops the trailing '|' left by the loop; an empty string is left as it is.
		if (pieces.Length > 0 && pieces.LastIndexOf(separator2) == pieces.Length - 1)
		{
			pieces = pieces.Substring(0, pieces.Length - 1);
		}
		config += pieces + separator1;

		string items = string.Empty;
		for (int y = 0; y < _board.boardHeight; y++)
		{

			for (int x = 0; x < _board.boardWidth; x++)
			{
				PuzzlePieceData item = _board.GetItem(x, y);
				if (item != null)
				{
					items += item.ConvertToString() + separator2;
				}
			}
		}
		if (items.Length > 0 && items.LastIndexOf(separator2) == items.Length - 1)
		{
			items = items.Substring(0, items.Length - 1);
		}
		// With no items this last field is empty, and ConvertFromString skips empty entries when
		// reading it back.
		config += items;

		Debug.Log("Level Generated: " + config);
		return config;
	}

	public string SaveSnapshot()
	{
		string config = string.Empty;

		string separator1 = ":";
		string separator2 = "|";
		string separator3 = ",";

		config += (int)_board.size + separator1;
		// Takes the live player's coordinate rather than the board's stored one, so a snapshot
		// records where the player currently stands.
		config += PuzzleEntitiesManager.instance.player.coordinate.x + separator3 + PuzzleEntitiesManager.instance.player.coordinate.y + separator1;
		string pieces = string.Empty;
		for (int y = 0; y < _board.boardHeight; y++)
		{
			for (int x = 0; x < _board.boardWidth; x++)
			{
				PuzzlePieceData piece = _board.GetPiece(x, y);
				pieces += piece.SaveSnapshot() + separator2;
			}
		}
		if (pieces.Length > 0 && pieces.LastIndexOf(separator2) == pieces.Length - 1)
		{
			pieces = pieces.Substring(0, pieces.Length - 1);
		}
		config += pieces + separator1;

		string items = string.Empty;
		for (int y = 0; y < _board.boardHeight; y++)
		{

			for (int x = 0; x < _board.boardWidth; x++)
			{
				PuzzlePieceData item = _board.GetItem(x, y);
				if (item != null)
				{
					items += item.SaveSnapshot() + separator2;
				}
			}
		}
		if (items.Length > 0 && items.LastIndexOf(separator2) == items.Length - 1)
		{
			items = items.Substring(0, items.Length - 1);
		}
		config += items;

		// Each spotlight records its own state separately; that state is not part of the returned
		// string.
		foreach (var spotlight in PuzzleEntitiesManager.instance.spotlights)
		{
			spotlight.SaveSnapshot();
		}

		return config;
	}

	private void ConvertFromString(string config)
	{
		char separator1 = ':';
		char separator2 = '|';
		char separator3 = ',';

		// Fields, pieces and items are split on ':' and '|', so the strings of individual pieces
		// must not contain those characters.
		string[] data = config.Split(separator1);
		_board = new PuzzleBoard((LevelManager.BoardSize)int.Parse(data[0]));
		string[] playerCoords = data[1].Split(separator3);
		_board.SetPlayer(int.Parse(playerCoords[0]), int.Parse(playerCoords[1]));

		string[] pieces = data[2].Split(separator2);
		foreach (var item in pieces)
		{
			_board.AddPieceFromString(item);
		}

		string[] items = data[3].Split(separator2);
		foreach (var item in items)
		{
			if (string.IsNullOrEmpty(item) == false)
			{
				_board.AddItemFromString(item);
			}
		}

		// Links are resolved in a second pass, so a link to a cell later in the string finds its
		// final piece rather than the default Path piece.
		for (int y = 0; y < _board.boardHeight; y++)
		{
			for (int x = 0; x < _board.boardWidth; x++)
			{
				PuzzlePieceData piece = _board.GetPiece(x, y);

				foreach (var link in piece.initialLinks)
				{
					if (string.IsNullOrEmpty(link) == false)
					{
						string[] linkConfig = link.Split(separator3);
						PuzzlePieceData linkPiece = _board.GetPiece(int.Parse(linkConfig[0]), int.Parse(linkConfig[1]));
						piece.LinkTile(linkPiece);
					}
				}
			}
		}
	}
	#endregion
}
