/*
 * Mutable integer grid position compared by value: Equals, == and GetHashCode all use x and y, so
 * coordinates can act as dictionary keys and still match when rebuilt elsewhere.
 * Add(PuzzleCoordinate), Subtract, Inverse, Multiply and Clone return new instances, while Set and
 * Add(int, int) change this one in place. Implicit conversions lead to and from Unity's Vector2
 * and to bool.
 */
using UnityEngine;

public class PuzzleCoordinate
{

	#region Variables

	private int _x;
	private int _y;

	#endregion

	#region Constructor

	public PuzzleCoordinate() : this(0, 0)
    {
    }

	public PuzzleCoordinate(int x, int y)
	{
		_x = x;
		_y = y;
	}
	#endregion

	#region Getters
	/// <summary>
	/// Each access builds a new instance, so a caller that changes the returned value cannot alter
	/// the shared constant.
	/// </summary>
	public static PuzzleCoordinate None { get { return new PuzzleCoordinate(-1, -1); } }
	public static PuzzleCoordinate Zero { get { return new PuzzleCoordinate(0, 0); } }

	public int x { get { return _x; } }
	public int y { get { return _y; } }

    /// <summary>
    /// Adjacent means exactly one step along one axis: (2,3) and (2,4) qualify, while the diagonal
    /// (3,4) sums to 2 and does not.
    /// </summary>
    public bool IsAdjacent(PuzzleCoordinate coordinate)
    {
        bool result = false;
        int xDiff = Mathf.Abs(_x - coordinate.x);
        int yDiff = Mathf.Abs(_y - coordinate.y);
        if (coordinate.Equals(this) == false && (xDiff + yDiff) == 1)
        {
            result = true;
        }
        return result;
    }

    public override bool Equals(object obj)
    {
        bool result = false;
        var coordinate = (obj as PuzzleCoordinate);
        if (coordinate != null)
        {
            result = (coordinate.x == _x) && (coordinate.y == _y);
		}
        return result;
    }

	public bool Equals(int x, int y)
	{
		return this.x == x && this.y == y;
	}
	#endregion

	#region Functions

	public void Set(PuzzleCoordinate coordinate)
	{
		Set(coordinate.x, coordinate.y);
	}

	public void Set(int x, int y)
	{
		_x = x;
		_y = y;
	}

	/// <summary>
	/// Unlike the other arithmetic methods, this changes the instance itself and returns it; doing
	/// so to a coordinate already used as a dictionary key would change its hash.
	/// </summary>
	public PuzzleCoordinate Add(int x, int y)
	{
		_x += x;
		_y += y;
		return this;
	}

	public PuzzleCoordinate Add(PuzzleCoordinate coordinate)
	{
		return new PuzzleCoordinate(x + coordinate.x, y + coordinate.y);
	}

	public PuzzleCoordinate Subtract(PuzzleCoordinate coordinate)
	{
		return new PuzzleCoordinate(x - coordinate.x, y - coordinate.y);
	}

	public PuzzleCoordinate Inverse()
	{
		return new PuzzleCoordinate(x * -1, y * -1);
	}

	public PuzzleCoordinate Multiply(int value)
	{
		return new PuzzleCoordinate(x * value, y * value);
	}

	public PuzzleCoordinate Clone()
	{
		return new PuzzleCoordinate(x, y);
	}

	public override string ToString()
	{
		return "[" + _x + ", " + _y + "]";
	}

	public override int GetHashCode()
	{
		// Cells mirrored across the diagonal, such as (1,2) and (2,1), share a hash; Equals still
		// tells them apart.
		return x ^ y;
	}
	#endregion

	#region Operand Overload
	public static bool operator ==(PuzzleCoordinate a, PuzzleCoordinate b)
	{
		if (object.ReferenceEquals(a, b))
		{
			return true;
		}

		if (((object)a == null) || ((object)b == null))
		{
			return false;
		}

		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(PuzzleCoordinate a, PuzzleCoordinate b)
	{
		return !(a == b);
	}

    public static implicit operator Vector2(PuzzleCoordinate c)
    {
        return new Vector2(c.x, c.y);
    }

    public static implicit operator PuzzleCoordinate(Vector2 v)
    {
        // Flooring maps (1.7, -0.2) to (1, -1), so negative fractions round down rather than
        // toward zero.
        return new PuzzleCoordinate(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y));
    }

	/// <summary>
	/// True for any non-null coordinate, including None; the check goes through the overloaded !=
	/// and so handles null.
	/// </summary>
	public static implicit operator bool(PuzzleCoordinate c)
	{
		return c != null;
	}
	#endregion
}
