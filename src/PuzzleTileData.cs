using UnityEngine;

/// <summary>
/// raw data for individual tiles
/// </summary>
public class PuzzleTileData 
{
	//PROPERTIES
	private PuzzleTileType _type;
	private int _token;
	private PuzzleCoordinate _coordinate;

	//CONSTRUCTOR
	public PuzzleTileData(PuzzlePieceData data)
	{
		_type = data.type;
		_coordinate = data.coordinate;
		_token = data.token;
	}

	public PuzzleTileType type { get { return _type; } }
	public PuzzleCoordinate coordinate { get { return _coordinate; } }
	public int token { get { return _token; } }

	//CHANGE VALUES
	public void SetToken(int value)
	{
		_token = value;
	}

	//VERIFY
	public bool HasToken()
	{
		// A token of 0 means no token.
		return (_token != 0);
	}

	//TO STRING
	public override string ToString ()
	{
		return "[" + _type + "]";
	}
}
