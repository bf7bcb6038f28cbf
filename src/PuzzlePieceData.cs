/*
 * Holds one board piece's saved settings and turns them into, and back from, a star-separated
 * string. ConvertToString writes the fields in a fixed order: id, type, the "x,y" coordinate, the
 * active flag as 1 or 0, token, attack rotation, attack direction, linked tile coordinates joined
 * by semicolons, state, spotlight, spotlight id and spotlight rotation. ConvertFromString reads
 * the same positions. SaveSnapshot writes the same layout but takes some values from the live
 * entity registered under this id.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// raw data to save/load level
/// </summary>
public class PuzzlePieceData 
{
	//PROPERTIES
	private int _id;
	private PuzzleTileType _type;
	private bool _isMovable;
	private bool _isActive;
	private int _token;
	private int _state;
	private int _spotlight;
	private int _spotlightId;
	private int _spotlightRotation;
	private BaseTrap.EnemyAttackRotation _attackRotation;
	private BaseTrap.EnemyAttackDirection _attackDirection;
	private PuzzleCoordinate _coordinate;
	private List<PuzzlePieceData> _initialLinkedTiles;
	private string[] _initialLinks;

	//CONSTRUCTORS
	public PuzzlePieceData(PuzzleTileType type)
	{
		// Stays -1 until SetID or UpdateData assigns a real id.
		_id = -1; //INVALID
		_type = type;
		// IsMovable receives this object when only id and type are set, so every other field still
		// holds its default.
		_isMovable = PuzzleHelper.IsMovable(this);
		_isActive = false;
		_token = 0;
		_state = 0;
		_spotlight = 0;
		_spotlightId = 0;
		_spotlightRotation = 0;
		_initialLinkedTiles = new List<PuzzlePieceData>();
		_initialLinks = new string[0];
	}
	/// <summary>
	/// Every field comes from the string. Fewer than eight segments throws an index exception, and
	/// non-numeric fields throw a format exception.
	/// </summary>
	public PuzzlePieceData(string config)
	{
		ConvertFromString(config);
	}

	//FUNCTIONS
	public int id { get { return _id; } }
	public PuzzleTileType type { get { return _type; } }
	public PuzzleCoordinate coordinate { get { return _coordinate; } }
	public bool isMovable { get { return _isMovable; } }
	public bool isActive { get { return _isActive; } }
	public int token { get { return _token; } }
	public int state { get { return _state; } }
	public int spotlight { get { return _spotlight; } }
	public int spotlightId { get { return _spotlightId; } }
	public int spotlightRotation { get { return _spotlightRotation; } }
	public BaseTrap.EnemyAttackRotation attackRotation { get { return _attackRotation; } }
	public BaseTrap.EnemyAttackDirection attackDirection { get { return _attackDirection; } }
	public List<PuzzlePieceData> initialLinkedTiles { get { return _initialLinkedTiles; } }
	public string[] initialLinks { get { return _initialLinks; } }


	//UPDATERS POST/RUNTIME
	public void SetID(int id)
	{
		_id = id;
	}
	public void SetCoordinate(PuzzleCoordinate coordinate)
	{
		_coordinate = coordinate;
	}
	public void SetActive(bool value)
	{
		_isActive = value;
	}
	public void SetToken(int value)
	{
		_token = value;
	}
	public void SetState(int value)
	{
		_state = value;
	}
	public void SetSpotlight(int value)
	{
		_spotlight = value;
	}
	public void SetSpotlightId(int value)
	{
		_spotlightId = value;
	}
	public void SetSpotlightRotation(int value)
	{
		_spotlightRotation = value;
	}
	/// <summary>
	/// Keeps the current coordinate. isMovable keeps the value worked out at construction or parse.
	/// </summary>
	public void UpdateData(int id, PuzzleTileType type)
	{
		UpdateData(id, type, _coordinate);
	}
	public void UpdateData(int id, PuzzleTileType type, PuzzleCoordinate coordinate)
	{
		_id = id;
		_type = type;
		UpdateCoordinate(coordinate);
	}
	public void UpdateCoordinate(PuzzleCoordinate coordinate)
	{
		_coordinate = coordinate;
	}
	/// <summary>
	/// Duplicates are allowed, and List.Remove in UnlinkTile drops only the first match.
	/// </summary>
	public void LinkTile(PuzzlePieceData tile)
	{
		_initialLinkedTiles.Add(tile);
	}
	public void UnlinkTile(PuzzlePieceData tile)
	{
		_initialLinkedTiles.Remove(tile);
	}
	public void SetAttackRotation(BaseTrap.EnemyAttackRotation rotation)
	{
		_attackRotation = rotation;
	}
	public void SetAttackDirection(BaseTrap.EnemyAttackDirection direction)
	{
		_attackDirection = direction;
	}
	/// <summary>
	/// Example: id 5, type 3 at (2,4), inactive, token 0, rotation 0, direction 1, with links to
	/// (1,1) and (2,2) and all later fields 0, gives "5*3*2,4*0*0*0*1*1,1;2,2*0*0*0*0".
	/// </summary>
	public string ConvertToString()
	{
		string value = string.Empty;
		string delimiter = "*";
		string delimiter2 = ",";
		string delimiter3 = ";";
		value += _id.ToString() + delimiter;
		value += ((int)_type).ToString() + delimiter;
		value += _coordinate.x + delimiter2 + _coordinate.y + delimiter;
		value += (_isActive ? 1 : 0).ToString() + delimiter;
		value += _token.ToString() + delimiter;
		value += ((int)_attackRotation).ToString() + delimiter;
		value += ((int)_attackDirection).ToString() + delimiter;
		string links = string.Empty;
		foreach (PuzzlePieceData tile in _initialLinkedTiles)
		{
			links += tile.coordinate.x + delimiter2 + tile.coordinate.y + delimiter3;
		}
        //REMOVE LAST DELIMITER
        if (links.Length > 0 && links.LastIndexOf(delimiter3) == links.Length - 1)
        {
            // Trimming the trailing semicolon makes the segment split into exactly one entry per
            // linked tile.
            links = links.Substring(0, links.Length - 1);
        }
        value += links + delimiter;
        value += _state + delimiter;
        value += _spotlight.ToString() + delimiter;
        value += _spotlightId.ToString() + delimiter;
        value += _spotlightRotation.ToString();
		return value;
	}
	public void ConvertFromString(string s)
	{
		char delimiter = '*';
		char delimiter2 = ',';
		char delimiter3 = ';';
		string[] d0 = s.Split(delimiter);
		_id = int.Parse(d0[0]);
		_type = (PuzzleTileType)int.Parse(d0[1]);
		string[] d1 = d0[2].Split(delimiter2);
		_coordinate = new PuzzleCoordinate(int.Parse(d1[0]), int.Parse(d1[1]));
		_isMovable = PuzzleHelper.IsMovable(this);
		// Any value other than "1" reads as inactive.
		_isActive = d0[3] == "1" ? true : false;
		_token = int.Parse(d0[4]);
		_attackRotation = (BaseTrap.EnemyAttackRotation)int.Parse(d0[5]);
		_attackDirection = (BaseTrap.EnemyAttackDirection)int.Parse(d0[6]);
		_initialLinkedTiles = new List<PuzzlePieceData>();
		// Links stay as raw "x,y" strings here, and initialLinkedTiles is left empty until
		// LinkTile fills it. An empty links segment still yields one empty string.
		_initialLinks = d0[7].Split(delimiter3);

        // Segments 8 to 11 are optional. A string with only eight segments parses, and the missing
        // fields default to 0.
        if (d0.Length > 8)
        {
            _state = int.Parse(d0[8]);
        }
        else
        {
            _state = 0;
        }

        if (d0.Length > 9)
        {
            _spotlight = int.Parse(d0[9]);
        }
        else
        {
            _spotlight = 0;
        }

        if (d0.Length > 10)
        {
            _spotlightId = int.Parse(d0[10]);
        }
        else
        {
            _spotlightId = 0;
        }

        if (d0.Length > 11)
        {
            _spotlightRotation = int.Parse(d0[11]);
        }
        else
        {
            _spotlightRotation = 0;
        }
	}
	/// <summary>
	/// The output parses with ConvertFromString and leaves this object's fields unchanged. The
	/// coordinate comes from the entity's assigned tile when an entity exists. Some types take live
	/// values from the entity.
	/// </summary>
	public string SaveSnapshot()
	{
		//GET ENTITY
		PuzzleEntity entity = PuzzleEntitiesManager.instance.GetEntity(_id);

		string value = string.Empty;
		string delimiter = "*";
		string delimiter2 = ",";
		string delimiter3 = ";";
		value += _id.ToString() + delimiter;
		value += ((int)_type).ToString() + delimiter;
		if (entity != null)
		{
			// This local shadows the field, so the stored coordinate is not changed.
			PuzzleCoordinate _coordinate = entity.assignedTile.data.coordinate;
			value += _coordinate.x + delimiter2 + _coordinate.y + delimiter;
		}
		else
		{
			value += _coordinate.x + delimiter2 + _coordinate.y + delimiter;
		}

		// For Toggle, Switch, DartTrap and SpikeTrap pieces the entity is dereferenced without a
		// null check, so one must be registered under this id.
		if (_type == PuzzleTileType.Toggle || _type == PuzzleTileType.Switch)
		{
			value += (entity.data.isActive ? 1 : 0).ToString() + delimiter;
		}
		else
		{
			value += (_isActive ? 1 : 0).ToString() + delimiter;
		}

		value += _token.ToString() + delimiter;
		value += ((int)_attackRotation).ToString() + delimiter;

		if (_type == PuzzleTileType.DartTrap)
		{
			value += ((int)(entity as DartTrap).currentAttackDirection).ToString() + delimiter;
		}
		else
		{
			value += ((int)_attackDirection).ToString() + delimiter;
		}

		string links = string.Empty;
		foreach (PuzzlePieceData tile in _initialLinkedTiles)
		{
			links += tile.coordinate.x + delimiter2 + tile.coordinate.y + delimiter3;
		}
		//REMOVE LAST DELIMITER
		if (links.Length > 0 && links.LastIndexOf(delimiter3) == links.Length - 1)
		{
			links = links.Substring(0, links.Length - 1);
		}
		value += links + delimiter;

		if (_type == PuzzleTileType.SpikeTrap || _type == PuzzleTileType.Toggle) //HACK
		{
			value += entity.data.state + delimiter;
		}
		else
		{
			value += _state + delimiter;
		}
		
		value += _spotlight.ToString() + delimiter;
		value += _spotlightId.ToString() + delimiter;
		value += _spotlightRotation.ToString();
		return value;
	}

	//TO STRING
	public override string ToString ()
	{
		return "[" + _type + "]";
	}
}
