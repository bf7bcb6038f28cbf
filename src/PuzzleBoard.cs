/*
 * Holds one puzzle grid as two coordinate-keyed maps. The piece map is filled by the constructor
 * with a Path piece for every cell of the width and height derived from the board size. The item
 * map is sparse and holds only the objects standing on cells. Pieces are only ever replaced, never
 * removed, so GetPiece works for any in-range cell. Items are added, moved, picked up into the
 * single carried slot and dropped again. The player's coordinate is stored on its own and changes
 * only through SetPlayer.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class PuzzleBoard
{
	#region Variables
	private LevelManager.BoardSize _size;
	private int _boardWidth;
	private int _boardHeight;

	/// <summary>
	/// Lookups rely on PuzzleCoordinate's value-based Equals and GetHashCode, so a freshly built
	/// coordinate with the same x and y finds the stored entry.
	/// </summary>
	private Dictionary<PuzzleCoordinate, PuzzlePieceData> _board;

	/// <summary>
	/// Holds only cells that have an item; ClearItem leaves the key mapped to null, which GetItem
	/// treats the same as a missing key.
	/// </summary>
	private Dictionary<PuzzleCoordinate, PuzzlePieceData> _items;

	private PuzzleCoordinate _playerCoordinate;

	/// <summary>
	/// Item taken off the board by PickUpItem; it keeps the coordinate it was picked up from, which
	/// RemoveItem compares against.
	/// </summary>
	private PuzzlePieceData _carryingPiece;
	#endregion

	#region Constructor
	public PuzzleBoard(LevelManager.BoardSize size)
	{
		_size = size;
		_boardWidth = LevelManager.GetBoardWidth(_size);
		_boardHeight = LevelManager.GetBoardHeight(_size);
		CreateInitialPieces();
	}
	#endregion

	#region Getters
	public LevelManager.BoardSize size { get { return _size; } }
	public int boardWidth { get { return _boardWidth; } }
	public int boardHeight { get { return _boardHeight; } }
	public PuzzleCoordinate playerCoordinate { get { return _playerCoordinate; } }
	public PuzzlePieceData carryingPiece { get { return _carryingPiece; } }

	public PuzzlePieceData GetPiece(int x, int y)
	{
		return GetPiece(new PuzzleCoordinate(x, y));
	}

	public PuzzlePieceData GetPiece(PuzzleCoordinate coordinate)
	{
		// Uses the dictionary indexer, so a coordinate outside the board throws
		// KeyNotFoundException instead of returning null.
		return _board[coordinate];
	}

	public PuzzleTileData GetPieceAsTile(PuzzleCoordinate coordinate)
	{
		return new PuzzleTileData(_board[coordinate]);
	}
	#endregion

	#region Functions

	public PuzzlePieceData AddPiece(int x, int y, PuzzleTileType type)
	{
		return AddPiece(new PuzzleCoordinate(x, y), type);
	}

	public PuzzlePieceData AddPiece(PuzzleCoordinate coordinate, PuzzleTileType type)
	{
		// The new piece inherits the id of the piece it replaces, so ids from GenerateIDS survive
		// a type change; the coordinate must already be on the board or GetPiece throws.
		int id = GetPiece(coordinate).id;
		var piece = PuzzlePieces.CreatePiece(type);
		piece.SetCoordinate(coordinate);
		piece.SetID(id);
		_board[coordinate] = piece;
		return piece;
	}
	public void ClearPiece(PuzzleCoordinate coordinate)
	{
		ReplacePiece(coordinate, PuzzleTileType.Path);
	}

	public void ReplacePiece(PuzzleCoordinate coordinate, PuzzleTileType type)
	{
		AddPiece(coordinate, type);
	}

	public void LinkPiece(int mainX, int mainY, int linkX, int linkY)
	{
		LinkPiece(new PuzzleCoordinate(mainX, mainY), new PuzzleCoordinate(linkX, linkY));
	}

	public void LinkPiece(PuzzleCoordinate mainCoordinate, PuzzleCoordinate linkCoordinate)
	{
		var mainPiece = GetPiece(mainCoordinate);
		var linkPiece = GetPiece(linkCoordinate);
		mainPiece.LinkTile(linkPiece);
	}

	public PuzzlePieceData GetItem(int x, int y)
	{
		return GetItem(new PuzzleCoordinate(x, y));
	}

	public PuzzlePieceData GetItem(PuzzleCoordinate coordinate)
	{
		return _items.ContainsKey(coordinate) ? _items[coordinate] : null;
	}

	public PuzzlePieceData AddItem(int x, int y, PuzzleTileType type)
	{
		return AddItem(new PuzzleCoordinate(x, y), type);
	}

	public PuzzlePieceData AddItem(PuzzleCoordinate coordinate, PuzzleTileType type)
	{
		var item = PuzzlePieces.CreatePiece(type);
		return SetItem(item, coordinate);
	}

	public PuzzlePieceData SetItem(PuzzlePieceData item, PuzzleCoordinate coordinate)
	{
		item.SetCoordinate(coordinate);
		_items[coordinate] = item;
		return item;
	}

	public void ClearItem(PuzzleCoordinate coordinate)
	{
		_items[coordinate] = null;
	}

	public void SetPlayer(int x, int y)
	{
		SetPlayer(new PuzzleCoordinate(x, y));
	}

	public void SetPlayer(PuzzleCoordinate coordinate)
	{
		_playerCoordinate = coordinate;
	}

	/// <summary>
	/// Numbers cells column by column (x outer, y inner), and an item takes the id right after its
	/// cell's piece. On a 2x2 board with one item at (0,1): piece (0,0)=0, piece (0,1)=1, item=2,
	/// piece (1,0)=3, piece (1,1)=4.
	/// </summary>
	public void GenerateIDS()
	{
		int id = 0;
		PuzzlePieceData piece, item;
		for (int x = 0; x < _boardWidth; x++)
		{
			for (int y = 0; y < _boardHeight; y++)
			{
				piece = GetPiece(x, y);
				piece.SetID(id);


				item = GetItem(x, y);
				if (item != null)
				{
					id++;
					item.SetID(id);
				}
				id++;
			}
		}
	}

	public void MoveItem(PuzzleCoordinate startCoordinate, PuzzleCoordinate endCoordinate)
	{
		SetItem(GetItem(startCoordinate), endCoordinate);
		_items.Remove(startCoordinate);
	}

	public void PickUpItem(PuzzleCoordinate coordinate)
	{
		_carryingPiece = GetItem(coordinate);
		_items.Remove(coordinate);
	}

	public void DropItem(PuzzleCoordinate coordinate)
	{
		// Does nothing when no item is carried, so a second drop cannot write null into a cell.
		if (_carryingPiece != null)
		{
			SetItem(_carryingPiece, coordinate);
			_carryingPiece = null;
		}
	}

	public void RemoveItem(PuzzleCoordinate coordinate)
	{
		// Clears the carried slot only when the carried item's remembered coordinate matches, then
		// removes any board item at that coordinate as well.
		if (_carryingPiece != null && _carryingPiece.coordinate.Equals(coordinate))
		{
			_carryingPiece = null;
		}
		_items.Remove(coordinate);
	}

	public void DebugBoard()
	{
		string config = "{Pieces}\n";
		PuzzlePieceData piece;
		// Rows are written with y outer and x inner, the opposite order to GenerateIDS, so each
		// printed line is one row.
		for (int y = 0; y < _boardHeight; y++)
		{
			for (int x = 0; x < _boardWidth; x++)
			{
				piece = GetPiece(x, y);
				config += piece + ",";
			}
			config += "\n";
		}
		config += "\n\n{Items}\n";
		for (int y = 0; y < _boardHeight; y++)
		{
			for (int x = 0; x < _boardWidth; x++)
			{
				piece = GetItem(x, y);
				if (piece != null)
				{
					config += "Item [" + x + "," + y + "] - " + piece + "\n";
				}
			}
		}
		if (_carryingPiece != null)
		{
			config += "\n\n{Carrying Piece} " + _carryingPiece.coordinate;
		}
		else
		{
			config += "\n\n{No Carrying Piece}";
		}

		Debug.Log(config);
	}

	public void AddPieceFromString(string config)
	{
		var piece = new PuzzlePieceData(config);
		// The coordinate comes from the parsed string, and the entry overwrites the default piece
		// the constructor placed there, id included.
		_board[piece.coordinate] = piece;
	}

	public void AddItemFromString(string config)
	{
		var item = new PuzzlePieceData(config);
		_items[item.coordinate] = item;
	}
	#endregion

	#region Helper
	private void CreateInitialPieces()
	{
		_board = new Dictionary<PuzzleCoordinate, PuzzlePieceData>();
		_items = new Dictionary<PuzzleCoordinate, PuzzlePieceData>();
		PuzzleCoordinate coordinate;
		PuzzlePieceData prefab;
		for (int x = 0; x < _boardWidth; x++)
		{
			for (int y = 0; y < _boardHeight; y++)
			{
				coordinate = new PuzzleCoordinate(x, y);
				// Every cell starts as a Path piece with the id CreatePiece gave it, until
				// GenerateIDS runs or AddPieceFromString replaces the piece.
				prefab = PuzzlePieces.CreatePiece(PuzzleTileType.Path);
				prefab.SetCoordinate(coordinate);
				_board[coordinate] = prefab;
			}
		}
	}
	#endregion



}
